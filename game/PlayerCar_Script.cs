using System;
using UnityEngine;
	
/// <summary>
/// Player car: front-wheel drive with automatic gear choice and steering that shrinks with speed.
/// </summary>
[Serializable]
public class PlayerCar_Script : MonoBehaviour
{
	public    WheelCollider FrontLeftWheel;     // The public front left collider used in this script.
	public    WheelCollider FrontRightWheel;    // The public front right collider used in this script.
    public float[] GearRatio;      //Defines the ratios used in the gearbox
    public int CurrentGear ;       //Keeps track of which gear the car is currently in
    public float EngineTorque=600.0f;  //Defines how much torque the 'engine' can output
    public float MaxEngineRPM=3000.0f; //The maximum RPM the of engine
    public float MinEngineRPM=1000.0f; //The minium RPM off the engine
    public float m_MaxSteerAngle=20;
    private float EngineRPM;                   //Stores the RPM the engine is currently using.


	public void Start (){
		// Lowers the centre of mass to y = -1.5 in local space.
		float CenterOfGravityOffset = -1.5f;
	  	Vector3 com = rigidbody.centerOfMass;  // The center of mass to be used to keep the car stable.
	  	com.y = CenterOfGravityOffset;         // Center of mass of the object is adjusted upon loading this script.
	  	rigidbody.centerOfMass = com;          // Adjusts the Center of Mass so the car can be more stable in turns.
		
		// Update does nothing while staticscript.goStatic is false.
		staticscript.goStatic=false;
	}
	
	public void Update (){
	    if(!staticscript.goStatic)
	        return;
	    var attack=GetComponentInChildren(typeof(ACAttack)) as ACAttack;
	    // Drag grows with speed. At 50 m/s it is 0.2.
	    if(attack && !attack.HasCrashed())
            rigidbody.drag=rigidbody.velocity.magnitude/250;
        else
        {
            // With no ACAttack child, or a crashed one, the wheels are freed and gear logic is
            // skipped.
            FrontLeftWheel.motorTorque = 0f;		// Set the motor torque in the front left wheel to zero.
		    FrontRightWheel.motorTorque = 0f;		// Set the motor torque in the front right wheel to zero.
	        FrontLeftWheel.steerAngle = 0f;		    // Set the steer angle of the front left wheel to zero.
		    FrontRightWheel.steerAngle = 0f;		// Set the steer angle of the front right wheel to zero.	    
		    return;
        }
	
	
	
	    // CurrentGear must index GearRatio. Engine RPM is the mean front-wheel rpm times the
	    // ratio.
	    EngineRPM = ((FrontLeftWheel.rpm+FrontRightWheel.rpm)/2)*GearRatio[CurrentGear];    //Approximate engine RPM from the wheel speed

        ShiftGears ();              //Calls the method where we check what gear should be in use.

        // Torque is divided by the ratio. At full throttle, ratio 2 gives 600 / 2 = 300.
        FrontLeftWheel.motorTorque=(EngineTorque/GearRatio[CurrentGear])*(Input.GetAxis("Vertical"));
        FrontRightWheel.motorTorque=(EngineTorque/GearRatio[CurrentGear])*(Input.GetAxis("Vertical"));

        //reduce steering angle according to velocity
        var localVelocity = rigidbody.transform.InverseTransformDirection (rigidbody.velocity);
        var speed = localVelocity.z*3600f/1000f;
        // At 100 km/h, ac is 0.5. It reaches the 0.1 floor from 180 km/h. When reversing, speed is
        // negative and ac exceeds 1.
        float ac=Mathf.Max(1.0f-speed/200.0f,0.1f); //speed = 200 -> control=0.1
        if(attack && attack.CanTurn())
        {
		    FrontLeftWheel.steerAngle = m_MaxSteerAngle * Input.GetAxis("Horizontal")*ac;		// Set the steer angle of the front left wheel.
		    FrontRightWheel.steerAngle = m_MaxSteerAngle*Input.GetAxis("Horizontal")*ac;		// Set the steer angle of the front right wheel.
		}
        else
        {
		    FrontLeftWheel.steerAngle = 0f;		// Set the steer angle of the front left wheel.
		    FrontRightWheel.steerAngle = 0f;		// Set the steer angle of the front right wheel.
		}
		Debug.Log(FrontLeftWheel.motorTorque);
	}
	
	//Shifts up or down depending on the RPM and which gear is currently selected.
	public void ShiftGears()
	{
	    var targetGear=CurrentGear;
	    // Upshift picks the lowest gear index that brings left-wheel rpm under MaxEngineRPM. If
	    // none does, the gear is kept.
	    if(EngineRPM >= MaxEngineRPM)
	    {
	        //find the first shiftpoint higher than the max rpm
	        targetGear=CurrentGear; //keep gear if the RPM is really high
	        for(var i = 0; i<GearRatio.Length ; i++)
	        {
		        if(FrontLeftWheel.rpm*GearRatio[i] < MaxEngineRPM)
		        {
		            targetGear=i;
		            break;
		        }
	        }
	        CurrentGear=targetGear;
	    }

	    // Downshift picks the highest gear index that keeps left-wheel rpm above MinEngineRPM. If
	    // none does, the gear is kept.
	    if(EngineRPM <= MinEngineRPM)
	    {
	        //find the first shiftpoint lower than the min rpm
	        targetGear=CurrentGear; //keep gear if the RPM is really low
	        for(var i = GearRatio.Length-1; i >= 0 ; i--)
	        {
		        if(FrontLeftWheel.rpm*GearRatio[i] > MinEngineRPM)
		        {		        
		            targetGear=i;
		            break;
		        }
	        }
	        CurrentGear=targetGear;
	    }
	}
}
