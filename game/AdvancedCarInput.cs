/*
 * Turns touchscreen buttons, keyboard or gamepad input and device tilt into throttle, steering and
 * button states for a car. Start scales each GUITexture button against a 960x640 reference layout
 * and caches its screen rectangle. Each frame Update calls UpdateInput, which saves the previous
 * trick and camera flags, clears the touch flags and sets them again from active touches. Update
 * then derives vert and hori. The getters merge named Unity input buttons with these flags. The
 * Down and Up getters compare the flags across two consecutive UpdateInput calls.
 */
using UnityEngine;


[System.Serializable]
public class AdvancedCarInput : MonoBehaviour
{
	// Textures
	public GUITexture throttleTexture;
	public GUITexture brakeTexture;
	public GUITexture attackTexture;
	public GUITexture trickTexture;
	public GUITexture nitroTexture;
	public GUITexture pauseTexture;
	public GUITexture cameraTexture;
	public float shakeMag = 1.5f;
	
	// Rectangle
	Rect throttleRect;
	Rect brakeRect;
	Rect attackRect;
	Rect trickRect;
	Rect nitroRect;
	Rect pauseRect;
	Rect cameraRect;
	
	float vert;
	float hori;
	Vector3 acc = Vector3.zero;
	
	pauseMenu pauseObject;
	
	public float smoothTime = 0.2f;
	
	//temp
	public bool useAccelerometer = true;
	
	//values for axis input
	private float lastVert;
	private float lastHori;
	private float nextVert;
	private float nextHori;
	private float vertStep;
	private float horiStep;
	
	//values for key input
	private bool throttle;
	private bool brake;
	private bool attack;
	private bool attackLeft;
	private bool attackRight;
	private bool trick;
	private bool lastTrick;
	private bool nitro;
	private bool lastPause;
	private bool pause;
	private bool cameraPosition;
	private bool lastCameraPosition;
	
	public virtual void Start ()
	{
		if(throttleTexture == null)
			Debug.LogError ("ACInput: throttleTexture not assigned");
		if(brakeTexture == null)
			Debug.LogError ("ACInput: brakeTexture not assigned");
		if(attackTexture == null)
			Debug.LogError ("ACInput: attackTexture not assigned");
		if(trickTexture == null)
			Debug.LogError ("ACInput: trickTexture not assigned");
		if(nitroTexture == null)
			Debug.LogError ("ACInput: nitroTexture not assigned");
		if(cameraTexture == null)
			Debug.LogError ("ACInput: cameraTexture not assigned");
		
		// The larger of the two ratios scales every button, which keeps them square and filling
		// the wider axis. For example, 1920x1080 gives w=2 and h=1.6875, so curAR=2 and an inset
		// of (10,20,100,50) becomes (20,40,200,100).
		float w = ((float) Screen.width/960.0f);
		float h = ((float) Screen.height/640.0f);
		
		float curAR;
		if(w >= h)
			curAR = w;
		else
			curAR = h;
		
		//Throttle GUI button scaling
		throttleTexture.pixelInset = new Rect(throttleTexture.pixelInset.x * curAR, 
												throttleTexture.pixelInset.y * curAR,
												throttleTexture.pixelInset.width * curAR,
												throttleTexture.pixelInset.height * curAR);
		// The rectangle is cached once here, so touch hit tests keep this layout even if the
		// resolution changes later.
		throttleRect = throttleTexture.GetScreenRect();
		
		//Brake GUI button scaling
		brakeTexture.pixelInset = new Rect(brakeTexture.pixelInset.x * curAR, 
											brakeTexture.pixelInset.y * curAR,
											brakeTexture.pixelInset.width * curAR,
											brakeTexture.pixelInset.height * curAR);
		brakeRect = brakeTexture.GetScreenRect();
		
		//Attack GUI button scaling
		attackTexture.pixelInset = new Rect(attackTexture.pixelInset.x * curAR, 
											attackTexture.pixelInset.y * curAR,
											attackTexture.pixelInset.width * curAR,
											attackTexture.pixelInset.height * curAR);
		attackRect = attackTexture.GetScreenRect();
		
		//Trick GUI button scaling
		trickTexture.pixelInset = new Rect(trickTexture.pixelInset.x * curAR, 
											trickTexture.pixelInset.y * curAR,
											trickTexture.pixelInset.width * curAR,
											trickTexture.pixelInset.height * curAR);
		trickRect = trickTexture.GetScreenRect();
		
		//Nitro GUI button scaling
		nitroTexture.pixelInset = new Rect(nitroTexture.pixelInset.x * curAR, 
											nitroTexture.pixelInset.y * curAR,
											nitroTexture.pixelInset.width * curAR,
											nitroTexture.pixelInset.height * curAR);
		nitroRect = nitroTexture.GetScreenRect();
		
		//Pause GUI button scaling
		pauseTexture.pixelInset = new Rect(pauseTexture.pixelInset.x * curAR, 
											pauseTexture.pixelInset.y * curAR,
											pauseTexture.pixelInset.width * curAR,
											pauseTexture.pixelInset.height * curAR);
		pauseRect = pauseTexture.GetScreenRect();
		
		//Camera GUI button scaling
		if(cameraTexture)
		{
			cameraTexture.pixelInset = new Rect(cameraTexture.pixelInset.x * curAR,
												cameraTexture.pixelInset.y * curAR,
												cameraTexture.pixelInset.width * curAR,
												cameraTexture.pixelInset.height * curAR);
			cameraRect = cameraTexture.GetScreenRect();
		}
		
		//Set the disabled textures to disabled
		trickTexture.enabled = false;
		nitroTexture.enabled = false;
		
		// UpdateInput dereferences pauseObject every frame, so an object tagged "level control"
		// carrying a pauseMenu must exist when Start runs.
		pauseObject = (pauseMenu)GameObject.FindWithTag("level control").GetComponent(typeof(pauseMenu));
	}
	
