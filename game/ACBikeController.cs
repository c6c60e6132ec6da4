/*
 * Feeds the ACInput axes into the bike each frame and lets the child ACAttack steer or drive only
 * while the matching wheel is grounded. Tilting past 80 degrees flags a crash, and a three-second
 * countdown activates the attack script.
 */
using UnityEngine;

public class ACBikeController : BikeController {

	private ACInput input;
	private ACAttack attack;
	
	private float preRaceTime;	// This timer allows us to wait a bit to start the player's attack script

	public override void  Start ()
	{
		base.Start();
		input = (ACInput)GameObject.FindWithTag("Input").GetComponent(typeof(ACInput));
		attack = (ACAttack)transform.GetComponentInChildren(typeof(ACAttack));

		preRaceTime = 3;
	}
	
	public override void  Update ()
	{
		base.Update();
		steeringInput = input.GetHorizontal();
		drivingInput = input.GetVertical();
		attack.SetCanSteer(frontWheelCollider.isGrounded);
		attack.SetCanDrive(rearWheelCollider.isGrounded);
			
		float x = Mathf.Abs(transform.rotation.eulerAngles.x);
		float z = Mathf.Abs(transform.rotation.eulerAngles.z);

		// Angles arrive in 0–360, so a pitch of 90 trips this, while 300 does not.
		if ((x > 80 && x < 260) || (z > 80 && z < 260)) // we are on our side or back
		{
			print("Crashing");
			crashed = true;
		}
	}
	
	public override bool  checkPreRaceTime ()
	{

		if (preRaceTime > 0)
		{
			// Clamping to zero makes SetActive run once; later calls skip this block.
			preRaceTime = Mathf.Max(preRaceTime - Time.deltaTime, 0);

			if (preRaceTime == 0)
			{
				attack.SetActive(true);
			}
		}

		return preRaceTime>0;
	}

}
