/*
 * Runs an AI rider on its vehicle. It counts hit points down through hits, plays the hit, crash,
 * trick, attack and steering clips, and strikes back at the player. Each Update finds the
 * player-tagged vehicle and its ACAttack once. It then checks the parent vehicle's roll, handles
 * getting up after a crash, and runs a reaction timer that CheckAttack starts when the player
 * names this vehicle as its left or right enemy. OnCollisionEnter crashes both riders when two
 * enemies meet fast enough.
 */
using UnityEngine;

[System.Serializable]

public class ACEnemy : MonoBehaviour {

	/// <summary>
	/// This is full health. m_iHitPoints counts down from it and is set back to it on recovery.
	/// </summary>
	public int m_HitPoints = 3;
	public GameObject m_HealthBar = null;
	public Texture m_HealthBarTwoThirds = null;
	public Texture m_HealthBarOneThird = null;
	
	public Transform m_AttackPosition = null;
	public float m_AttackDistance = 5.0f;
	/// <summary>
	/// The reaction delay before a strike is drawn between these two values, in seconds.
	/// </summary>
	public float m_MinimumReactionTime = 0.0f;
	public float m_MaximumReactionTime = 0.1f;
	
	/// <summary>
	/// Compared squared against the collision's relative velocity: at 30, a relative speed over 30
	/// (squared, 900) is a crash.
	/// </summary>
	public float m_CrashVelocity = 30.0f;
	public AudioSource m_PunchSound = null;
	public AudioSource m_KickSound = null;
	public AudioSource m_CrashSound = null;

	public string[] tricks;
	
	public int respawnCount = 3;
	public float crashTime = 5.0f;
	public float attackSpeed = 2.8f;

	private bool m_bCrashed = false;
	private bool m_bRecovering = false;
	
	private bool m_bIsAttacking = false;
	private bool m_bIsAttackingLeft = false;
	private bool m_bIsReacting = false;
	private float m_fReactionTime = 0.0f;
	
	private Vector3 m_AttackDirection = new Vector3(0,0,0);

	private bool m_bIsHit = false;
	private float m_fCurrentSteer = 0.0f;
	private int m_iHitPoints = 0;
	
	private bool isTricking = false;
	private string curTrick = "";
	
	private float respawnTime = 3.0f;
	
	private bool isCop = false;
	
	private float curCrashTime = 0.0f;
	
	private ACPlayer playerScript;
	private ACAttack attackScript;
	private Texture m_HealthBarFull;
	
	// Use this for initialization
	public virtual void Awake () {
		m_iHitPoints = m_HitPoints;
		animation.Play("mount-bike");
		// The bar's starting texture is saved so it can be put back after a crash.
		m_HealthBarFull = m_HealthBar.renderer.material.mainTexture;
	}
	
	public virtual void Start() {
		// The attack clips are sped up by attackSpeed. The check skips any clip the rider lacks.
		if(animation["kick-right"]) animation["kick-right"].speed=attackSpeed;
		if(animation["punch-left"]) animation["punch-left"].speed=attackSpeed;
	}
	
	public virtual void Crash () {
		// Only the first call acts. It hides the bar and restarts the crash timer.
		if(!m_bCrashed)
		{
			animation.CrossFade("crash");
			m_bCrashed = true;
			m_HealthBar.renderer.enabled = false;
			m_CrashSound.Play();
			curCrashTime = 0.0f;
		}
	}
	
	public virtual bool HasCrashed () {
		return(m_bCrashed || m_bRecovering);
	}
	
