/*
 * Gives this object a priorityWeight from 0 to 1, which Awareness reads in its weight-based
 * targeting modes; Start and Update do nothing.
 */
using UnityEngine;

namespace PririLio.Core {
    [AddComponentMenu("PRIRILIO System/AI Core Modules/Assign Weight")]
    public class AssignWeight : MonoBehaviour {
        [Header("- REQUIRES ADVANCED TARGETING EXTENSION! -")]
        [Header("Priority level this player will be targeted by other AI")]
        [Range(0, 1f)] public float priorityWeight = 0.5f;
        
        void Start () {
        }

        void Update () {    
        }
    }
}