	//function to draw tilt angle for debugging
	public virtual void OnGUI ()
	{
		if(Globals.debug)
		{
			float x = Screen.width * 0.1f;
			float y = Screen.height * 0.5f;
			float width = Screen.width;
			float height = 30;
			
			GUI.Label(new Rect(x, y , width, height), "Horizontal input " + GetHorizontal());
			y += height;
			GUI.Label(new Rect(x, y , width, height), "Accelerometer " + acc.y);
		}
	}
	
	public virtual void Update ()
	{
		UpdateInput ();
		
		// The previous target is saved before nextVert is rebuilt from the buttons, so a change of
		// target can be detected below.
		float currentVert = nextVert;
		
		if(Mathf.Abs (Input.GetAxis("Vertical")) != 0) // First, poll axis
		{
			// While the axis reads nonzero, nextVert, lastVert and vertStep are left as they are.
			vert = Input.GetAxis ("Vertical");
		}
		else  //If that fails, get key input
		{	
			// Throttle gives +1 and brake gives -1, so holding both gives 0.
			nextVert = 0;
		
			if(throttle)
			{
				nextVert++;
			}
			
			if(brake)
			{
				nextVert--;
			}
			
			// When the target changes, the easing restarts from the value currently in use. With
			// smoothTime 0.2 at 60 fps, vert reaches the new target after about 12 frames.
			if(nextVert != currentVert)
			{
				lastVert = vert;
				vertStep = 0;
			}
			
			// vertStep is advanced only after this line, so on the frame the target changes vert
			// still equals lastVert.
			vert = Mathf.SmoothStep(lastVert, nextVert, vertStep);
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.Android)	
		{
			float velocity = 0.0f;
			// The tilt is squared and its sign restored, giving a softer response near level. For
			// example, acc.y 0.3 gives 0.18, 0.5 gives 0.5, and 0.8 gives 1.28, which is clamped
			// to 1.
			float theSign = Mathf.Sign(acc.y);
			float newX;
			if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				newX = Mathf.Clamp((Mathf.Pow (acc.y, 2.0f) * 2.0f) * theSign, -1.0f, 1.0f);
				// velocity is reset to zero on every call, so each frame starts a fresh 0.1-second
				// damp toward newX.
				hori = Mathf.SmoothDamp(hori, newX, ref velocity, 0.1f);
			}
			else
			{
				// Any orientation other than LandscapeRight mirrors the steering direction.
				newX = Mathf.Clamp(-(Mathf.Pow (acc.y, 2.0f) * 2.0f) * theSign, -1.0f, 1.0f);
				hori = Mathf.SmoothDamp(hori, newX, ref velocity, 0.1f);			
			}
			if(Application.platform == RuntimePlatform.Android)
				hori = -hori;
		}
		else
			hori = Input.GetAxis ("Horizontal");		
		
		//smoothing
		if(vertStep < 1.0f)
		{
			vertStep = Mathf.Min(vertStep + (Time.deltaTime/smoothTime), 1.0f);
		}
		