	public virtual void OnHit () {
		if(!m_bCrashed)
		{
			// With 3 hit points, the first hit shows two-thirds, the second one-third, and the
			// third crashes the rider. Any hit also cancels a pending or running strike.
			if(3==m_iHitPoints) {
				animation.CrossFade("drive-hit1");
				m_HealthBar.renderer.material.mainTexture = m_HealthBarTwoThirds;
			} else if(1==m_iHitPoints) {
				Crash();
			} else {
				animation.CrossFade("drive-hit2");
				m_HealthBar.renderer.material.mainTexture = m_HealthBarOneThird;
			} 
			m_iHitPoints--;
			m_bIsHit = true;
			m_fReactionTime = 0.0f;
			m_bIsReacting = false;
			m_bIsAttacking = false;
		}
	}
	
	public virtual void OnStuntTrigger() {
		if(!isTricking)
		{
			// Random.Range with ints excludes the top, so any index of tricks can be picked.
			curTrick = tricks[Random.Range(0,tricks.Length)];
			if(animation[curTrick] && !animation.IsPlaying(curTrick))
			{
				animation.CrossFade(curTrick);
				isTricking = true;
			}
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision) {
		if(m_bCrashed==false)
			foreach(ContactPoint contact in collision.contacts) {
				if(collision.rigidbody) {
					var enemy = collision.gameObject.GetComponentInChildren(typeof(ACEnemy)) as ACEnemy;
					if(enemy) {
						if(collision.relativeVelocity.sqrMagnitude > m_CrashVelocity*m_CrashVelocity) {
							Crash();
							enemy.Crash();
							// The loop stops after the first contact that crashes both riders.
							break;
						}
					}
				}
			}
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Until a player-tagged object exists, the whole update is skipped. Once found, the
		// references are kept.
		if(playerScript == null && !GameObject.FindWithTag("player"))
			return;
		if(playerScript == null)
			playerScript = GameObject.FindWithTag("player").GetComponent(typeof(ACPlayer)) as ACPlayer;
		if(attackScript == null)
			attackScript = GameObject.FindWithTag("player").GetComponentInChildren(typeof(ACAttack)) as ACAttack;
		
		// The parent is the vehicle. A roll past 60 degrees either way (euler z between 60 and
		// 300) counts as a fall: z of 70 or 290 crashes, 45 or 320 does not.
		float parentZ = transform.parent.localRotation.eulerAngles.z;
		if(parentZ > 60.0f && parentZ < 300.0f) {
			if(!HasCrashed()) 
				Crash();
		} else {
						
			if(m_bCrashed)
			{
				curCrashTime += Time.deltaTime;
				// After crashTime seconds down, the rider gets up with full health and uses one
				// respawn, while respawnCount is above 1. With the default of 3 that allows two
				// recoveries. After that the rider stays crashed, and each frame returns here.
				if(respawnCount>1 && curCrashTime >= crashTime)
				{
					curCrashTime = 0.0f;
					m_bCrashed = false;
					transform.parent.rigidbody.drag = 0.1f;
					m_iHitPoints = m_HitPoints;
					m_HealthBar.renderer.material.mainTexture = m_HealthBarFull;
					m_HealthBar.renderer.enabled = true;
					respawnCount--;
				}
				else
					return;
			}
			if(m_bRecovering) {
				if(!animation.IsPlaying("drive-crash-standup")) {
					m_bRecovering = false;
				    transform.parent.rigidbody.drag = 0.1f;
					m_iHitPoints = m_HitPoints;
					m_HealthBar.renderer.material.mainTexture = m_HealthBarFull;
					m_HealthBar.renderer.enabled = true;
				} else {
					return;
				}
			}
			
			// The hit flag clears once neither hit clip plays. CheckAttack waits for it.
			if(m_bIsHit && !animation.IsPlaying("drive-hit1") && !animation.IsPlaying("drive-hit2"))
				m_bIsHit = false;
			
			CheckAttack();
			
			// When the timer reaches zero the strike starts. It lands only within
			// m_AttackDistance, compared squared (5 becomes 25), and then calls the player's
			// ACAttack.OnHit and plays the matching sound.
			if(m_fReactionTime > 0.0f) {
				m_fReactionTime = Mathf.Max(m_fReactionTime - Time.deltaTime, 0.0f);
				if(m_fReactionTime == 0.0f) {
					m_bIsReacting = false;
					m_bIsAttacking = true;
					if(m_bIsAttackingLeft) {
						animation.CrossFade("punch-left");
					} else {
						animation.CrossFade("kick-right");
					}
					if(playerScript) {
						var distance = (playerScript.transform.position - transform.position).sqrMagnitude; 
						if(distance <= m_AttackDistance * m_AttackDistance) {
							attackScript.OnHit();
							if(m_bIsAttackingLeft) {
								m_PunchSound.Play();
							} else {
								m_KickSound.Play();
							}
						}
					}
				}
			}
			
			// The attack flag clears once both attack clips have ended, so CheckAttack can start a
			// new reaction.
			if(m_bIsAttacking && !animation.IsPlaying("kick-right") && !animation.IsPlaying("punch-left"))
				m_bIsAttacking = false;
						
			if(CanTurn()) {
				float steer = 0.0f;
				
				steer = Mathf.Clamp(steer * 5, -1, 1);
				
				float vel = 0;
				
				m_fCurrentSteer = Mathf.SmoothDamp(m_fCurrentSteer, steer, ref vel, 0.3f);
				
				// The steering amount sets the clip's normalizedTime, posing drive-left or
				// drive-right at that fraction of its length.
				if(m_fCurrentSteer < 0) {
					animation["drive-left"].normalizedTime = -m_fCurrentSteer;						
					if(!animation.IsPlaying("drive-right") && !animation.IsPlaying("drive-loop")) {
						animation.CrossFade("drive-left");
					} else if(!animation.IsPlaying("drive-left")) {
						animation.Play("drive-left");
					}
				} else if(m_fCurrentSteer > 0) {
					animation["drive-right"].normalizedTime = m_fCurrentSteer;
					if(!animation.IsPlaying("drive-left") && !animation.IsPlaying("drive-loop")) {
						animation.CrossFade("drive-right");
					} else if(!animation.IsPlaying("drive-right")) {
						animation.Play("drive-right");
					}
				} else if(!InAction()) {
					if(!animation.IsPlaying("drive-left") && !animation.IsPlaying("drive-right")) {
						animation.CrossFade("drive-loop");
					} else if(!animation.IsPlaying("drive-loop")) {
						animation.Play("drive-loop");
					}
				}
				
			}
			
			if(isTricking && !animation.IsPlaying(curTrick))
			{
				isTricking = false;
			}
		}
	}
	
	public virtual void CheckAttack () {
		if(!m_bIsHit) {
			if(!m_bIsReacting && !m_bIsAttacking) {
				// When the player's leftEnemy is this vehicle the rider kicks right; when it is
				// the rightEnemy the rider punches left.
				if(playerScript && playerScript.leftEnemy == transform.parent.gameObject) {
					m_fReactionTime = Random.Range(m_MinimumReactionTime, m_MaximumReactionTime);
					m_bIsReacting = true;
					m_bIsAttackingLeft = false;
				} else if(playerScript && playerScript.rightEnemy == transform.parent.gameObject) {
					m_fReactionTime = Random.Range(m_MinimumReactionTime, m_MaximumReactionTime);
					m_bIsReacting = true;
					m_bIsAttackingLeft = true;
				}
			}
		}
	}
	
	public virtual bool CanTurn () {
		return(!m_bIsHit && !isTricking && !m_bCrashed);
	}
	
	public virtual void CancelActions () {
		m_bIsAttacking = false;
		m_bIsReacting = false;
	}
	
	public virtual bool InAction () {
		// Mounting counts as an action, so the drive loop waits until the mount clip ends.
		return(m_bIsAttacking || m_bIsReacting || animation.IsPlaying("mount-bike"));
	}
	
	public virtual void SetCop () {
		isCop = true;
	}
}
