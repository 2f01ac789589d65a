/*
 * Holds a bullet speed, limited in the Inspector to 100 to 3000.
 */
using UnityEngine;

namespace PririLio.Core {
	[AddComponentMenu("PRIRILIO System/Weapon Behaviors/Projectile")]
	public class Projectile : MonoBehaviour {
		[RangeAttribute(100, 3000)]
		public float bulletSpeed = 800f;
	}
}
