/*
 * Tracks a character's hit points against the value it started with, kept in rHealth.
 * Regeneration, healing, revive and the percentage all use rHealth as the maximum. Damage is
 * reduced by armor, marks the character as recently hit for two seconds and clears alive at zero;
 * a half-second poll also clears alive. Regeneration adds healthRegenRate once per second while
 * alive.
 */
using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/AI Core Modules/Health")]
public class Health : MonoBehaviour {
	[Range(1, 9999)]
	public float health = 100;
	private float rHealth;
	[HideInInspector]
	public bool alive = true;
	[Header("Set Regeneration Rate per Second. Set 0 to turn off.")]
	[Range(0, 9999)]
	public float healthRegenRate = 2;
	
	[Range(0, 9999)]
	[Header("Set Armor (deducted from damage). Can be set realtime")]
	public float armor;
	[Header("Can receive dmg?")]
	public bool godMode;
	
	[HideInInspector]
	public bool isTakingDamage;
	[HideInInspector]
	public float lastDamage;
	[HideInInspector]
	public bool tEqgs = false;
	
	private GameObject theAttacker;
	
	
	void Start(){
		rHealth = health;
		InvokeRepeating ("healthRegen", 1, 1);
		InvokeRepeating ("aliveStatus", 0.5f, 0.5f);
	}
	
	void aliveStatus(){
		if(health <= 0){
			alive = false;
		}
	}
	
	public void takeDamageWithData(float damageAmt, GameObject attacker){
		if(alive && godMode == false){
			// Example: 15 damage against 5 armor removes 10. When armor is at least the damage,
			// health is unchanged but lastDamage records zero or a negative value.
			float preCalcDmg = damageAmt-armor;
			if(preCalcDmg > 0){
				health -= preCalcDmg;
			}
			lastDamage = preCalcDmg;
			theAttacker = attacker;
			isTakingDamage = true;
			// Restarting the timer keeps isTakingDamage true until two seconds after the latest
			// hit.
			CancelInvoke("delayedCallback");
			Invoke ("delayedCallback", 2);
			
			if(health <= 0){
				alive = false;
			}
		}
	}
	
	public void takeDamage(float damageAmt){
		if(alive && godMode == false){
			float preCalcDmg = damageAmt-armor;
			if(preCalcDmg > 0){
				health -= preCalcDmg;
			}
			lastDamage = preCalcDmg;
			isTakingDamage = true;
			CancelInvoke("delayedCallback");
			Invoke ("delayedCallback", 2);
			
			if(health <= 0){
				alive = false;
			}
		}
	}
	
	void healthRegen(){
		if(healthRegenRate <= 0){
			//do not automatically regen health
		} else {
			//regen health
			if(alive == true){
				if(health < rHealth){
					// Example: health 95, maximum 100 and rate 10 clamp to 100 instead of 105.
					if(health + healthRegenRate > rHealth){
						health = rHealth;
					} else {
						health += healthRegenRate;
					}
				}
			}
		}
	}

	public void resetHealth(float newHealth){
		health = newHealth;
		rHealth = newHealth;
	}

	public void revive(){
		health = rHealth;
		alive = true;
	}
	
	public void healHealth(float healAmt){
		float finalHealth = health;
		if(alive == true){
			finalHealth += healAmt;
			if(finalHealth > rHealth){
				finalHealth = rHealth;
			}
			health = finalHealth;
		}
	}
	
	public void resetHealthRegen(float regenAmt){
		CancelInvoke("healthRegen");
		healthRegenRate = regenAmt;
		InvokeRepeating ("healthRegen", 1, 1);
	}
	
	public float getHealthPercentage(){
		// Example: 45 of 60 gives 75; negative health reports 0.
		float percentage = health/rHealth*100;
		if(percentage < 0){
			return 0;
		}
		else{
			return (Mathf.Round(percentage));
		}
	}
	
	void delayedCallback(){
		isTakingDamage = false;
	}
	
	public bool checkIfReceivingDamage(){
		if(isTakingDamage == true){
			// Reading the flag clears it, so a single hit is reported to only one check.
			isTakingDamage = false;
			return true;
		} else {
			return false;
		}
	}
}
}
