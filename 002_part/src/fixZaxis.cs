using System;
using UnityEngine;

[Serializable]
public class fixZaxis : MonoBehaviour {
    public float rot;
    public void start()
    {
        rot=transform.rotation.z;
    }
	public void Update () {
	   
	    // The value is reset to 9 beyond rot rather than 10, so the clamp does not fire again on
	    // the next frame.
	    if(transform.rotation.z>rot+10)
	    {
	        float newrot=rot+9;
	        Quaternion quart=transform.rotation;
	        quart.z=newrot;
	        transform.rotation=quart;
	    }
	    if(transform.rotation.z<rot-10)
	    {
	        float newrott=rot-9;
	        Quaternion quart2=transform.rotation;
	        quart2.z=newrott;
	        transform.rotation=quart2;
	    }

	}
}