		if(horiStep < 1.0f)
		{
			horiStep = Mathf.Min(horiStep + (Time.deltaTime/smoothTime), 1.0f);
		}
		
	}
	
	public virtual void UpdateInput()
	{
		lastTrick = trick;
		lastCameraPosition = cameraPosition;
		
		throttle = false;
		brake = false;
		attack = false;
		trick = false;
		nitro = false;
		cameraPosition = false;
		
		// pause is cleared only once the pause menu is closed, so a press held through the menu
		// gives no second edge.
		lastPause = pause;
		// While the menu is open or the game is over, every flag stays false, pause keeps its old
		// value, and acc is not updated.
		if(pauseObject.IsActive() || pauseObject.IsGameOver()) return;
		pause = false;
		
		//poll touches
		foreach (Touch touch in Input.touches)
		{	//if touch is still valid
			if(touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
			{	//check against all buttons
				if(IsWithinRect(touch.position, throttleRect))
					throttle = true;
				if(IsWithinRect(touch.position, brakeRect))
					brake = true;
				if(IsWithinRect(touch.position, attackRect))
					attack = true;
				if(IsWithinRect(touch.position, trickRect))
					trick = true;
				if(IsWithinRect(touch.position, nitroRect))
					nitro = true;
				if(IsWithinRect(touch.position, cameraRect))
					cameraPosition = true;
				if(IsWithinRect(touch.position, pauseRect))
					pause = true;
			}
		} 
		//next, check key input if possible
		if(Application.platform != RuntimePlatform.IPhonePlayer &&
			Application.platform != RuntimePlatform.Android)
		{
			// On non-mobile platforms these button states replace whatever the touches set for
			// trick and cameraPosition.
			trick = Input.GetButton("Trick");
			cameraPosition = Input.GetButton("CamPos");
		}
		
		//finally, poll acceleromter input
		acc = Vector3.Lerp (acc, Input.acceleration, 0.75f); // Hardcoded lowpass
	}
	
	public virtual bool IsWithinRect(Vector2 pos, Rect rec)
	{
		// The comparisons are strict, so a touch exactly on an edge does not count as a press.
		return ((pos.x > rec.xMin) && (pos.x < rec.xMax) && (pos.y > rec.yMin) && (pos.y < rec.yMax));
	}
	
	// Return a current tilt angle of the device
	public virtual float GetTilt() 
	{
		return Mathf.Clamp(acc.y, -1, 1); // hardcoded deadzone and such
	}
	
	public virtual float GetHorizontal ()
	{
		return hori;
	}
	
	public virtual float GetVertical ()
	{
		return vert;
	}
	
	public virtual bool GetAttack ()
	{
		// The named button wins whenever it is held. Otherwise the touch flag from the latest
		// UpdateInput is returned.
		return (Input.GetButton("Attack") ? true : attack);
	}
	
	public virtual bool GetAttackLeft ()
	{
		return (Input.GetButton("Attack left") ? true : attackLeft);
	}
	
	public virtual bool GetAttackRight ()
	{
		return (Input.GetButton("Attack right") ? true : attackRight);
	}
	
	public virtual bool GetTrick ()
	{
		return (Input.GetButton("Trick") ? true : trick);
	}
	
	public virtual bool GetTrickDown ()
	{
		// This is true only for the one UpdateInput cycle in which trick went from false to true.
		return (lastTrick == false && trick == true) ? true : false;
	}
	
	public virtual bool GetTrickUp ()
	{
		return (lastTrick == true && trick == false) ? true : false;
	}
	
	public virtual bool GetNitro ()
	{
		// The key reports only its press frame, while the touch flag stays true for as long as the
		// button is held.
		return (Input.GetButtonDown("Nitro") ? true : nitro);
	}
	
	public virtual bool GetCamera()
	{
		return cameraPosition;
	}
	
	public virtual bool GetCameraDown()
	{
		return (lastCameraPosition == false && cameraPosition == true) ? true : false;
	}
	
	public virtual bool GetCameraUp ()
	{
		return (lastCameraPosition == true && cameraPosition == false) ? true : false;
	}
	
	public virtual bool GetPause ()
	{
		// The touch part fires on the frame pause first becomes true.
		return (Input.GetButtonDown("Pause") ? true : ((lastPause == false && pause == true)? true : false));
	}
	
	public virtual bool GetRecover ()
	{
		// This reads the raw acceleration rather than the filtered acc. Comparing squared values
		// avoids a square root: with shakeMag 1.5, a shake must exceed a squared magnitude of
		// 2.25.
		return ((Input.GetButtonDown("Remount") ? true : (Input.acceleration.sqrMagnitude > (shakeMag * shakeMag))? true : false));
	}
	
	//call to enable/disable the appropriate texture
	public virtual void EnableTrickTex(bool en) {trickTexture.enabled = en;}
	public virtual void EnableNitroTex(bool en) {nitroTexture.enabled = en;}
}
