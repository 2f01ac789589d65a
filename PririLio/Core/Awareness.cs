/*
 * Finds and grades enemies for one AI each frame. Update first drops a dead nearestTarget in
 * checkStatus. scanForTargets then rebuilds the enemy list from targetTags, picks nearestTarget by
 * the strategy named in targetingMode and confirms it with a linecast. Finally it sets
 * currentTarget, distanceToTarget and the canMeleeAttack, canRangedAttack and targetFound flags
 * that the brains read. Every selector measures from thisAI and falls back to the nearest enemy in
 * sightRange when its own rule picks nothing. A repeating invoke refreshes allyArr every two
 * seconds.
 */
using UnityEngine;
using System.Linq;

namespace PririLio.Core {
    [AddComponentMenu("PRIRILIO System/AI Core Modules/AI Awareness")]
    public class Awareness : MonoBehaviour {
        /// <summary>
        /// Each tag is looked up with FindGameObjectsWithTag on every frame. An empty array leaves
        /// the AI with no targets.
        /// </summary>
        [Header("Set unlimited hostile tags:")]
        public string[] targetTags;
        [HideInInspector] public GameObject[] enemyArr;
        [HideInInspector] public GameObject[] allyArr;

        /// <summary>
        /// nearestTarget is chosen by the active selector each frame, before the obstruction check.
        /// currentTarget is set only once that check passes.
        /// </summary>
        [Header("Debug use only. Do not fill in.")]
        public GameObject nearestTarget = null;
        /// <summary>
        /// Read by the brains. It becomes null when no candidate exists or the line to it is
        /// blocked, but stays set when the target is only beyond shootRange.
        /// </summary>
        public GameObject currentTarget = null;

        [HideInInspector] public bool targetFound = false;
        /// <summary>
        /// Every selector ignores candidates farther than this from thisAI.
        /// </summary>
        [Range(0, 500)] public float sightRange = 40.0f;
        [HideInInspector] public bool canRangedAttack = false;
        [HideInInspector] public bool canMeleeAttack = false;

        [Range(0, 200)] 
        [Header("Range for ranged attacks")]
        public float shootRange = 30.0f;

        /// <summary>
        /// Checked before shootRange, so a target within both ranges counts as melee only.
        /// </summary>
        [Header("Range for melee attacks")]
        [Range(0, 3)] public float meleeRange = 3.0f;

        [Range(15, 180)] 
        [Header("Sight angle for attack activation")]
        public float angleOfSight = 35.0f;
        /// <summary>
        /// Updated only when the linecast reaches the target; otherwise it keeps its last value.
        /// </summary>
        public float distanceToTarget = 0;
        /// <summary>
        /// Optional origin and facing for all distance, angle and linecast checks.
        /// </summary>
        public Transform scannerPosition;

        [HideInInspector] public bool aSdqw;

        /// <summary>
        /// scanForTargets matches this by exact string. An empty or unknown value means nearest
        /// distance.
        /// </summary>
        [HideInInspector] public string targetingMode = "";
        /// <summary>
        /// Compared with Identity.charClass in the CharacterClass mode.
        /// </summary>
        [HideInInspector] public string activeCharacterClass = "";

        /// <summary>
        /// Cached in Start only when a NavMeshAgent is present; it stays null otherwise.
        /// </summary>
        private NavMeshAgent agent;
        private Transform thisAI;


        void Start () {
            // Resolved once in Start, so assigning scannerPosition later has no effect on the
            // checks.
            if(scannerPosition == null) {
                thisAI = this.transform;
            }else {
                thisAI = scannerPosition;
            }
            
            if(this.GetComponent<NavMeshAgent>() != null) {
                agent = this.GetComponent<NavMeshAgent>();
            }
            // This component does not fill allyArr until two seconds after Start.
            InvokeRepeating("scanForAllies", 2.0f, 2.0f);
        }

        void Update()
        {
            // checkStatus runs first, so a target that died since the last frame is cleared before
            // the new scan.
            checkStatus();
            scanForTargets();
        }

        void scanForAllies() {
            // Every object carrying this AI's own tag counts as an ally, this AI included.
            allyArr = GameObject.FindGameObjectsWithTag(this.gameObject.tag);
        }

        /// <summary>
        /// Rebuilds enemyArr from scratch every call, leaving out dead enemies, and returns true only
        /// when at least one living object was found.
        /// </summary>
        bool checkIfTargetsSet() {
            GameObject[] enemyCollection = null;
            enemyArr = null;
            if (targetTags.Length == 1) {
                enemyArr = GameObject.FindGameObjectsWithTag(targetTags[0]);
            }else if(targetTags.Length > 1) {
                // With tags A and B, the first pass stores the A objects and the second appends
                // the B objects. A tag listed twice adds its objects twice, since Concat keeps
                // duplicates.
                foreach(string _targetTag in targetTags) {
                    enemyCollection = GameObject.FindGameObjectsWithTag(_targetTag);
                    if(enemyArr == null) {
                        enemyArr = GameObject.FindGameObjectsWithTag(targetTags[0]);
                    } else {
                        enemyArr = enemyArr.Concat(enemyCollection).ToArray();
                    }
                }
            }else if(targetTags.Length <= 0) {
                return false;
            }

            // Objects without a Health component are kept and treated as alive.
            enemyArr = enemyArr.Where(_enemyObj => _enemyObj.GetComponent<Health>() == null || _enemyObj.GetComponent<Health>().alive).ToArray();
            if(enemyArr != null &&  enemyArr.Length > 0)
                return true;

            return false;
        }

