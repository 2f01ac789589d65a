/*
 * Aims and fires a turret from Awareness data. Start requires turretObject and the four modules,
 * then runs executeLogic every 0.1 seconds. executeLogic starts firing through AttackBase after a
 * short random delay when Awareness allows a ranged attack, and stops when no target is found.
 * Update separately turns turretObject toward target each frame at a capped rate. isShooting is
 * shared by executeLogic and delayLookAndAttack and keeps a second delayed attack from being
 * queued.
 */
using UnityEngine;

namespace PririLio.Core
{
    [AddComponentMenu("PRIRILIO System/AI Brains/Simple Turret Brain")]
    [RequireComponent (typeof (Health))]
    [RequireComponent (typeof (AISignalReceiver))]
    [RequireComponent (typeof (AttackBase))]
    [RequireComponent (typeof (Awareness))]
    public class Brain_SimpleTurretAI : MonoBehaviour
    {
        /// <summary>
        /// turretObject is the transform that rotates and serves as thisAI. Without it, Start logs
        /// a message and the logic loop never starts.
        /// </summary>
        [Header("-- ONLY ADD 1 BRAIN TO EACH AI --")]
        [Header("-- BRAIN SETTINGS --")]
        public Transform turretObject;
        private Transform thisAI;
        private Awareness awareness;
        private Health health;
        private AttackBase attack;
        private AISignalReceiver signalReceiver;
        /// <summary>
        /// Set from Awareness.currentTarget by executeLogic and cleared on death; Update aims only
        /// while it is non-null.
        /// </summary>
        private Transform target;

        /// <summary>
        /// Raised before the delayed attack fires, so later ticks do not queue another Invoke.
        /// Cleared when Awareness reports no target.
        /// </summary>
        private bool isShooting = false;

        private float lookDelay = 0.3f;
        private bool reEnable = false;

        [Header("-- ABOUT THIS BRAIN --")]
        public string description       = "Simple Turret AI";
        public string personalityInfo   = "Shoots at nearby enemies";
        public string combatCapability  = "Ranged Only";
        public string brainAuthor       = "brainworks.example";
        public string AIBornDate        = "March-01 2015";
        public string AIVersionInfo     = "1.0";
        public string wanderCapable     = "No";
        public string advancedTactics   = "No. Please buy upgrade :-)";

        void Start () {
            if(turretObject == null) {
                Debug.Log(gameObject.name + ": Your Turret AI is missing the Turret Object reference! Please load the turretObject slot with the correct object.");
                return;
            }

            thisAI = turretObject;
            string ret = gatherComponents();
            // An empty string means every module was found. Any missing module leaves executeLogic
            // unscheduled.
            if(ret == "")
                InvokeRepeating("executeLogic", 0.1f, 0.1f);
        }
	
        void Update () {
            // Aims at a point 0.8 units above the target's pivot. The turret keeps turning toward
            // target after firing stops, until death clears it.
            if(target != null) {
                // Get a vector from Current Object to the Nearest Target.
                Vector3 destPos = new Vector3(target.position.x, target.position.y + 0.8f, target.position.z);
                Vector3 offset = destPos - thisAI.position;
		
                // Rotate the Current Target towards the destination.
                float limiter = 1.2f * Time.deltaTime;
                // The step is capped at 1.2 radians per second. At 60 frames per second that is
                // 0.02 radians, about 1.15 degrees, per frame.
                Vector3 rotateTo = Vector3.RotateTowards(thisAI.forward, offset, limiter, 0.0F);
		
                // Make the Current Object Look towards the destination.
                thisAI.rotation = Quaternion.LookRotation(rotateTo);
            }
        }

        /// <summary>
        /// Runs every 0.1 seconds. On death every invoke stops, firing ends for good and the head stops
        /// turning.
        /// </summary>
        void executeLogic() {
            if(health.alive == false) {
                CancelInvoke();
                attack.stopRangedAttack();
                target = null;
                return;
            }

            if(attack.rangedAttackEnabled && awareness.canRangedAttack && !isShooting) {
                // canRangedAttack is raised only together with a non-null currentTarget, which
                // this dereference depends on.
                target = awareness.currentTarget.transform;
                // Firing begins 0 to 0.2 seconds later.
                lookDelay = Random.Range(0,0.2f);
                isShooting = true;
                Invoke("delayLookAndAttack", lookDelay);
            }

            // While shooting, the head follows Awareness to a new target, as when the old one dies.
            if(isShooting && awareness.currentTarget != null) {
                target = awareness.currentTarget.transform;
            }

            // targetFound is false when the target is beyond shootRange, blocked or gone. Any of
            // these ends firing and lets a later tick queue a new delayed attack.
            if(!awareness.targetFound) {
                attack.stopRangedAttack();
                isShooting = false;
            }

        }

        void delayLookAndAttack() {
            attack.executeRangedAttack();
            isShooting = true;
            CancelInvoke("updateTargetPos");
            if(reEnable)
                reEnable = false;
        }

        /// <summary>
        /// Looks up the four modules and caches each one found. Returns an empty string on success,
        /// or one message listing every missing module.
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

            if(GetComponent<AttackBase>() == null) {
                errorMsg += "Attack / ";
            }else {
                attack = GetComponent<AttackBase>();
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
