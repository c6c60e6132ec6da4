using System;
using UnityEngine;
	
[Serializable]
public class WheelAlignment_Script : MonoBehaviour
{
	/* THIS SCRIPT REQUIRES THAT THE WHEEL OBJECTS HAVE WHEEL COLLIDERS ASSOCIATED PROPERLY */
	
	public WheelCollider CorrespondingCollider;		// The wheel collider corresponding to this wheel.
	
	

	public void Update (){
		RaycastHit hit;		// Define a raycast to hit the terrain.
		hit = new RaycastHit();
		
		Vector3 wheelPos=CorrespondingCollider.transform.TransformPoint (CorrespondingCollider.center); // Get the position at the center of the wheel.
		
		// The ray length of suspension plus radius reaches the lowest contact point. On a hit, the
		// wheel sits one radius above the ground. Otherwise it hangs at full suspension extension.
		if (Physics.Raycast( wheelPos, -CorrespondingCollider.transform.up, out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius))
		{ // Do a system raycast from the center of the wheel collider to make the wheel transform react to the terrains height.
			transform.position = hit.point + (CorrespondingCollider.transform.up*CorrespondingCollider.radius);
		}	
		else
		{
			transform.position = wheelPos - (CorrespondingCollider.transform.up*CorrespondingCollider.suspensionDistance);
		}
		
	}
}
