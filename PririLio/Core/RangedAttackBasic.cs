using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/AI Core Modules/Ranged Attack Basic")]
[RequireComponent(typeof(AttackBase))]
public class RangedAttackBasic : MonoBehaviour {
	private AttackBase atk;

	[Header("PROJECTILE")]
	public GameObject projectile;
	[Tooltip("Shots leave from here along its forward; this AI's own transform when unset.")]
	public Transform firingPoint;

	[HideInInspector]
	public bool isShooting;

	[Header("ATTACK STATS")]
	[Range(0, 10)]
	public float timeBetweenShots = 0.5f;

	void Start () {
		atk = GetComponent<AttackBase>();
		if(firingPoint == null){
			firingPoint = transform;
		}
	}

	/// <summary>
	/// Fires every timeBetweenShots seconds while AttackBase.isRangedAttack holds.
	/// </summary>
	void Update () {
		if(atk.isRangedAttack == true && isShooting == false){
			InvokeRepeating("shoot", timeBetweenShots, timeBetweenShots);
			isShooting = true;
		} else if(atk.isRangedAttack == false && isShooting == true){
			CancelInvoke("shoot");
			isShooting = false;
		}
	}

	/// <summary>
	/// Takes the projectile from the "Object Pool" where there is one, else instantiates it, and
	/// launches it from rest with the prefab's bulletSpeed as a force.
	/// </summary>
	void shoot(){
		GameObject pooler = GameObject.Find("Object Pool");
		GameObject bullet = null;
		if(pooler != null && pooler.GetComponent<ObjectPool>() != null){
			bullet = pooler.GetComponent<ObjectPool>().retrieveObject(projectile);
		}
		if(bullet == null){
			bullet = Instantiate(projectile, firingPoint.position, firingPoint.rotation) as GameObject;
		}
		bullet.transform.position = firingPoint.position;
		bullet.transform.rotation = firingPoint.rotation;
		bullet.GetComponent<DamageOnImpact>().ownerTag = gameObject.tag;
		Rigidbody body = bullet.GetComponent<Rigidbody>();
		body.velocity = Vector3.zero;
		body.AddForce(firingPoint.forward * projectile.GetComponent<Projectile>().bulletSpeed);
	}
}
}
