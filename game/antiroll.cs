/*
 * Keeps a pair of wheels level by comparing how far each suspension is extended, from 0 fully
 * compressed to 1 fully extended (airborne wheels count as 1), then pushing the grounded wheels in
 * opposite directions.
 */
using System;
using UnityEngine;

[Serializable]
public class antiroll : MonoBehaviour
{
	public WheelCollider WheelL;
	public WheelCollider WheelR;
	public float AntiRoll=5000.0f;
	
	public void FixedUpdate () 
	{
		WheelHit hit = new WheelHit();
		float travelL = 1.0f;
		float travelR = 1.0f;
		 
		bool groundedL = WheelL.GetGroundHit(out hit);
	    if (groundedL)
	        travelL = (-WheelL.transform.InverseTransformPoint(hit.point).y - WheelL.radius) / WheelL.suspensionDistance;
	 
	    bool groundedR = WheelR.GetGroundHit(out hit);
	    if (groundedR)
	        travelR = (-WheelR.transform.InverseTransformPoint(hit.point).y - WheelR.radius) / WheelR.suspensionDistance;
	 
	    // For example, with travelL 0.2 and travelR 0.6 the force is -2000, so the left wheel is
	    // pushed up by 2000 and the right down.
	    float antiRollForce = (travelL - travelR) * AntiRoll;
	 
	    if (groundedL)
	        rigidbody.AddForceAtPosition(WheelL.transform.up * -antiRollForce,
	                                     WheelL.transform.position); 
	    if (groundedR)
	        rigidbody.AddForceAtPosition(WheelR.transform.up * antiRollForce,
	                                     WheelR.transform.position); 
	}
}
