/*
 * Makes the AI wander around its current position. Start first confirms that Awareness and
 * MovementMotor are present, then begins after 2 seconds. Every timeToChangeDestination seconds it
 * picks a random point within wanderDistance on x and z and hands it to the motor. A pick is
 * skipped when the enemy can be attacked or the motor is already moving, depending on the cancel
 * flags, and the cycle stops once Health reports the AI dead.
 */
using UnityEngine;

namespace PririLio.Core {
	[RequireComponent(typeof(MovementMotor))]
	[RequireComponent(typeof(Awareness))]
	[AddComponentMenu("PRIRILIO System/AI Core Behaviors/Basic Wander Behavior")]
	public class PatrolAndWander : MonoBehaviour {		
		[RangeAttribute(3f, 50f)]
		public float wanderDistance = 10f;
		[RangeAttribute(3f, 60f)]
		public float timeToChangeDestination = 4f;
		public bool wanderOnStart = true;
		public bool cancelOnEnemySpotted = true;
		public bool cancelOnMove = true;
		[HideInInspector]
		public Vector3 wanderDestination;
		[HideInInspector]
		public bool canWander = true;
		
		private Transform ownTransform;
		private Awareness awareness;
		private Health health;
		private AttackBase attackBase;
		private MovementMotor motor;
		[HideInInspector]
		public bool isWandering;
		
		void Start () {
			ownTransform = this.transform;
			
			// An empty string means both required modules were found; otherwise the AI never
			// starts wandering.
			if (CheckForRequiredModulesOnAI() == "") {
				if (this.wanderOnStart == false) {
					this.canWander = false;
					return;
				}
				Invoke("doWander", 2);
			}		
		}
		
		public void doWander() {
			// Cancels every pending invoke on this component, so calling doWander again restarts
			// the cycle instead of stacking a second repeat.
			CancelInvoke();
			// Health is optional: without it the AI is treated as alive.
			if (!health || (health && health.alive)) {
				resetWanderingFlags();
				this.canWander = true;
				InvokeRepeating("resetWanderingFlags", this.timeToChangeDestination, this.timeToChangeDestination);
			}
		}
		
		private void resetWanderingFlags() {
			// A destination is drawn on every tick, even if this tick is cancelled below.
			Vector3 newDestination = getNewWanderDestination();
			bool willCancel = false;
			
			if (!health || (health && health.alive)) {
				if (this.canWander) {
					if (this.cancelOnEnemySpotted && awareness) {
						if (awareness.canRangedAttack || awareness.canMeleeAttack) {
							willCancel = true;
						}
					}

					if (!this.cancelOnEnemySpotted) {
						motor.movementRestrictedToWander = true;
					}

					// cancelOnMove adds to the enemy check: a moving motor cancels too.
					if (this.cancelOnMove) {
						if (motor.isMoving) {
							willCancel = true;
						}
					}
					
					if (!willCancel) {
						// Only with both cancel options off does the motor get the
						// wander-restricted move.
						if (!this.cancelOnEnemySpotted && !this.cancelOnMove) {
							motor.moveToWanderRestricted(newDestination);
						} else {
							motor.moveTo(newDestination);
						}
						this.isWandering = true;
					}
				}
			} else {
				this.isWandering = false;
				CancelInvoke();
			}
		}

		public Vector3 getNewWanderDestination() {
			// Very small distances are raised, so a value of 0.5 becomes 2.
			if (this.wanderDistance <= 1) {
				this.wanderDistance = 2f;
			}

			// The offsets cover a square around the AI: at x 10 with wanderDistance 10, the new x
			// falls between 0 and 20.
			float xRand = Random.Range(-this.wanderDistance, this.wanderDistance);
			float zRand = Random.Range(-this.wanderDistance, this.wanderDistance);
			float y = ownTransform.position.y;
			xRand = ownTransform.position.x + xRand;
			zRand = ownTransform.position.z + zRand;
			
			return new Vector3(xRand, y, zRand);
		}
		
		private string CheckForRequiredModulesOnAI() {
			string missingModule = "";

			if (GetComponent<Health>() != null) {
				this.health = GetComponent<Health>();
			}
			if (GetComponent<AttackBase>() != null) {
				this.attackBase = GetComponent<AttackBase>();
			}

			if (GetComponent<Awareness>() == null) {
				missingModule += "Awareness / ";
			} else {
				this.awareness = GetComponent<Awareness>();
			}
			
			if (GetComponent<MovementMotor>() == null) {
				missingModule += "MovementMotor / ";
			} else {
				this.motor = GetComponent<MovementMotor>();
			}
			
			if (missingModule != "") {
				missingModule = "[" + gameObject.name + "] The following modules are missing on this AI: " + missingModule;
				missingModule += " /// AI will not operate.";
			} else {
				missingModule = "";
			}
			
			return missingModule;
		}
	}
}
