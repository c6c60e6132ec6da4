/*
 * Records the starting z roll and, whenever the roll drifts more than 10 degrees either way, sets
 * it back to 9 degrees from the start on that side.
 */
using System;
using UnityEngine;

[Serializable]
public class fixZaxis : MonoBehaviour {
    public float rot;
    public void Start()
    {
        rot=transform.eulerAngles.z;
    }
	public void Update () {
	   
	    // DeltaAngle handles wraparound: with rot 355 and z 8 the difference is 13.
	    if(Mathf.DeltaAngle(rot, transform.eulerAngles.z)>10)
	    {
	        float newrot=rot+9;
	        Vector3 euler=transform.eulerAngles;
	        euler.z=newrot;
	        transform.rotation=Quaternion.Euler(euler);
	    }
	    if(Mathf.DeltaAngle(rot, transform.eulerAngles.z)<-10)
	    {
	        float newrott=rot-9;
	        Vector3 euler2=transform.eulerAngles;
	        euler2.z=newrott;
	        transform.rotation=Quaternion.Euler(euler2);
	    }

	}
}
