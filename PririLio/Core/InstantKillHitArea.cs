/*
 * Empty marker component; DamageOnImpact treats colliders carrying it as instant-kill hits.
 */
using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/Weapon Behaviors/Instant Kill Hit-Area")]
public class InstantKillHitArea : MonoBehaviour {

}
}
