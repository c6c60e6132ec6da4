/*
 * Turns touchscreen buttons, named Unity input and device tilt into throttle, steering and button
 * states for a car, with no camera button. Start scales the button insets by screen width alone,
 * caches their screen rectangles, forces landscape-right orientation and looks up the pause menu.
 * Each frame Update calls UpdateInput, which clears the touch flags and sets them from active
 * touches, and then derives vert and hori. The getters combine each named button's press frame
 * with the touch flags.
 */
using UnityEngine;


[System.Serializable]
public class BasicCarInput : MonoBehaviour
{
	// Textures
	public GUITexture throttleTexture;
	public GUITexture brakeTexture;
	public GUITexture attackTexture;
	public GUITexture trickTexture;
	public GUITexture nitroTexture;
	public GUITexture pauseTexture;
	public float shakeMag = 1.5f;
	
	// Rectangle
	Rect throttleRect;
	Rect brakeRect;
	Rect attackRect;
	Rect trickRect;
	Rect nitroRect;
	Rect pauseRect;
	float vert;
	float hori;
	Vector3 acc = Vector3.zero;
	
	pauseMenu pauseObject;
	
	public float smoothTime = 0.2f;
	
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
	private bool nitro;
	private bool lastPause;
	private bool pause;
	
	public virtual void Start ()
	{
		// Width alone sets the scale, so on a 1280-wide screen w is about 1.333 and each inset
		// grows by that factor in both axes, whatever the height.
		float w = ((float) Screen.width/960.0f);
		
		//Throttle GUI button scaling
		throttleTexture.pixelInset = new Rect(throttleTexture.pixelInset.x * w,
												throttleTexture.pixelInset.y * w,	
												throttleTexture.pixelInset.width * w,
												throttleTexture.pixelInset.height * w);
		throttleRect = throttleTexture.GetScreenRect();
		
		//Brake GUI button scaling
		brakeTexture.pixelInset = new Rect(brakeTexture.pixelInset.x * w, 
											brakeTexture.pixelInset.y * w,
											brakeTexture.pixelInset.width * w,
											brakeTexture.pixelInset.height * w);
		brakeRect = brakeTexture.GetScreenRect();
		
		//Attack GUI button scaling
		attackTexture.pixelInset = new Rect(attackTexture.pixelInset.x * w, 
											attackTexture.pixelInset.y * w,
											attackTexture.pixelInset.width * w,
											attackTexture.pixelInset.height * w);
		attackRect = attackTexture.GetScreenRect();
		
		//Trick GUI button scaling
		trickTexture.pixelInset = new Rect(trickTexture.pixelInset.x * w, 
											trickTexture.pixelInset.y * w,
											trickTexture.pixelInset.width * w,
											trickTexture.pixelInset.height * w);
		trickRect = trickTexture.GetScreenRect();
		
		//Nitro GUI button scaling
		nitroTexture.pixelInset = new Rect(nitroTexture.pixelInset.x * w,
											nitroTexture.pixelInset.y * w,
											nitroTexture.pixelInset.width * w,
											nitroTexture.pixelInset.height * w);
		nitroRect = nitroTexture.GetScreenRect();
		
		//Pause GUI button scaling
		pauseTexture.pixelInset = new Rect(pauseTexture.pixelInset.x * w,
											pauseTexture.pixelInset.y * w,
											pauseTexture.pixelInset.width * w,
											pauseTexture.pixelInset.height * w);
		pauseRect = pauseTexture.GetScreenRect();
		
		//Set the disabled textures to disabled
		trickTexture.enabled = false;
		nitroTexture.enabled = false;
		
		Screen.orientation = ScreenOrientation.LandscapeRight;
		
		// UpdateInput dereferences pauseObject on every frame, so this lookup must find the tagged
		// object.
		pauseObject = (pauseMenu)GameObject.FindWithTag("level control").GetComponent(typeof(pauseMenu));
	}
	
