/*
 * Drives a NavMeshAgent toward a stored destination on a timed poll instead of every frame, and
 * mirrors the agent's speed into Animator bools. moveTo and moveToWanderRestricted only store the
 * target and mark movement as ready. invokeSetDestination repeats at an interval chosen by
 * responsiveness in Start; it requests the path, starts stamina drain and run boosts, and picks
 * idle, walk, run or crouch animations from squared velocity. Stamina drains every 0.1 s while
 * moving and recovers on a 5-second timer, and crouching shrinks the capsule collider after a
 * delay. Start caches the agent, collider size and Animator that the other methods rely on.
 */
using UnityEngine;

namespace PririLio.Core {
	[AddComponentMenu("PRIRILIO System/AI Core Modules/Movement Motor")]
	[RequireComponent(typeof(UnityEngine.NavMeshAgent))]
	public class MovementMotor : MonoBehaviour {		
		/// <summary>
		/// Set only when an AttackBase exists; initiateIdleAnimation reads it to skip idle scans
		/// while an attack is enabled.
		/// </summary>
		private AttackBase attackBase;

		private Animator avatar;
		public bool useAnimation = true;
		public bool scanAreaOnIdle = true;
		private string animBoolIdle = "Idle"; //default is simple.
		public string animBoolRun = "Run";
		public string animBoolWalk = "Walk";
		public string animBoolStandCover = "Idle";
		public string animBoolCrouch = "Crouch";
		public string animBoolCrouchMove = "CrouchMove";
		private string animBoolCrouchIdle = "Run";
		/// <summary>
		/// switchToTransition acts only while this is false, so invokeSetDestination clears it just
		/// before a switch and sets it again afterward.
		/// </summary>
		private bool animTransition = true;

		[Range(0f, 10f)] public float maxSpeed = 2f;
		[HideInInspector] public float turnSpeed = 10f;
		[HeaderAttribute("Random Idle Anim Bools")]
		public string[] animBoolIdleArr;
		/// <summary>
		/// Compared against squared velocity, not speed: a speed of 1.2 gives 1.44, which is at
		/// least 1.3 and counts as running, while 1.0 gives 1.0 and counts as walking.
		/// </summary>
		[HideInInspector] private float currentNavMeshAgentMaxSpeed = 1.3f;
		[HideInInspector] private float currentVelToAnimTrigger = 0.05f;
		/// <summary>
		/// With staminaRegenAmount 1 removed every 0.1 s, 100 stamina lasts about 10 seconds of
		/// continuous movement.
		/// </summary>
		[HideInInspector] public int currentStamina = 100;
		[HideInInspector] public int startingStamina = 100;
		[HideInInspector] public int staminaRegenAmount = 1;
		[HideInInspector] public int staminaRegenInterval = 10;
		[HideInInspector] public float runSpeed = 8f;
		private float heartBeatBoost = 6f;
		private float currentAcceleration = 0.5f;
		[HideInInspector] public float runTimeLimit = 5f;
		/// <summary>
		/// Set once an idle bool is raised; it makes the next move switch to the walk bool, and
		/// switchToTransition clears it.
		/// </summary>
		private bool setIdleOnStart = false;
		private bool crouching;
		private bool isCrouchIdle;

		private GameObject cachedGameObject;
		private Transform cachedTransform;
		private UnityEngine.NavMeshAgent agent;
		private Vector3 tempStoredDestination, storedDestinationInitial;
		[HeaderAttribute("Powers basic movements. Requires NavMeshAgent.")]
		[HideInInspector] public bool isMoving;
		[HideInInspector] public bool isRotating;
		private bool isRotationReady, isMovementReady;
		/// <summary>
		/// Squared speed, taken from agent.velocity.sqrMagnitude on each poll.
		/// </summary>
		[HideInInspector] public float currentVel;
		[HideInInspector] public bool yPosOverride;
		private float originalAngularSpeed, originalAcceleration, originalMaxSpeed;
		[HideInInspector] public bool useStamina;
		[HideInInspector] public bool isRunning;
		[HideInInspector] public bool isWalking;
		[HideInInspector] public bool onCover;
		[HideInInspector] public bool canRun;
		[HideInInspector] public bool movementRestrictedToWander;
		private bool isBoosting;

