/*
 * Turns a Health reaching zero into either a revival or a death sequence. Start begins two 0.1
 * second polls: one plays the hit animation when Health reports fresh damage, the other watches
 * Health.alive. When the character is down, a dice roll against chanceOfRevive picks between them.
 * Revival gives two seconds during which projectiles skip the character. die() stops the polls,
 * shuts down attack, movement, awareness and navigation, plays effects and sound, disables
 * colliders and can destroy the object.
 */
using UnityEngine;

namespace PririLio.Core {
[RequireComponent(typeof(Health))]
[AddComponentMenu("PRIRILIO System/General Behaviors/Death Effects Basic")]
public class DeathEffectsBasic : MonoBehaviour
{
	[Header("EFFECTS AND AUDIO")]
	public GameObject deathFXPrefab;
	public AudioClip deathSound;
	public bool leaveCorpse;
	private Animator anim;
	private GameObject cachedGameObject;
	NavMeshAgent agent;
	public bool useRagdoll;
	[Header("DROP WEAPON?")]
	public bool dropWeaponOnDeath;
	public GameObject weaponModel;
	[Header("ANIMATIONS")]
	public bool useAnimation = true;
	public string animTrigName = "Death";
	public string animReviveTrigName = "Revive";
	public string animGotHitTrigName = "GotHit";
	[Header("Can this AI get back up after dying?")]
	[Range(0, 100)]
	public float chanceOfRevive = 50.0f;
	[Header("Only used if leaveCorpse is false")]
	[Range(1, 120)]
	public float waitBeforeDestroy = 1;
	[Header("OTHER SETTINGS ON DEATH")]
	public bool removeColliders = true;
	public bool disableRigidbody = true;
	private string oldTag = "";

	private Health hps;

	void Start(){
		anim = GetComponent<Animator>();
		if(GetComponent<NavMeshAgent>() != null){
			agent = GetComponent<NavMeshAgent>();
		}

		if(anim == null){
			useAnimation = false;
		}

		cachedGameObject = gameObject;

		if(GetComponent<Health>() != null){
			hps = GetComponent<Health>();
		}

		// The tag is captured before anything here changes it, so resetTag can restore it after a
		// revival.
		oldTag = gameObject.tag;
		InvokeRepeating("waitWhileAlive", 0.1f, 0.1f);
		InvokeRepeating("checkForDamageAnimation", 0.1f, 0.1f);
	}
	void Update(){

	}

	void checkForDamageAnimation(){
		// checkIfReceivingDamage clears Health's flag, so each hit fires the trigger at most once.
		if(hps.checkIfReceivingDamage() && useAnimation && animGotHitTrigName != ""){
			anim.SetTrigger(animGotHitTrigName);
		}
	}

	void waitWhileAlive(){
		if(hps != null && !hps.alive){
			if(GetComponent<NavMeshAgent>() != null){
				GetComponent<NavMeshAgent>().velocity = Vector3.zero;
				GetComponent<NavMeshAgent>().Stop();
			}
			// Values below 1 always die. Random.Range with int arguments returns 0 to 99, so with
			// the default 50 a roll of 0 to 50 revives, 51 out of 100 rolls.
			if(chanceOfRevive < 1){
				die();
			} else if(chanceOfRevive > 0){
				//allow to revive
				float diceRoll = Random.Range(0, 100);
				if(diceRoll <= chanceOfRevive){
					// BulletIgnore makes DamageOnImpact skip this object while it gets up;
					// resetTag undoes this and re-enables the motor two seconds later.
					gameObject.tag = "BulletIgnore";
					if(GetComponent<MovementMotor>() != null){
						GetComponent<MovementMotor>().enabled = false;
					}
					if(useAnimation && animReviveTrigName != ""){
						anim.SetTrigger (animReviveTrigName);
					}
					hps.revive();
					Invoke("resetTag", 2.0f);
				} else {
					die();
				}
			}
		}
	}

	void die(){
		// Cancelling every pending invoke stops both polls, so die() runs once per death.
		CancelInvoke();
		gameObject.tag = "BulletIgnore";
		GetComponent<Health>().alive = false;
		if(GetComponent<AttackBase>() != null){
			// Clearing both attack flags lets MeleeAttackBasic notice the change in its Update and
			// stop.
			GetComponent<AttackBase>().isRangedAttack = false;
			GetComponent<AttackBase>().isMeleeAttack = false;
		}
		if(GetComponent<MovementMotor>() != null){
			GetComponent<MovementMotor>().enabled = false;
		}
		if(GetComponent<Awareness>() != null){
			GetComponent<Awareness>().enabled = false;
		}
		if(GetComponent<NavMeshAgent>() != null){
			agent.ResetPath();
			agent.Stop ();
			agent.velocity = Vector3.zero;
			agent.acceleration = 0;
			agent.enabled = false;
		}

		if(!useRagdoll && useAnimation && animTrigName != ""){
			anim.SetTrigger (animTrigName);
		}

		// With a ragdoll the animator is switched off and the death trigger above is skipped.
		if(useRagdoll == true){
			anim.enabled = false;
			if(GetComponent<NavMeshAgent>() != null){
				agent.enabled = false;
			}
		}

		//death effects
		if(deathFXPrefab != null){
			Instantiate(deathFXPrefab, cachedGameObject.transform.position, cachedGameObject.transform.rotation);
		}

		//death sound
		if(deathSound != null){
			AudioSource.PlayClipAtPoint (deathSound, transform.position);
		}

		if(removeColliders == true){
			// Only these four collider types, and only on this object, are disabled.
			if(GetComponent<CapsuleCollider>() != null){
				GetComponent<CapsuleCollider>().enabled = false;
			}
			if(GetComponent<SphereCollider>() != null){
				GetComponent<SphereCollider>().enabled = false;
			}
			if(GetComponent<BoxCollider>() != null){
				GetComponent<BoxCollider>().enabled = false;
			}
			if(GetComponent<MeshCollider>() != null){
				GetComponent<MeshCollider>().enabled = false;
			}
		}

		if(disableRigidbody == true && GetComponent<Rigidbody>() != null){
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
		}

		if(dropWeaponOnDeath == true && weaponModel != null){
			weaponModel.transform.parent = null;
		}

		if(!leaveCorpse){
			Invoke("destroyCorpse", waitBeforeDestroy);
		}
	}

	void destroyCorpse(){
		gameObject.tag = "BulletIgnore";
		Destroy(gameObject);
	}

	void resetTag(){
		gameObject.tag = oldTag;
		if(GetComponent<MovementMotor>() != null){
			GetComponent<MovementMotor>().enabled = true;
		}
	}
}
}