        GameObject findNearestTarget() {
            GameObject nearestTarget = null;
            // The start value lies above sightRange, so the first enemy in range always beats it.
            float shortestDistance = sightRange + 99f;
            float distance;
            bool nearestFound = false;

            foreach (GameObject _enemyObj in enemyArr) 
            {
                // Skips entries destroyed since the list was built; a destroyed GameObject
                // compares equal to null in Unity.
                if (_enemyObj != null) 
                {
                    distance = Vector3.Distance(thisAI.position, _enemyObj.transform.position);
                    // Example: with sightRange 40 and enemies at 12 and 30, the one at 12 is
                    // returned. With a single enemy at 45, the result is null.
                    if (distance <= sightRange) 
                    {
                        if (distance < shortestDistance) 
                        {
                            shortestDistance = distance;
                            nearestTarget = _enemyObj;
                            nearestFound = true;
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return null;
        }

        GameObject findHighestPriorityWeightTarget() {
            GameObject nearestTarget = null;
            // Starting at 0 means an enemy with weight 0 never wins. Ties keep the first one
            // found, because the comparison is strict.
            float highestPriorityWeight = 0.0f;
            bool nearestFound = false;
            float currentPriorityWeight = 0.0f;

            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        // Enemies without AssignWeight are skipped here and reached only through
                        // the nearest fallback. That fallback runs when no weighted enemy in range
                        // has a weight above 0.
                        if(_enemyObj.GetComponent<AssignWeight>() != null) {
                            currentPriorityWeight = _enemyObj.GetComponent<AssignWeight>().priorityWeight;
                            if(currentPriorityWeight > highestPriorityWeight) {
                                highestPriorityWeight = currentPriorityWeight;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        GameObject findLowestPriorityWeightTarget() {
            GameObject nearestTarget = null;
            // Starting at 1 means an enemy with weight exactly 1 never wins. With weights 0.2 and
            // 0.7 in range, the 0.2 enemy is returned.
            float lowestPriorityWeight = 1;
            bool nearestFound = false;
            float currentPriorityWeight = 0.0f;
            
            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<AssignWeight>() != null) {
                            currentPriorityWeight = _enemyObj.GetComponent<AssignWeight>().priorityWeight;
                            if(currentPriorityWeight < lowestPriorityWeight) {
                                lowestPriorityWeight = currentPriorityWeight;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        GameObject findTargetWithHighestHealth() {
            GameObject nearestTarget = null;
            // An enemy needs health above 0 to be picked. Example: with health 40 and 90 in range,
            // the 90 one is returned.
            float highestHealth = 0;
            bool nearestFound = false;
            float currentHealth = 0.0f;
            
            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<Health>() != null) {
                            currentHealth = _enemyObj.GetComponent<Health>().health;
                            if(currentHealth > highestHealth) {
                                highestHealth = currentHealth;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        GameObject findTargetWithLowestHealth() {
            GameObject nearestTarget = null;
            // Any finite health, even 0 or negative, beats infinity on the first comparison; ties
            // keep the earlier enemy.
            float lowestHealth = float.PositiveInfinity;
            bool nearestFound = false;
            float currentHealth = 0.0f;
            
            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<Health>() != null) {
                            currentHealth = _enemyObj.GetComponent<Health>().health;
                            if(currentHealth < lowestHealth) {
                                lowestHealth = currentHealth;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        GameObject findTargetWithHighestArmor() {
            GameObject nearestTarget = null;
            // Armor must exceed 0 to count, so if every enemy in range has 0 armor, the nearest
            // fallback decides.
            float highestArmor = 0;
            bool nearestFound = false;
            float currentArmor = 0.0f;
            
            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<Health>() != null) {
                            currentArmor = _enemyObj.GetComponent<Health>().armor;
                            if(currentArmor > highestArmor) {
                                highestArmor = currentArmor;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        GameObject findTargetWithLowestArmor() {
            GameObject nearestTarget = null;
            // Any armor value beats infinity, so the first enemy in range with Health seeds the
            // minimum.
            float lowestArmor = float.PositiveInfinity;
            bool nearestFound = false;
            float currentArmor = 0.0f;
            
            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<Health>() != null) {
                            currentArmor = _enemyObj.GetComponent<Health>().armor;
                            if(currentArmor < lowestArmor) {
                                lowestArmor = currentArmor;
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            }
                        }
                    }
                }
            }

            if (nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        /// <summary>
        /// Picks the last enemy in range whose class equals activeCharacterClass, not the closest one;
        /// falls back to nearest when none match.
        /// </summary>
        GameObject findTargetWithActiveCharacterClassName() {
            GameObject nearestTarget = null;
            string CharClass = "";
            bool nearestFound = false;

            foreach (GameObject _enemyObj in enemyArr) {
                if (_enemyObj != null) {
                    if (Vector3.Distance(thisAI.position, _enemyObj.transform.position) <= sightRange) {
                        if(_enemyObj.GetComponent<Identity>() != null) {
                            CharClass = _enemyObj.GetComponent<Identity>().charClass;
                            // Among matching enemies, distance plays no part beyond the sightRange
                            // filter.
                            if(CharClass == activeCharacterClass) {
                                nearestTarget = _enemyObj;
                                nearestFound = true;
                            } 
                        }
                    }
                }
            }

            if(nearestFound) 
                return nearestTarget;

            return findNearestTarget();
        }

        /// <summary>
        /// Compares the angle between thisAI's forward and the direction to nearestTarget with
        /// angleOfSight. With angleOfSight 35, a target 20 degrees off passes and one 50 degrees
        /// off fails. nearestTarget must be non-null here.
        /// </summary>
        bool checkAimingAtTarget() {
            Vector3 dirToTarget = (nearestTarget.transform.position - thisAI.position);
            Vector3 forward  = thisAI.forward;
            float angleToTarget = Vector3.Angle(dirToTarget, forward);

            return angleToTarget <= angleOfSight;
        }

        bool checkForObstructions(Transform target) {
            RaycastHit hit;
            if(target != null) {
                // The line counts as clear when the first collider hit carries the target's tag.
                // An object with another tag in between, or no hit at all, returns false.
                if (Physics.Linecast (thisAI.position, target.position, out hit) && hit.collider.transform.gameObject.tag == target.gameObject.tag) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a NavMesh raycast from the agent to the target meets no navmesh edge. False
        /// when blocked or when no NavMeshAgent is attached.
        /// </summary>
        bool isTargetWithinLOSNavMeshAgent(Transform target) {
            if(this.GetComponent<NavMeshAgent>()!=null) {
                NavMeshHit hit;
                if (agent.Raycast (target.position, out hit)) {
                    return false;
                } 
                return true;
            }
            return false;
        }

        void checkStatus() {
            // Only a target whose Health reports it dead is dropped here. One without Health stays
            // until the next scan replaces it.
            if (nearestTarget != null) {
                if (nearestTarget.GetComponent<Health>() != null) {
                    if (nearestTarget.GetComponent<Health>().alive == false) {
                        targetFound = false;
                        nearestTarget = null;
                        CancelInvoke("checkIfTargetAlive");
                    }
                }
            }

            // Clears the attack flags before scanForTargets recomputes them in the same frame.
            if (currentTarget == null) {
                canRangedAttack = false;
                canMeleeAttack = false;
            }
        }

        void scanForTargets() {
            // When no living enemy exists at all, the final else branch resets every target field
            // and flag.
            if(checkIfTargetsSet()) {
                switch(targetingMode) {
                    case "NearestDistance": nearestTarget = findNearestTarget(); 
                        break;
                    case "HighestPriorityWeight": nearestTarget = findHighestPriorityWeightTarget();
                        break;
                    case "LowestPriorityWeight": nearestTarget = findLowestPriorityWeightTarget();
                        break;
                    case "HighestHealth": nearestTarget = findTargetWithHighestHealth();
                        break;
                    case "LowestHealth": nearestTarget = findTargetWithLowestHealth();
                        break;
                    case "HighestArmor": nearestTarget = findTargetWithHighestArmor();
                        break;
                    case "LowestArmor": nearestTarget = findTargetWithLowestArmor(); 
                        break;
                    case "CharacterClass": nearestTarget = findTargetWithActiveCharacterClassName(); 
                        break;
                    default: nearestTarget = findNearestTarget(); 
                        break;
                }

                if (nearestTarget != null) {
                    // currentTarget is updated only when the linecast reaches the target.
                    // Otherwise it is cleared, though nearestTarget keeps its value.
                    if (checkForObstructions(nearestTarget.transform)) {
                        distanceToTarget = Vector3.Distance(thisAI.position, nearestTarget.transform.position);
                        currentTarget = nearestTarget;
                        // Example with meleeRange 3 and shootRange 30: at 2 units only melee is
                        // allowed, and at 10 only ranged. At 35 both flags and targetFound are
                        // false, yet currentTarget still points at the target.
                        if (distanceToTarget <= meleeRange) {
                            targetFound = true;
                            canMeleeAttack = true;
                            canRangedAttack = false;
                        } else if (distanceToTarget <= shootRange) {
                            targetFound = true;
                            canMeleeAttack = false;
                            canRangedAttack = true;
                        } else {
                            targetFound = false;
                            canMeleeAttack = false;
                            canRangedAttack = false;
                        }
                    } else {
                        targetFound = false;
                        currentTarget = null;
                        canMeleeAttack = false;
                        canRangedAttack = false;
                    }
                } else {
                    currentTarget = null;
                    targetFound = false;
                    canMeleeAttack = false;
                    canRangedAttack = false;
                }
            } else {
                nearestTarget = null;
                targetFound = false;
                currentTarget = null;
                canMeleeAttack = false;
                canRangedAttack = false;
            }
        }
    }
}
