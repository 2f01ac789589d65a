using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Only holds fields for now; Start and Update do nothing.
/// </summary>
public class Sink : MonoBehaviour
{
    public Transform RotateTowards;
    Transform MoveTowards;
    bool ReachPoint;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
