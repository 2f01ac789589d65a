/*
 * Runs a ground AI's combat each frame from Awareness data. It answers help messages by moving to
 * the sent destination, turns toward currentTarget and queues delayed melee or ranged attacks
 * through AttackBase. When neither attack is running, it chases with MovementMotor, and it reacts
 * to damage when no target is found. Update and the delayed callbacks share isShooting, isMelee
 * and isChasing, which keep actions from starting twice. While the brain itself turns toward a
 * target, the agent's angular speed is zero; savedAngSpeed restores it. brainOverride suspends all
 * but the death handling.
 */
using UnityEngine;

namespace PririLio.Core {
    [AddComponentMenu("PRIRILIO System/AI Brains/Standard Combat Brain")]
    [RequireComponent (typeof (AssignWeight))]
    [RequireComponent (typeof (MovementMotor))]
    [RequireComponent (typeof (DeathEffectsBasic))]
    [RequireComponent (typeof (Awareness))]
    [RequireComponent (typeof (AttackBase))]
    [RequireComponent (typeof (PatrolAndWander))]
    [RequireComponent (typeof (DeathEffectsBasic))]
    [RequireComponent (typeof (Health))]
    [RequireComponent (typeof (RangedAttackBasic))]
    [RequireComponent (typeof (AISignalReceiver))]
    [RequireComponent (typeof (Identity))]
    [RequireComponent (typeof (MeleeAttackBasic))]
    [RequireComponent (typeof (BrainBase))]
    public class Brain_StandardCombatAI : MonoBehaviour
    {
        private Transform thisAI;
        private BrainBase brain;
        private Awareness awareness;
        private Health health;
        private AttackBase attack;
        private MovementMotor move;
        private AISignalReceiver signalReceiver;
        private GameObject currentTarget;

        [Header("ENGAGEMENT SETTINGS")]
        public bool chaseEnemies = true;
        public bool crouchWhenHit = true;
        public bool randomMoveWhenHit = true;
        public bool randomTurnWhenHit = true;

        [HideInInspector] public bool isShooting = false;
        [HideInInspector] public bool isMelee = false;
        [HideInInspector] public bool isChasing = false;
        /// <summary>
        /// Blocks answering another help message for 5 seconds after one is answered;
        /// stopBrainSignalWatch clears it.
        /// </summary>
        private bool backupCalled = false;

        private NavMeshAgent agent;

        /// <summary>
        /// Seconds between destination refreshes in updateTargetPos while chasing.
        /// </summary>
        private float chaseFrequency = 2.0f;
        private float lookDelay = 0.3f;
        /// <summary>
        /// The agent's angular speed read in Start, restored whenever this brain stops turning
        /// toward a target itself.
        /// </summary>
        private float savedAngSpeed;

        [Header("-- ONLY ADD 1 BRAIN TO EACH AI --")]
        [Header("USES/REQUIRES BRAIN BASE COMPONENT --")]
        public string description       = "Standard AI included in all packages";
        public string personalityInfo   = "Basic Move/Chase/Guard/Engage";
        public string combatCapability  = "Ranged and Melee";
        public string brainAuthor       = "brainworks.example";
        public string AIBornDate        = "Aug-01 2015";
        public string AIVersionInfo     = "1.0";
        public string wanderCapable     = "Yes. Just add Wander component.";
        public string advancedTactics   = "No. Please buy upgrade :-)";

        void Start () {
            thisAI = transform;
            gatherComponents();

            agent = this.GetComponent<NavMeshAgent>();	
            // A NavMeshAgent must be attached, since its angularSpeed is read here.
            savedAngSpeed = agent.angularSpeed;
        }

        void stopBrainSignalWatch() {
            backupCalled = false;
        }

