using UnityEngine;
//biker only
public class ACAttack : MonoBehaviour {

	
	public Transform  m_AttackPosition;
	public float  m_AttackDistance= 3.0f;
	public int  m_AttackScore= 10;
	public int  m_CrashScore= 50;
	public int  m_TrickScorePerSecond= 10;
	public float  m_WreckVelocity= 90.0f;
	public string[]  tricks;
	public float  m_AttackSpeed= 2.0f;
	public int  m_HitPoints= 5;
	public AudioClip  m_TrickClip;
	public AudioClip  m_PunchClip;
	public AudioClip  m_KickClip;
	public AudioClip  m_CrashClip;
	public AudioClip  m_WreckClip;
	public AudioClip  nitroClip;
	public float  m_MinTrickSpeed= 10.0f;
	public bool  trickOverride;
	public int  trickIncrement= 2;						//How much to add at pickup
	public bool  invincible;							//Enable/disable hit detection
	public ACPlayer  playerComponent;					//The player class of the bike; will be used to access left and right enemies
	
	public Transform  ragdollTransform;
	public Material  ragdollMaterial;
	public Transform  staticBikeTransform;
	public Material  staticBikeMaterial;
	
	
	private bool  m_bIsAttackingRight;
	private bool  m_bIsAttackingLeft;
	private bool  m_bIsTricking;
	private bool  m_bIsSkiing;
	private bool  m_bHasHitEnemy;
	private int  m_iScore;
	private int  m_iTrickScore;
	private bool  m_bCrashed;
	private bool  m_bRecovering;
	private ranking  m_Ranking;
	private Rigidbody  m_RigidBody;
	private int  m_iHitPoints;
	private bool  m_bIsHit;
	private float  m_fCrashTime;
	private AudioSource  m_AudioSource;
	private pauseMenu  m_PauseMenu;
	private ACInput  input;
	private ACHealthBar  healthBar;						//Will be used to display/update the health bar UI
	private bool inNitro;
	private string trickAnim = string.Empty;			//The last trick performed so we can check if it's completed

	// for new input
	private int trickCount;								//Number of tricks left in a meter, managed by this script now
	private bool isAttacking;							//Is the biker performing an attack?
	private float speed;
	private bool isActive;
	private bool canSteer;
	private bool canDrive;

	public virtual void  OnHit () {

		// are we invincible?
		if (invincible)
			return;

		if (!HasCrashed())
		{
			m_AudioSource.Stop();				//Not sure why this is here, but it doesn't hurt
			
			if (m_HitPoints == m_iHitPoints)	// first hit
			{
				animation.CrossFade("drive-hit1");	// drive-hit1 plays the fall animation for the biker
			}
			else if (1 == m_iHitPoints)			//last hit, biker crashes
			{
				Crash();
			}
			else	// other hits
			{
				animation.CrossFade("drive-hit2");
			}
			
			m_bIsHit = true;
			m_bIsTricking = false;

			// decrement the hit points
			m_iHitPoints--;

			// update the health bar
			healthBar.SetHealth(m_iHitPoints);
		}
		
	}

	public virtual void  Crash ()
	{
		m_bCrashed = true;
		animation.CrossFade("crash");
		m_RigidBody.drag = 1.0f;
		CrashSound(false);
	}
	
	public virtual void  CrashSound ( bool isRagdoll )
	{
		if (!isRagdoll && transform.parent.rigidbody.velocity.sqrMagnitude > m_WreckVelocity*m_WreckVelocity) // Fast hit
		{
			m_AudioSource.clip = m_WreckClip;
		}
		else	// Slow hit
		{
			m_AudioSource.clip = m_CrashClip;
		}
		m_AudioSource.Play();
	}
	
		
	public virtual void  ragdoll ()
		{
		
		// Store the current velocity & angular velocity. 
		Vector3 velocity = rigidbody.velocity;
		Vector3 angularVelocity = rigidbody.angularVelocity;
		
		//The position the ragdoll is created at
		Vector3 pos = transform.position - new Vector3(0,0,0);
		
		//The variable below stores 45 degrees more than the current rotation of the character.
		Quaternion rotation = Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(45f, 0f, 0f));
		
		Transform ragdoll = Instantiate(ragdollTransform, pos, rotation) as Transform;  // Creates instance of the ragdoll, and initializes the ragdoll variable to hold a reference to the ragdoll

		//Sets the material on the ragdoll to the same texture as the biker
		foreach (SkinnedMeshRenderer cloth in ragdoll.GetComponentsInChildren(typeof(SkinnedMeshRenderer))) {
			cloth.material = ragdollMaterial;
		}
		
