using System;
using UnityEngine;
	
/// <summary>
/// Drives the rigidbody velocity directly, but only while at least one wheel is grounded. Airborne,
/// the physics engine alone carries the bike.
/// </summary>
[Serializable]
[RequireComponent (typeof (Rigidbody))]
public class BikeController : MonoBehaviour{
	//object containing the collider of the front wheel
	public WheelCollider frontWheelCollider;
	//object containing the collider of the rear wheel
	public WheelCollider rearWheelCollider;

	//acceleration used at low bike speed
	public float lowSpeedAcceleration = 15.0f;
	//acceleration used when bike speed approaches maxSpeed
	public float highSpeedAcceleration = 5.0f;
	
	//brake deceleration 
	public float brakeDeceleration = 15.0f;
	//deceleration when no gaz nor brake at high speed
	public float deceleration = 5.0f;
	
    //maximum bike speed (in km/h)
	public float maxSpeed = 200.0f;
	//maximum reverse bike speed (in km/h)
	public float maxSpeedReverse = 5.0f;
	
	//maximum rotation speed (in u/s) at the speed of fullTurnSpeed
	public float maxRotationSpeed = 90.0f;
	//speed required to have the max rotation speed (in km/h)
	public float fullTurnSpeed = 10.0f;
	
	//rotation damping when airborne (damper value of Mathf.SmoothDamp)
	public float airborneRotationDamping = 0.1f;
	
	//current speed of the bike
	protected float speed;
	//steering input
	protected float steeringInput;
	//driving input (accelerate forward/reverse)
	protected float drivingInput;
	//current rotation
	protected float rotation;
	//local velocity (relative to bike transform)
	protected Vector3 localVelocity;
	//bike crashed ?
	protected bool crashed;
	//bike rotation axis
	private float yaw;
	private float pitch;

	public virtual void  Start (){
		if (frontWheelCollider == null)
			Debug.LogError("BikeController (Script): frontWheelCollider variable is not assigned");
		if (rearWheelCollider == null)
			Debug.LogError("BikeController (Script): rearWheelCollider variable is not assigned");		 	

		// Seeds yaw from the placed heading, so the first RotateTowards does not swing the bike to
		// a yaw of 0.
		yaw = transform.rotation.eulerAngles.y;
	}

	public virtual void  Update (){
	}

	//pre-race countdown: nothing drives while it returns true
	public virtual bool checkPreRaceTime (){
		return false;
	}
	
	/// <summary>
	/// Rotation runs before speed is re-read, so steering uses the speed from the previous fixed
	/// step.
	/// </summary>
	public void  FixedUpdate (){
		if (checkPreRaceTime())
			return;
        //setup rotation
        updateRotation();
        //get velocity local to bike
		localVelocity = transform.InverseTransformDirection (rigidbody.velocity);
        //get speed from local z velocity
		speed = localVelocity.z*3.6f;
        //setup velocity
        updateVelocity();
	}

	public void updateRotation (){
		bool inAir = true;
		// Either wheel touching the ground counts as grounded.
		if (frontWheelCollider.isGrounded) {
			inAir = false;
		} else if (rearWheelCollider.isGrounded) {
			inAir = false;
		}
        //bike on ground
        if (!inAir) {
            //current rotation is proportional to current speed
			rotation = steeringInput * curMaxRotation () * Mathf.Sign (speed);
			//change bike yaw according the current max rotation
			yaw += steeringInput * curMaxRotation () * Mathf.Sign (speed) * Time.deltaTime;
			//get bike pitch
			pitch = transform.rotation.eulerAngles.x;
		}//bike in air
		else {
            //smooth bike rotation z axis to 0
            float currentVelocity = 0;
			// currentVelocity restarts at 0 on every call, so rotation only eases part of the way
			// toward 0 each step.
			rotation = Mathf.SmoothDamp (rotation, 0, ref currentVelocity, airborneRotationDamping);
		}
		
        //if bike crashed, leave pitch to 0
		if (crashed)
			pitch = 0;

		//create rotation quaternion around Y axis from the yaw
		Quaternion rot = Quaternion.Euler(0, yaw, 0);
        //rotate towards rotation transform (45 is a coefficient that I found working nice)
		transform.rotation = Quaternion.RotateTowards(transform.rotation,rot, 45f*Time.deltaTime);
	}
	