		[HeaderAttribute("Performance Tweak")]
		public Respon responsiveness;
		[HeaderAttribute("Debug use only. Do not fill in.")]
		public Vector3 targetDestination;
		public float distanceToDestination;
		private float originalCrouchHeight;
		private Vector3 originalCrouchCenter;

		/// <summary>
		/// Init temp components and variables
		/// </summary>
		void Start() {
			// Common procedures
			cachedGameObject = gameObject;
			cachedTransform = transform;

			agent = GetComponent<UnityEngine.NavMeshAgent>();

			// originalMaxSpeed is read after maxSpeed has been assigned, so disable restores
			// maxSpeed rather than the agent's initial speed; currentAcceleration keeps the
			// initial acceleration for the same restore.
			this.originalAngularSpeed = this.agent.angularSpeed;
			agent.speed = this.maxSpeed;
			this.currentAcceleration = this.agent.acceleration;
			this.originalMaxSpeed = this.agent.speed;

			// Needs a CapsuleCollider on the same object, because both crouch methods resize it
			// from these stored values.
			this.originalCrouchHeight = GetComponent<CapsuleCollider>().height;
			this.originalCrouchCenter = GetComponent<CapsuleCollider>().center;

			avatar = GetComponent<Animator>();

			// Without an Animator, animation is turned off, so customSetBool never touches the
			// null avatar.
			if (avatar == null) {
				this.useAnimation = false;
			}
			
			if (GetComponent<AttackBase>() != null) {
				this.attackBase = GetComponent<AttackBase>();
			}

			// Recovery is scheduled only if useStamina is already set when Start runs.
			if (this.useStamina && staminaRegenInterval > 0) {
				this.triggerRegenMovementTimer();
			}

			// Sets the polling period: 0.1 s for FavorRealism up to 2.2 s for FavorMobile, so
			// slower settings react later to moveTo.
			if (this.responsiveness == Respon.FavorRealism) {
				InvokeRepeating("invokeSetDestination", 0.1f, 0.1f);
			}
			if (this.responsiveness == Respon.Balanced) {
				InvokeRepeating("invokeSetDestination", 0.5f, 0.5f);
			}
			if (this.responsiveness == Respon.FavorPerformance) {
				InvokeRepeating("invokeSetDestination", 1.2f, 1.2f);
			}
			if (this.responsiveness == Respon.FavorMobile) {
				InvokeRepeating("invokeSetDestination", 2.2f, 2.2f);
			}
		}

		public void triggerRegenMovementTimer() {
			// Recovery runs every 5 seconds, adding staminaRegenInterval each tick, so stamina can
			// rise above startingStamina by up to one tick.
			InvokeRepeating("recover", 5f, 5f);
		}

