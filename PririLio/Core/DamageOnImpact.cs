/*
 * Applies a projectile's damage to whatever its trigger collider touches, then spawns hit effects
 * and can retire itself. A hit on an InstantKillHitArea removes the victim's revive chance and
 * deals 9999 to the nearest Health up the hierarchy. Other hits damage a Health on the touched
 * object itself, with armor deducted by Health. Retiring deactivates the object and hands it to
 * the scene's ObjectPool, or destroys it when no pool is found.
 */
using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/Weapon Behaviors/DamageImpactBasic")]
public class DamageOnImpact : MonoBehaviour
{
	[Range(0, 50)]
	public float damage = 15.0f;
	private Transform myT;
	[Header("Auto-Destroy this bullet after time?")]
	public bool autoDestroy = true;
	[Range(0, 15)]
	public float secondsToSelfDestruct = 5.0f;
	[Header("Destroy this bullet on collision?")]
	public bool destroyOnImpact;
	public GameObject onHitEffects;
	[HideInInspector]
	public string ownerTag;

	private GameObject pooler;
	void Start() {
		myT = transform;
		if(autoDestroy == true){
			Invoke("selfDestruct", secondsToSelfDestruct);
		}
		// Tagging itself Projectile makes other bullets' trigger checks skip it.
		gameObject.tag = "Projectile";
	}

	void  OnTriggerEnter ( Collider other  ){
		if(other.gameObject.tag != "Projectile" && other.gameObject.tag != "BulletIgnore"){
			if(other.gameObject.GetComponent<InstantKillHitArea>() != null){
				if(other.gameObject.GetComponent<DeathEffectsBasic>() != null){
					other.gameObject.GetComponent<DeathEffectsBasic>().chanceOfRevive = 0;
				}
				if(other != null && other.gameObject != null && other.gameObject.GetComponentInParent<Health>()){
					other.gameObject.GetComponentInParent<Health>().takeDamage(9999);
				}
			} else {
				if(other.gameObject.GetComponent<Health>()){
					other.gameObject.GetComponent<Health>().takeDamage(damage);
				}
			}

			if(onHitEffects != null && myT != null){
				Instantiate(onHitEffects, myT.position, myT.rotation);
			}

			if(destroyOnImpact){
				selfDestruct();
			}
		}
	}

	/// <summary>
	/// Unity calls this every physics step during an overlap, so without destroyOnImpact the same
	/// damage repeats each step; trigger colliders are ignored here.
	/// </summary>
	void  OnTriggerStay ( Collider other  ){
		if(other.isTrigger){
			//nothing
		} else {
			if(other.gameObject.tag != "Projectile" && other.gameObject.tag != "BulletIgnore"){
				if(other.gameObject.GetComponent<Health>()){
					other.gameObject.GetComponent<Health>().takeDamage(damage);
				}
				
				if(destroyOnImpact){
					selfDestruct();
				}
			}
		}
	}
	
	void selfDestruct(){
		gameObject.SetActive(false);
		if(pooler == null){
			pooler = GameObject.Find("Object Pool");
			if(pooler == null || pooler.GetComponent<ObjectPool>() == null){
				Destroy(gameObject);
				return;
			}
		}
		pooler.GetComponent<ObjectPool>().returnObject(gameObject);
	}
}
}
