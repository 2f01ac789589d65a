using UnityEngine;

namespace PririLio.Core {
    /// <summary>
    /// Shared by brains; brainOverride makes the combat brain skip its logic.
    /// </summary>
    public class BrainBase : SilverBase {
        [Header("REQUIRED BASE ENGINE TO RUN OTHER BRAINS")]
        [HideInInspector] public bool brainOverride = false;
    }
}