		//The two lines of code below creates a static bike at the ragdoll's location
		Vector3 pos1 = transform.position - new Vector3(0, 1.25f, 0);
		Transform staticBike = Instantiate(staticBikeTransform, pos1, transform.rotation) as Transform;
		
		//Sets the material on the static bike to the same texture used on the driving bike
		foreach (MeshRenderer mesh in staticBike.GetComponentsInChildren(typeof(MeshRenderer))) {
			mesh.material = staticBikeMaterial;
		}
		
		//Creates references to the rigidbodies of the ragdoll and the static bike, and stores them in their respective variables
		Rigidbody ragRigidBody = GameObject.FindWithTag("ragdoll rigidbody").GetComponent(typeof(Rigidbody)) as Rigidbody;
		Rigidbody bikeRigidBody = staticBike.GetComponentInChildren(typeof(Rigidbody)) as Rigidbody; //this is the rigidbody attatched to the bike tire
	
		
		if (ragRigidBody && bikeRigidBody) {
			
			//Takes the velocity of the driving biker and gives it to the ragdoll
			//When killing a biker (persumably after an upward ramp, but maybe ramps in general), the ragdoll
			//sticks to the ground, velocity isn't enough to fix it.
			ragRigidBody.velocity = velocity * 5.0f;
			bikeRigidBody.velocity = velocity;
			
			//angular velocity
			ragRigidBody.angularVelocity = angularVelocity;
			bikeRigidBody.angularVelocity = angularVelocity;
			
			//Sets the drag on the ragdolls rigidbodies pretty high, so ragdolls won't fly forever
			foreach (Rigidbody rb in ragdoll.GetComponentsInChildren(typeof(Rigidbody)))
			{
				rb.drag = 1.0f;
			}
			
			bikeRigidBody.drag = 1.0f;
			
		} else {
			print("Error could not find rigidbody in ragdoll or bike");
		}
		
		//The smooth follow script on the camera needs to be updated to follow the ragdolls instead of the biker
		SmoothFollowNew cam = (SmoothFollowNew)(GameObject.FindWithTag("MainCamera")).camera.GetComponentInChildren(typeof(SmoothFollowNew));
		if (cam) {
			Transform ragTarget = GameObject.FindWithTag("ragdoll camera target").transform;
			if (ragTarget) {
				cam.target = ragTarget;
			} else {
				print("Could not find object with tag \"ragdoll camera target\"");
			}
		} else {
			print("Error: could not find smooth follow script on camera");
		}
		
		//Disables the ridable/driving bike mesh, so we don't see it and the ragdoll anymore
		foreach (SkinnedMeshRenderer mesh in GetComponentsInChildren(typeof(SkinnedMeshRenderer))) {
			mesh.enabled = false;
		}

		// Disable the ridable/driving bike colliders so everything doesn't slow down while waiting to respawn
		foreach (Collider coll in GetComponentsInChildren(typeof(Collider))) {
			coll.gameObject.active = false;
		}