	//return the current max rotation speed according to proportion between current speed and fullTurnSpeed
	public float curMaxRotation (){
		// k stays 0 in the air, so there is no turning. On the ground k is |speed|/fullTurnSpeed
		// capped at 1. For example, 5 km/h with fullTurnSpeed 10 gives k 0.5, which is 45 deg/s.
		float k = 0;

        //if we are on a wheel, setup k (proportional coefficient) according to the speed and the fullTurnSpeed
		if (rearWheelCollider.isGrounded || frontWheelCollider.isGrounded)
			k = Mathf.Min(speed/fullTurnSpeed*Mathf.Sign(speed), 1.0f);
		
		return maxRotationSpeed*k;
	}
	
	public void updateVelocity (){
        
		// Speeds are in km/h and localVelocity is in m/s, hence the divisions by 3.6.
		if (rearWheelCollider.isGrounded || frontWheelCollider.isGrounded){
			//accelerate forward
			if (drivingInput > 0 && speed < maxSpeed){
                //acceleration is interpolated between lowSpeedAcceleration and highSpeedAcceleration (from 0 to maxSpeed)
				float k = lowSpeedAcceleration;
				// Acceleration blends linearly with speed. At 100 of 200 km/h it is 15 + (5 - 15)
				// * 0.5 = 10 m/s².
				k += ((highSpeedAcceleration-lowSpeedAcceleration)*(speed/maxSpeed));
                //increment bike velocity
				localVelocity.z = Mathf.Min(localVelocity.z+k*Time.deltaTime, maxSpeed/3.6f);
				
			}//accerelate reverse (ie. brake when moving forward)
			else if (drivingInput < 0){
                //brake
				if (speed > 0){
					// Braking is clamped at the reverse limit, so a long brake ends up reversing
					// slowly.
					localVelocity.z = Mathf.Max(localVelocity.z-brakeDeceleration*Time.deltaTime, -maxSpeedReverse/3.6f);
				}//accelerate reverse (max maxSpeedReverse)
				else
					localVelocity.z = Mathf.Max(localVelocity.z-lowSpeedAcceleration*Time.deltaTime, -maxSpeedReverse/3.6f);
			}//if no gas or brake pressed
			else{
                //deceleration (free wheel)

                //if speed above 5km/h, slow down with friction (deceleration variable)
				if (speed > 5f){
					// The floor at 0 means coasting never turns into reversing.
					localVelocity.z = Mathf.Max(localVelocity.z-deceleration*Time.deltaTime, 0);
				}//if speed between 0 and 5km/h, slow down with brakeDeceleration (stabilize the bike when stopped)
				else if (speed > 0){
					localVelocity.z = Mathf.Max(localVelocity.z-brakeDeceleration*Time.deltaTime, 0);
				}
				else
					localVelocity.z = Mathf.Min(localVelocity.z+brakeDeceleration*Time.deltaTime, 0);
			}
			//get velocity to world space from the local space with new velocity (ie. update the world velocity of the bike)
			Vector3 vel = transform.TransformDirection(localVelocity);
			//remove (project) the current velocity to the plane of the bike, and remove to the velocity vector
			//to keep the bike velocity only forward to its transform
			vel -= Vector3.Dot(vel, transform.right)*transform.right;
			//we limit the velocity in order to forbid the bike to climb too fast
			vel.y = Mathf.Min(vel.y, 10f);
            //setup the velocity
			rigidbody.velocity = vel;
		}
	}

}
