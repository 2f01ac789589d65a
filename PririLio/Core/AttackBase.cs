/*
 * Turns attack requests into flags for other modules to read. executeRangedAttack and
 * executeMeleeAttack set isRangedAttack or isMeleeAttack, and the melee target, only when that
 * attack type is enabled. The stop methods clear the flags whatever the enable switches say.
 */
using UnityEngine;

namespace PririLio.Core {
    [AddComponentMenu("PRIRILIO System/AI Core Modules/AI Attack BASE")]
    public class AttackBase : MonoBehaviour {
        [Header("-- MAIN ATTACK MODULE --")]
        public string info = "Requires sub modules [Ranged] or [Melee] to operate.";

        [Header("ENABLE MELEE / RANGED ATTACKS?")]
        public bool rangedAttackEnabled = true;
        public bool meleeAttackEnabled = true;

        [HideInInspector] public bool isGrenadeAttack = false;
        [HideInInspector] public bool isRangedAttack = false;
        [HideInInspector] public bool isMeleeAttack = false;
        [HideInInspector] public GameObject meleeTarget;

        void Start () {
	
        }
	
        void Update () {
	
        }

        public void executeRangedAttack() {
            if(rangedAttackEnabled) {
                isRangedAttack = true;
            }
        }

        public void stopRangedAttack(){
            isRangedAttack = false;
        }

        /// <summary>
        /// When melee is disabled, neither meleeTarget nor the flag changes, so both keep their
        /// previous values.
        /// </summary>
        public void executeMeleeAttack(GameObject target) {
            if(meleeAttackEnabled)
            {
                meleeTarget = target;
                isMeleeAttack = true;
            }
        }

        public void stopMeleeAttack(){
            isMeleeAttack = false;
        }

    }
}