		// Disable the ridable/driving bike itself so we don't respawn two colliding bikes
		gameObject.active = false;

	}
	
	public virtual bool  HasCrashed ()
	{
		return m_bCrashed || m_bRecovering;
	}

	public virtual void  Start ()
	{
		if (animation["kick-right"])
		{
			animation["kick-right"].speed = m_AttackSpeed;
		}
		if (animation["punch-left"])
		{
			animation["punch-left"].speed = m_AttackSpeed;
		}

		GameObject levelControl = GameObject.FindWithTag("level control");
		GameObject player = GameObject.FindWithTag("player");
		GameObject input = GameObject.FindWithTag("Input");
		GameObject healthBarGameObj = GameObject.FindWithTag("Health bar");
		
		if (levelControl)
		{
			m_Ranking = levelControl.GetComponentInChildren(typeof(ranking)) as ranking;
		}

		if (player)
		{
			m_RigidBody = player.GetComponentInChildren(typeof(Rigidbody)) as Rigidbody;
		}

		if (levelControl)
		{
			m_PauseMenu = levelControl.GetComponent(typeof(pauseMenu)) as pauseMenu;
		}

		if (input)
		{
			this.input = input.GetComponent(typeof(ACInput)) as ACInput;
		}

		if (healthBarGameObj)
		{
			healthBar = healthBarGameObj.GetComponent(typeof(ACHealthBar)) as ACHealthBar;
		}

		m_iHitPoints = m_HitPoints;

		// create our audio source as we are playing in 3D only
		m_AudioSource = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		m_AudioSource.playOnAwake = false;

		animation.Play("mount-bike");
	}
	
	public virtual void  Update ()
	{
		if (!isActive)
			return;

		speed = transform.parent.InverseTransformDirection(transform.parent.rigidbody.velocity).z;
		speed *= 3.6f; // convert to km/hr

		if (m_bIsHit)
		{
			if (!animation.IsPlaying("drive-hit1") &&
				!animation.IsPlaying("drive-hit2"))
				m_bIsHit = false;
		}

		if (m_bCrashed)
		{
			
			if (!animation.IsPlaying("crash"))
			{
				animation.CrossFade("drive-crash-standup");// segues to the 'laying on the ground' animation
				m_bCrashed = false;
				m_bRecovering = true;
				m_fCrashTime = 0;
			}
			else
			{
				m_fCrashTime +=Time.deltaTime;
				return;
			}
		}

		if (m_bRecovering)
		{
			if (input.GetRecover()) // can't recover until we're off the ground
			{
				m_bRecovering = false;
				m_RigidBody.drag = 0.1f;
				
				m_iHitPoints = m_HitPoints; // reset health bar
				healthBar.SetHealth(m_iHitPoints);
			}
			else if (!animation.IsPlaying("drive-crash-standup")) // automatically recover when the stand-up animation ends
			{
				m_bRecovering = false;
				m_RigidBody.drag = 0.1f;
				
				m_iHitPoints = m_HitPoints; // reset health bar
				healthBar.SetHealth(m_iHitPoints);
			}
			else {
				return;
			}
		}
		
		int enemyLayer = LayerMask.NameToLayer("Computer");
		ACPlayer player = transform.parent.GetComponent(typeof(ACPlayer)) as ACPlayer;
		
		if (input.GetAttack())	// Can only attack when we have finished our previous attack
		{
			if (false == animation.IsPlaying("punch-left") && false == animation.IsPlaying("kick-right"))
			{
				
				isAttacking = true;
				
				float radius = Mathf.Pow(m_AttackDistance, 2);
				float distanceL = Mathf.Infinity;
				float distanceR = Mathf.Infinity;
				GameObject enemy = null;// will be set to the closest target
				float distance = 0.0f;	// will be the squared distance to the closest target
				bool rightKick = false;

				// get the distances to the closest targets
				if (player.leftEnemy)
					distanceL = (player.leftEnemy.transform.position-this.transform.position).sqrMagnitude;
				if (player.rightEnemy)
					distanceR = (player.rightEnemy.transform.position-this.transform.position).sqrMagnitude;
				
				// determine which enemy is closer, and set the other variables accordingly
				if (distanceL < distanceR)
				{
					enemy = player.leftEnemy;
					distance = distanceL;
					rightKick = false;
				}
				else {
					enemy = player.rightEnemy;
					distance = distanceR;
					rightKick = true;
				}
				
				// do the proper attack animation
				if (rightKick)
				{
					animation.CrossFade("kick-right");				
				}
				else {
					animation.CrossFade("punch-left");
				}
				
				
				// if there is someone within range, do the attack
				if (distance < radius)
				{			
					ACEnemy biker = enemy.GetComponentInChildren(typeof(ACEnemy)) as ACEnemy;
					biker.OnHit();
					m_bHasHitEnemy = true;
					
					if (rightKick)
					{
						m_AudioSource.clip = m_KickClip;
					}
					else {
						m_AudioSource.clip =  m_PunchClip;
					}
					m_AudioSource.Play();
					
					if (biker.HasCrashed()) // if we just crashed the biker who we hit
					{
						AwardPoints(m_CrashScore);
						m_Ranking.UpdateObjCount();
						
						if (this.trickCount == 0)		// If this is the first time getting a trick
						{
							this.input.EnableTrickTex(true);	
						}

						this.trickCount += this.trickIncrement;
					}
					else {
						AwardPoints(m_AttackScore);
					}
				}
			}
			
			m_bIsTricking = false;
		}

		if (isAttacking)
		{
			if (false == animation.IsPlaying("punch-left") && false == animation.IsPlaying("kick-right"))
			{
				isAttacking = false;
				m_bHasHitEnemy = false;
			}
		}

		
		// Is the player allowed to trick?
		if (speed > m_MinTrickSpeed && false == m_bIsTricking)
		{
			// Did we get any trick charges?
			if (0 != this.trickCount || this.trickOverride)
			{	
				// Determine if we should start a trick
				if (input.GetTrick())
				{
					// Pick our trick
					int trickIndex = Random.Range(0, tricks.Length);
					
					if (animation[tricks[trickIndex]])
					{			
						m_bIsTricking = true;
						trickAnim = tricks[trickIndex];
						
						m_iTrickScore = (int)(animation[tricks[trickIndex]].length * m_TrickScorePerSecond);
						animation.CrossFade(tricks[trickIndex]);
						m_AudioSource.clip =  m_TrickClip;
						m_AudioSource.Play();
						
						this.trickCount--;
						
						// Check if we should disable the trick indicator texture
						if (this.trickCount == 0)
						{
							this.input.EnableTrickTex(false);
						}
					}
				}
			}
		}
		
		if (m_bIsTricking && !animation.IsPlaying(trickAnim))
		{
			m_bIsTricking = false;
			AwardPoints(m_iTrickScore);
		}
		
		float horizontal;
		float vertical;
		
		if (CanTurn())
		{
			horizontal = input.GetHorizontal();
			vertical = input.GetVertical();
			
			if (vertical<0 && canSteer)
			{
				CancelActions();
				if (speed > 0) // stoppie
				{
					// if we're not already performing a stoppie, start it
					if (!animation.IsPlaying("stoppie 180"))
					{
						animation["stoppie 180"].speed = 1;
						animation.CrossFade("stoppie 180");
					}
					// if there's a stoppie but we need to go backwards, reverse it
					else if (animation["stoppie 180"].speed >0 && animation["stoppie 180"].time > 1)//start reverse if animation playing forwards and we're past the halfway point
					{
						animation["stoppie 180"].speed =-1;
					}
					// if there's a reverse stoppie but we need to go forwards, reverse it
					else if (animation["stoppie 180"].speed <0 && animation["stoppie 180"].time < 0.6)//start forwards if animation playing backwards and we're behind the halfway point
					{
						animation["stoppie 180"].speed =1;
					}
				}
				else if (!animation.IsPlaying("backwards"))
				{
					animation.CrossFade("backwards");
				}
			}
			// turn left
			else if (horizontal<0 && canSteer)
			{
				CancelActions();
				
				if (animation["drive-left"])
				{
					animation["drive-left"].normalizedTime = -horizontal;
					animation["drive-left"].speed = 0;
				}
				
				if (!animation.IsPlaying("drive-right") && !animation.IsPlaying("drive-loop"))
				{
					animation.CrossFade("drive-left");			//CrossFade is used for the controlled action of moving left or right
				}
				else if (!animation.IsPlaying("drive-left"))
				{
					animation.Play("drive-left");
				}
			}
			else if (horizontal>0 && canSteer)
			{
				CancelActions();
					
				if (animation["drive-right"])
				{
					animation["drive-right"].normalizedTime = horizontal;
					animation["drive-right"].speed = 0;
				}
				
				if (!animation.IsPlaying("drive-left") && !animation.IsPlaying("drive-loop"))
				{
					animation.CrossFade("drive-right");				//CrossFade is used for the controlled action of moving right or left
				}
				else if (!animation.IsPlaying("drive-right"))
				{
					animation.Play("drive-right");
				}
			}
			else if (!InAction())
			{
				if (!animation.IsPlaying("drive-left") && !animation.IsPlaying("drive-right"))
				{
					animation.CrossFade("drive-loop");
				}
				else if (!animation.IsPlaying("drive-loop"))
				{
					animation.Play("drive-loop");
				}
			}		
		}
	}
	
	public virtual void  CancelActions ()
	{

		m_bIsAttackingRight = false;
		m_bIsAttackingLeft = false;
		isAttacking = false;
		m_bHasHitEnemy = false;
		m_bIsTricking = false;
	}

	public virtual bool  InAction ()
	{
		return isAttacking || m_bIsAttackingRight || m_bIsAttackingLeft || m_bIsTricking || animation.IsPlaying("mount-bike") || inNitro;
	}

	public virtual float  GetCrashTime ()
	{
		return m_fCrashTime;
	}

	public virtual bool  CanTurn ()
	{
		return !isAttacking && !m_bIsAttackingRight && !m_bIsAttackingLeft && !m_bIsTricking && !m_bIsHit && !inNitro;
	}

	public virtual bool  IsTurning ()
	{
		return 0 != Input.GetAxis("Horizontal");
	}

	public virtual void  AwardPoints ( int iPoints )
	{
		if (m_PauseMenu.IsGameOver())
		{
			return;
		}

		m_Ranking.playerScore += iPoints;
	}
	
	public virtual void  SetInNitro ( bool b )
	{
		inNitro = b;

		if (inNitro == true)
		{
			animation.CrossFade("drive-nitro");
			m_AudioSource.clip = nitroClip;
			m_AudioSource.Play();
		}
	}
	
	public virtual void  playAudioClip ( AudioClip clip )
	{
		m_AudioSource.clip = clip;
		m_AudioSource.Play();
	}
	
	// create a new function to set active instead of using the wasteful SendMessage
	public virtual void  SetActive ( bool b )
	{
		isActive = b;
	}
	
	public virtual void  SetCanSteer ( bool b )
	{
		this.canSteer = b;
	}

	public virtual void  SetCanDrive ( bool b )
	{
		this.canDrive = b;
	}

	public virtual void  StopTrickAudio ()
	{
		m_AudioSource.Stop();
	}

}