		private void invokeSetDestination() {
			// Without stamina the agent always moves; with stamina it moves only while
			// currentStamina is above zero, and at zero it is stopped and draining stops.
			if (!this.useStamina || (this.useStamina && this.currentStamina > 0)) {
				// A path is requested only while isMoving is false, so a move that is already
				// underway is not reissued on every poll.
				if (this.isMovementReady && !this.isMoving && agent.isOnNavMesh) {
					if (this.setIdleOnStart) {
						this.switchToTransition(this.animBoolWalk);
					}
					// If SetDestination fails, isMoving stays false and the same destination is
					// tried again on the next poll.
					if (agent.SetDestination(tempStoredDestination)) {
						agent.Resume();
						// This is the new marker that agent is ontrack
						this.isMoving = true;
						if (this.useStamina) {
							// One repeating deplete runs while moving: a path start replaces it, and
							// standing still or running out of stamina cancels it.
							CancelInvoke("deplete");
							InvokeRepeating("deplete", 0.1f, 0.1f);
						}
						// isBoosting keeps a second boost cycle from starting while one is active; a
						// boost still pending from the rest phase is cancelled before a new cycle.
						if (this.useStamina && this.canRun && !this.isBoosting) {
							this.stopTimers();
							this.heartBeat();
						}
					}
				}
			}
			else if (this.useStamina && this.currentStamina <= 0) {
				agent.Stop();
				this.isMoving = false;
				CancelInvoke("deplete");
			} else {
				if (!this.isMovementReady && this.isMoving) {
					agent.Stop();
					this.isMoving = false;
				}
			}
			this.currentVel = agent.velocity.sqrMagnitude;
			// When the agent stands still, isMoving is cleared, so the next poll requests the
			// stored destination again while movement stays ready.
			if (this.currentVel <= 0f && this.isMoving) {
				this.isMoving = false;
				CancelInvoke("deplete");
			}
			if (this.useAnimation) {
				// Idle bools are applied only once the agent has fully stopped; any nonzero
				// squared speed falls into the walk or run branches below.
				if (this.currentVel == 0f) {
					if (this.crouching && !this.isCrouchIdle) {
						this.setIdleBasedonStamina();
					}
					if (!this.crouching && !this.setIdleOnStart) {
						this.setIdleBasedonStamina();
					}
					this.initiateIdleAnimation();
				}
				if (this.currentVel >= this.currentNavMeshAgentMaxSpeed && !this.isRunning) {
					// Cleared so that switchToTransition will act, then set back so that later
					// calls do nothing until an idle state clears it again.
					this.animTransition = false;
					if (this.crouching) {
						this.switchToTransition(this.animBoolCrouchMove);
					}
					else {
						this.switchToTransition(this.animBoolRun);
					}
					this.animTransition = true;
					this.isRunning = true;
					this.isWalking = false;
					this.cancelIdleScan();
				}
				if (this.currentVel > 0f && !this.isWalking && this.currentVel < this.currentNavMeshAgentMaxSpeed) {
					this.animTransition = false;
					if (this.crouching) {
						this.switchToTransition(this.animBoolCrouchMove);
					}
					else {
						this.switchToTransition(this.animBoolWalk);
					}
					this.animTransition = true;
					this.isWalking = true;
					this.isRunning = false;
					this.cancelIdleScan();
				}
			}
		}

		void Update() {
			this.distanceToDestination = this.getRemainingDistance();
		}

		public float getRemainingDistance() {
			return this.agent.remainingDistance;
		}

		/// <summary>
		/// Main mechanism that initiates moving
		/// </summary>
		/// <param name="destination">Destination.</param>
		public void moveTo(Vector3 destination) {
			// Nothing moves yet: the agent is halted and its path cleared, and the next
			// invokeSetDestination poll requests this destination.
			this.tempStoredDestination = destination;
			if (this.agent != null) {
				agent.Stop();
				agent.ResetPath();
				this.isMoving = false;
				this.isMovementReady = true;
				agent.speed = this.maxSpeed;
				if (this.currentStamina > 0 && this.setIdleOnStart) {
					this.switchToTransition(this.animBoolWalk);
				}
				this.targetDestination = destination;
			}
		}


		/// <summary>
		/// Like moveTo, but it also raises the wander restriction flag and does not switch to the
		/// walk bool.
		/// </summary>
		public void moveToWanderRestricted(Vector3 destination) {
			this.movementRestrictedToWander = true;
			this.tempStoredDestination = destination;
			if (this.agent != null) {
				agent.Stop();
				agent.ResetPath();
				this.isMoving = false;
				this.isMovementReady = true;
				agent.speed = this.maxSpeed;
				this.targetDestination = destination;
			}
		}

		public void releaseWanderRestriction() {
			this.movementRestrictedToWander = false;
		}

		/// <summary>
		/// Main mechanism that initiates rotating
		/// </summary>
		/// <param name="destination">Destination.</param>
		public void rotateTo(Vector3 destination) {
			this.storedDestinationInitial = destination;
			this.isRotating = false;
			this.isRotationReady = true;
		}

		public void stopRotating() {
			this.isRotationReady = false;
		}

