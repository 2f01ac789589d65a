/*
 * Holds brainOverride; while it is true, Brain_StandardCombatAI skips its decision logic.
 */
using UnityEngine;

namespace PririLio.Core {
    public class BrainBase : MonoBehaviour {
        [Header("REQUIRED BASE ENGINE TO RUN OTHER BRAINS")]
        [HideInInspector] public bool brainOverride = false;
    }
}