	public virtual void Update ()
	{
		UpdateInput ();
		
		// The target is saved before nextVert is rebuilt from throttle and brake, so a change of
		// target restarts the SmoothStep easing from the current vert.
		float currentVert = nextVert;
		
		if(Mathf.Abs (Input.GetAxis("Vertical")) != 0) // First, poll axis
		{
			vert = Input.GetAxis ("Vertical");
		}
		else  //If that fails, get key input
		{	
			nextVert = 0;
		
			if(throttle)
			{
				nextVert++;
			}
			
			if(brake)
			{
				nextVert--;
			}
			
			if(nextVert != currentVert)
			{
				lastVert = vert;
				vertStep = 0;
			}
			
			// vertStep grows by deltaTime/smoothTime after this line, so the new target is reached
			// after smoothTime seconds, about 12 frames at 60 fps with 0.2.
			vert = Mathf.SmoothStep(lastVert, nextVert, vertStep);
		}
		
		if(Mathf.Abs(Input.GetAxis ("Horizontal")) != 0)
		{
			hori = Input.GetAxis ("Horizontal");
		}
		else
		{
			// Without axis input, steering is the filtered tilt clamped to [-1,1], and Android
			// flips its sign.
			hori = Mathf.Clamp(acc.y, -1.0f, 1.0f);
			if(Application.platform == RuntimePlatform.Android)
				hori = -hori;
		}
		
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
		// pause is cleared only once the pause menu is closed, so a press held through the menu
		// gives no second edge.
		throttle = false;
		brake = false;
		attack = false;
		trick = false;
		nitro = false;
		
		lastPause = pause;
		// Only an open pause menu stops polling here. The flags then stay cleared and acc stops
		// updating.
		if(pauseObject.IsActive()) return;
		pause = false;
		
		//poll touches
		foreach (Touch touch in Input.touches)
		{	//if touch is still valid
			if(touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
			{	//check against all buttons
				// One touch can set several flags if the rectangles overlap, and several touches
				// can set different flags at once.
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
				if(IsWithinRect(touch.position, pauseRect))
					pause = true;
			}
		}
		
		//finally, poll acceleromter input
		acc = Vector3.Lerp (acc, Input.acceleration, 0.75f); // Hardcoded lowpass
	}
	
	public virtual bool IsWithinRect(Vector2 pos, Rect rec)
	{
		return ((pos.x > rec.xMin) && (pos.x < rec.xMax) && (pos.y > rec.yMin) && (pos.y < rec.yMax));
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
		// Unlike the touch flag, which stays true while held, the named button counts only on its
		// press frame.
		return (Input.GetButtonDown("Attack") ? true : attack);
	}
	
	public virtual bool GetAttackLeft ()
	{
		return (Input.GetButtonDown("Attack left") ? true : attackLeft);
	}
	
	public virtual bool GetAttackRight ()
	{
		return (Input.GetButtonDown("Attack right") ? true : attackRight);
	}
	
	public virtual bool GetTrick ()
	{
		return (Input.GetButtonDown("Trick") ? true : trick);
	}
	
	public virtual bool GetNitro ()
	{
		return (Input.GetButtonDown("Nitro") ? true : nitro);
	}
	
	public virtual bool GetPause ()
	{
		// The touch part fires only on the frame pause first becomes true.
		return (Input.GetButtonDown("Pause") ? true : ((lastPause == false && pause == true)? true : false));
	}
	
	public virtual bool GetRecover ()
	{
		// A press of Remount, or a raw acceleration whose squared magnitude exceeds shakeMag
		// squared (2.25 by default), counts as a recover request.
		return ((Input.GetButtonDown("Remount") ? true : (Input.acceleration.sqrMagnitude > (shakeMag * shakeMag))? true : false));
	}
	
	//call to enable/disable the appropriate texture
	public virtual void EnableTrickTex(bool en) {trickTexture.enabled = en;}
	public virtual void EnableNitroTex(bool en) {nitroTexture.enabled = en;}
}
