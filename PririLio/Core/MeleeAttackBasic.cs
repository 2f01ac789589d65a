/*
 * Runs repeated melee strikes while AttackBase reports a melee attack and a melee target. Update
 * starts a repeating check at a randomized interval. Each check that finds the target within
 * damageDistance plays the melee trigger; after animationTime it spawns the hit effect, plays the
 * sound and damages the target's Health. A target out of range, or AttackBase clearing
 * isMeleeAttack, stops the cycle, and Update can start it again.
 */
using UnityEngine;

namespace PririLio.Core {
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("PRIRILIO System/AI Core Modules/Melee Attack Basic")]
[RequireComponent(typeof(AttackBase))]
public class MeleeAttackBasic : MonoBehaviour {
	private AttackBase atk;

	private Animator avatar;

	private Transform myT;
	public GameObject onHitEffect;
	public Transform onHitEffectPosition;
	public AudioClip attackSoundClip;
	
	private GameObject target;
	
	[HideInInspector]
	public bool isAttacking;
	[HideInInspector]
	public bool aafAAq;
	
	[Header("ANIMATIONS")]
	public bool useAnimation = true;
	[Tooltip("The name of the Mechanim animation Trigger to call each time this player shoots.")]
	public string animMeleeTrigger = "Melee";
	
	[Header("ATTACK STATS")]
	[Range(0, 500)]
	public float damage = 15.0f;
	[Range(0, 10)]
	public float timeBetweenAttacks = 1.2f;
	[Range(0, 5)]
	public float animationTime = 0.8f;
	[Range(1, 5)]
	public float damageDistance = 3;
	
	void  Start ( ){
		myT = transform;

		if(GetComponent<AttackBase>() != null){
			atk = GetComponent<AttackBase>();
		}

		avatar = GetComponent<Animator>();
		if(avatar == null){
			useAnimation = false;
		}
	}

	void  Update ( ){
		//detect if enemy is near
		if(atk.isMeleeAttack == true && isAttacking == false){
			target = atk.meleeTarget;
			if(target != null){
				attackCheck();
			}
		} else {
			if(atk.isMeleeAttack == false && isAttacking == true){
				stopMeleeAttack();
			}
		}
	}
	
    void  attackCheck (){
		if(isAttacking == false){
			target = atk.meleeTarget;
			// Example: the default 1.2 gives an interval between 0.8 and 1.6 seconds; a small
			// value such as 0.3 can roll below zero, in which case the unrandomized value is used.
			float chooserTime = timeBetweenAttacks+Random.Range(-0.4f, 0.4f);
			if(chooserTime <= 0){
				chooserTime = timeBetweenAttacks;
			}
			InvokeRepeating( "performAttackFinal", chooserTime, chooserTime );
			isAttacking = true;
		}
    }

	void performAttackFinal(){
		if(target != null && Vector3.Distance(myT.position, target.transform.position) <= damageDistance){
			if(useAnimation && animMeleeTrigger != ""){
				avatar.SetTrigger(animMeleeTrigger);
			}
			Invoke("onHitMelee", animationTime);
		} else {
			stopMeleeAttack();
		}
	}
	
	public void stopMeleeAttack(){
		// CancelInvoke with no argument also drops any pending onHitMelee, so a strike cut off
		// mid-animation deals no damage.
		CancelInvoke();
		isAttacking = false;
	}
	
	void onHitMelee(){
		if(onHitEffect != null && onHitEffectPosition != null){
			Instantiate(onHitEffect, onHitEffectPosition.position, onHitEffectPosition.rotation);
		}
		
		if(attackSoundClip != null){
			GetComponent<AudioSource>().clip = attackSoundClip;
			GetComponent<AudioSource>().Play();
		}
		damageTarget();
	}

	void damageTarget(){
		if(target != null){
			if(target.GetComponent<Health>() != null){
				target.GetComponent<Health>().takeDamage(damage);
			}
		}
	}
}
}