		/// <summary>
		/// Clearing isMovementReady stops later polls from requesting the stored destination again.
		/// </summary>
		public void stopMoving() {
			this.isMovementReady = false;
			agent.Stop();
			agent.ResetPath();
		}

		private void deplete() {
			// Checks before subtracting, so stamina can go below zero: from 100 with an amount of
			// 3 it ends at -2.
			if (this.currentStamina > 0) {
				this.currentStamina -= this.staminaRegenAmount;
			}
		}

		private void recover() {
			if (this.currentStamina < this.startingStamina) {
				this.currentStamina += this.staminaRegenInterval;
			}
		}

		/// <summary>
		/// Ends a boost and schedules the next one after runTimeLimit, so a cycle is 1.5 s of
		/// running followed by runTimeLimit of rest.
		/// </summary>
		private void disable() {
			if (this.useStamina) {
				this.agent.speed = this.originalMaxSpeed;
				this.agent.acceleration = this.currentAcceleration;
				this.isBoosting = false;
				Invoke("heartBeat", runTimeLimit);
			}
		}

		private void heartBeat() {
			if (this.useStamina) {
				// Acceleration is also set to runSpeed so the agent reaches the boosted speed
				// quickly.
				this.agent.speed = this.runSpeed;
				this.agent.acceleration = this.runSpeed;
				this.isBoosting = true;
				Invoke("disable", 1.5f);
			}
		}

		private void stopTimers() {
			CancelInvoke("heartBeat");
			CancelInvoke("disable");
		}

		/// <summary>
		/// Clears every movement bool and then raises the requested one; empty names are skipped by
		/// customSetBool.
		/// </summary>
		private void switchToTransition(string animBoolToPlay) {
			if (this.useAnimation && !this.animTransition) {
				customSetBool(this.animBoolCrouch, false);
				customSetBool(this.animBoolCrouchMove, false);
				customSetBool(this.animBoolWalk, false);
				customSetBool(this.animBoolIdle, false);
				customSetBool(this.animBoolRun, false);
				customSetBool(animBoolToPlay, true);

				this.setIdleOnStart = false;
				this.animTransition = true;
			}
		}

		private void setIdleBasedonStamina() {
			string tempAnimStr = "";
			if (!this.crouching) {
				//not crouching!
				if (this.useAnimation && this.setIdleOnStart == false) {
					// A random idle bool is picked only when stamina is in use and the array has
					// at least two entries; the integer Random.Range excludes its maximum, so any
					// index is valid.
					if (this.useStamina && this.animBoolIdleArr != null && this.animBoolIdleArr.Length > 1) {
						tempAnimStr = this.animBoolIdleArr[Random.Range(0, this.animBoolIdleArr.Length)];
					} else {
						if (this.animBoolIdle != "") {
							tempAnimStr = this.animBoolIdle;
						}
					}

					if (tempAnimStr != "") {
						customSetBool(tempAnimStr, true);
						customSetBool(this.animBoolCrouchIdle, false);
						customSetBool(this.animBoolRun, false);
						customSetBool(this.animBoolWalk, false);
						customSetBool(this.animBoolCrouch, false);
						this.setIdleOnStart = true;
						this.isCrouchIdle = false;
						this.animTransition = false;
						this.isRunning = false;
						this.isWalking = false;
						return;
					}
				}
			} else {
				// Crouch idle raises both the idle and crouch bools, and isCrouchIdle stops this
				// from repeating on every still poll.
				if (this.useAnimation && !this.isCrouchIdle && this.animBoolCrouch != "") {
					customSetBool(animBoolIdle, true);
					customSetBool(this.animBoolCrouch, true);
					customSetBool(this.animBoolCrouchIdle, false);
					customSetBool(this.animBoolRun, false);
					customSetBool(this.animBoolWalk, false);
					this.setIdleOnStart = false;
					this.isCrouchIdle = true;
					this.animTransition = false;
					this.isRunning = false;
					this.isWalking = false;
				}
			}	
		}

