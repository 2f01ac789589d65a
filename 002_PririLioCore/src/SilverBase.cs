using UnityEngine;

namespace PririLio.Core {
    /// <summary>
    /// Base of every PririLio Core module and brain.
    /// </summary>
    public class SilverBase : MonoBehaviour {
    }
}
