using UnityEngine;

namespace PririLio.Core {
[AddComponentMenu("PRIRILIO System/AI Core Modules/Smooth Follow")]
public class CameraSmoothFollow : MonoBehaviour
{
	public Transform target;

	[Range(1, 50)]
	public float distance = 10.0f;
	[Range(1, 50)]
	public float height = 5.0f;
	[Range(0, 10)]
	public float rotationDamping = 5.0f;
	[Range(0, 10)]
	public float heightDamping = 5.0f;

	void Start() {

	}


	// Update is called once per frame
	void LateUpdate () {
		// Early out if we don't have a target
		if (!target){
			return;
		}
			
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		// The height goal is relative to the target, so the camera keeps its offset over slopes
		// and stairs.
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		// Convert the angle into a Quaternion.
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		// Set the position 
		transform.position = target.position;
		
		// The position is built from the target's position, so only yaw and height lag and the
		// horizontal distance is always exact.
		transform.position -= currentRotation* Vector3.forward * distance;
		// Set the height of the camera
		transform.position = new Vector3 (transform.position.x, currentHeight, transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}
}
}