		/// <summary>
		/// Sets simple runSpeed. Use this when custom other features are attached to this 'maxSpeed'.
		/// </summary>
		/// <param name="newSpd">New spd.</param>
		public void setSpeed(float newSpd) {
			this.maxSpeed = newSpd;
			agent.speed = this.maxSpeed;
		}
		
		/// <summary>
		/// Returns true only for a complete path; partial or invalid paths give false.
		/// </summary>
		public bool testPath(Vector3 destination) {
			UnityEngine.NavMeshPath path = new UnityEngine.NavMeshPath();
			agent.CalculatePath(destination, path);
			return path.status == UnityEngine.NavMeshPathStatus.PathComplete;
		}

		/// <summary>
		/// The flag changes at once, but the collider changes 1.2 s later; if stopCrouch is called
		/// in between, both pending invokes still run in the order they were scheduled.
		/// </summary>
		public void goCrouch () {
			this.crouching = true;
			Invoke("changeCrouchHeight", 1.2f);
		}

		public void stopCrouch () {
			this.crouching = false;
			Invoke("resetCrouch", 1.2f);
		}
		
		private void changeCrouchHeight() {
			// Halving height and centre y keeps the capsule's bottom fixed: height 2 with centre y
			// 1 becomes height 1 with centre y 0.5, and the bottom stays at 0.
			GetComponent<CapsuleCollider>().height = this.originalCrouchHeight / 2;
			GetComponent<CapsuleCollider>().center = new Vector3(this.originalCrouchCenter.x, this.originalCrouchCenter.y / 2, this.originalCrouchCenter.z);
		}
		
		private void resetCrouch() {
			GetComponent<CapsuleCollider>().height = this.originalCrouchHeight;
			GetComponent<CapsuleCollider>().center = this.originalCrouchCenter;
		}
		
		/// <summary>
		/// Called on each idle poll, so each call schedules another scan 3 to 6 seconds later,
		/// because the integer Random.Range excludes 7.
		/// </summary>
		private void initiateIdleAnimation() {
			if (this.scanAreaOnIdle) {
				if (this.attackBase != null) {
					if (!attackBase.rangedAttackEnabled && !attackBase.meleeAttackEnabled) {
						Invoke("performIdleScan", Random.Range(3, 7));
					} else {
						CancelInvoke("performIdleScan");
					}
				}
				else {
					Invoke("performIdleScan", Random.Range(3, 7));
				}

			}
		}
		
		private void cancelIdleScan() {
			if (this.scanAreaOnIdle) {
				CancelInvoke("performIdleScan");
			}
		}
		
		/// <summary>
		/// Performs smooth continuous rotation at idle. Default without any animations.
		/// </summary>
		void performIdleScan() {
			// Integer Random.Range returns values from -5 to 4.
			float x = Random.Range(-5, 5);
			float z = Random.Range(-5, 5);

			Vector3 playerPos = new Vector3 (cachedTransform.position.x + x, cachedTransform.position.y, cachedTransform.position.z + z);
			Vector3 targetDir = playerPos - cachedTransform.position;

			// The step size is equal to speed times frame time.
			float step = 3f * Time.deltaTime;
			Vector3 newDir = Vector3.RotateTowards (cachedTransform.forward, targetDir, step, 0.0f);
			
			cachedTransform.rotation = Quaternion.LookRotation(newDir);
		}


		/// <summary>
		/// Simple swap controller that modifies the newly received one. Use for simpler textfield data.
		/// Example: customSetBool(animBoolRun, true);
		/// </summary>
		/// <param name="animationBoolName">Animation bool name.</param>
		/// <param name="animSwitch">If set to <c>true</c> anim switch.</param>
		private void customSetBool(string animationBoolName, bool animSwitch) {
			if (animationBoolName != "") {
				if (useAnimation) {
					avatar.SetBool(animationBoolName, animSwitch);
				}
			}
		}

		/// <summary>
		/// Selects the invokeSetDestination polling interval in Start.
		/// </summary>
		public enum Respon {
			FavorRealism,
			Balanced,
			FavorPerformance,
			FavorMobile
		}
	}
}