        void Update () {
            // The death check runs before the brainOverride test, so a dead AI stops attacking
            // even when overridden. CancelInvoke also ends the chase refresh and any pending
            // delayed attack.
            if(health.alive == false) {
                CancelInvoke();
                attack.stopRangedAttack();
                attack.stopMeleeAttack();
                isShooting = false;
                isMelee = false;
                isChasing = false;
                return;
            }

            if(brain.brainOverride == false) {

                // The message stays in the receiver if it is not help, if the AI is chasing or if
                // movement is restricted to wander. clearMessage runs only after a move.
                if(!backupCalled && signalReceiver.messageReceived) {
                    if(signalReceiver.readMessage() == "help") {
                        if(isChasing == false) {
                            if(move.movementRestrictedToWander == false) { 
                                move.moveTo(signalReceiver.readDestination());
                                signalReceiver.clearMessage();
                                backupCalled = true;
                                Invoke("stopBrainSignalWatch", 5);
                            }
                        }
                    }
                }

                currentTarget = awareness.currentTarget;

                if(currentTarget != null) {
                    agent.angularSpeed = 0;
                    // Get a vector from Current Object to the Nearest Target.
                    Vector3 destPos = new Vector3(currentTarget.transform.position.x, thisAI.position.y + 0.4f, currentTarget.transform.position.z);
                    // destPos uses this AI's own height plus 0.4 rather than the target's, so the
                    // facing turn stays nearly level when the target is higher or lower.
                    Vector3 offset = destPos - thisAI.position;
		
                    // Rotate the Current Target towards the destination.
                    float limiter = 1.2f * Time.deltaTime;
                    // The turn is capped at 1.2 radians per second, roughly 69 degrees, however
                    // far the target lies off the current facing.
                    Vector3 rotateTo = Vector3.RotateTowards(thisAI.forward, offset, limiter, 0.0F);
		
                    // Make the Current Object Look towards the destination.
                    thisAI.rotation = Quaternion.LookRotation(rotateTo);
                }
                // Melee is checked first. Example: a target at 2 units with meleeRange 3 sets
                // canMeleeAttack, queues delayLookAndMelee after 0 to 0.2 seconds and makes the
                // ranged branch below skip.
                if(attack.meleeAttackEnabled && awareness.canMeleeAttack && !isMelee) {
                    attack.stopRangedAttack();
                    isShooting = false;
                    isChasing = false;
                    lookDelay = Random.Range(0,0.2f);
                    isMelee=true;
                    Invoke("delayLookAndMelee", lookDelay);
                }

                // Ranged is skipped while melee is possible, giving melee priority. isShooting is set
                // at once, so the delayed attack is queued only once.
                if(attack.rangedAttackEnabled && awareness.canRangedAttack && !awareness.canMeleeAttack && !isShooting) {
                    attack.stopMeleeAttack();
                    isMelee = false;
                    isChasing = false;
                    lookDelay = Random.Range(0,0.2f);
                    isShooting = true;
                    Invoke("delayLookAndAttack", lookDelay);
                }

                // Target lost during a chase: stop, cancel the repeating refresh, drop both
                // attacks and restore the turn speed.
                if(awareness.currentTarget == null && isChasing) {
                    move.stopMoving();
                    CancelInvoke("updateTargetPos");
                    isChasing = false;
                    attack.stopRangedAttack();
                    attack.stopMeleeAttack();
                    isShooting = false;
                    isMelee = false;
                    agent.angularSpeed = savedAngSpeed;
                }

                if(chaseEnemies) {
                    // Chasing starts only when nothing else is active. The first moveTo goes out
                    // at once, and updateTargetPos repeats it every chaseFrequency seconds, 2 by
                    // default.
                    if(awareness.currentTarget != null && isChasing == false && isShooting == false && isMelee == false && move.movementRestrictedToWander == false) {
                        agent.angularSpeed = savedAngSpeed;
                        move.moveTo(awareness.currentTarget.transform.position);
                        InvokeRepeating("updateTargetPos", chaseFrequency, chaseFrequency);
                        isChasing = true;
                        attack.stopRangedAttack();
                        attack.stopMeleeAttack();
                        isShooting = false;
                        isMelee = false;
                    }
                }

                if(!awareness.targetFound) {
                    agent.angularSpeed = savedAngSpeed;
                    attack.stopRangedAttack();
                    attack.stopMeleeAttack();
                    isShooting = false;
                    isMelee = false;
                }

                // Runs only when hit without a known target; randomMoveWhenHit takes precedence
                // over the turn. From (10, 0, 10) the move goes to x and z each offset by an
                // integer from -5 to 4. Since this runs every frame while isTakingDamage holds, a
                // new point is picked each frame.
                if(health.isTakingDamage && !awareness.targetFound) {
                    if(crouchWhenHit) {
                        move.goCrouch();
                    }

                    if(randomMoveWhenHit) {
                        move.moveTo(new Vector3(thisAI.position.x + Random.Range(-5,5), thisAI.position.y, thisAI.position.z + Random.Range(-5,5)));
                    }else if(randomTurnWhenHit && !isMelee && !isShooting && !isShooting) {
                        thisAI.LookAt(new Vector3(thisAI.position.x + Random.Range(-5,5), thisAI.position.y, thisAI.position.z + Random.Range(-5,5)));
                    }
                }
            }
        }

        /// <summary>
        /// Repeats while chasing. It does nothing while brainOverride is set or no target exists,
        /// but stays scheduled.
        /// </summary>
        void updateTargetPos() {
            if(awareness.currentTarget != null && brain.brainOverride == false) {
                move.moveTo(awareness.currentTarget.transform.position);
            }
        }

        void delayLookAndAttack() {
            // With chasing off, the AI turns instantly on the horizontal plane to face the target
            // before firing.
            if(!chaseEnemies && !brain.brainOverride && awareness.currentTarget != null) {
                Vector3 destPos = new Vector3(awareness.currentTarget.transform.position.x, thisAI.position.y, awareness.currentTarget.transform.position.z);
                thisAI.LookAt(destPos);
            }
            // Firing stops movement and the chase refresh, so the AI holds position while
            // shooting.
            attack.executeRangedAttack();
            isShooting = true;
            isMelee = false;
            if(move.enabled==true) {
                move.stopMoving();
            }
            CancelInvoke("updateTargetPos");
            if(isChasing)
                isChasing = false;
        }

        void delayLookAndMelee() {
            if(!chaseEnemies && awareness.currentTarget != null) {
                Vector3 destPos = new Vector3(awareness.currentTarget.transform.position.x, thisAI.position.y, awareness.currentTarget.transform.position.z);
                thisAI.LookAt(destPos);
            }
            // Passes the target as it stands at callback time, which may differ from the one seen
            // when the melee was queued, or be null.
            attack.executeMeleeAttack(awareness.currentTarget);
            // Clearing isMelee lets Update queue another delayed melee on the next frame while
            // canMeleeAttack holds.
            isMelee = false;
            isShooting = false;
            if(move.enabled==true) {
                move.stopMoving();
            }
            CancelInvoke("updateTargetPos");
            if(isChasing)
                isChasing = false;
        }

        /// <summary>
        /// Caches the six modules Update uses. Returns an empty string when all are present,
        /// otherwise one message naming each missing one.
        /// </summary>
        string gatherComponents() {
            string errorMsg = "";
            if(GetComponent<Awareness>() == null) {
                errorMsg+="Awareness / ";
            }else {
                awareness = GetComponent<Awareness>();
            }
            if(GetComponent<Health>() == null) {
                errorMsg += "Health / ";
            }else {
                health = GetComponent<Health>();
            }
            if(GetComponent<BrainBase>() == null) {
                errorMsg += "brainbase / ";
            }
            else {
                brain = GetComponent<BrainBase>();
            }
            if(GetComponent<AttackBase>() == null) {
                errorMsg += "Attack / ";
            }else {
                attack = GetComponent<AttackBase>();
            }
            if(GetComponent<MovementMotor>() == null) {
                errorMsg += "MovementMotor / ";
            }else {
                move = GetComponent<MovementMotor>();
            }
            if(GetComponent<AISignalReceiver>() == null) {
                errorMsg += "Signal Receiver / ";
            }else {
                signalReceiver = GetComponent<AISignalReceiver>();
            }
            if(errorMsg != "") {
                errorMsg = "[" + gameObject.name + "] The following modules are missing on this AI: " + errorMsg;
                errorMsg += " /// AI will not operate.";
            }else {
                errorMsg = "";
            }
            return errorMsg;
        }
    }
}
