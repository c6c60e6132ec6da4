using UnityEngine;

/// <summary>
/// Draws a speed dial with a rotating needle and publishes the player's forward speed in km/h
/// through a static field.
/// </summary>
public class speedMeter : MonoBehaviour 
{
	
	public GameObject speedText;
	public Texture2D dialTex;
	public Texture2D needleTex;
	public Vector2 dialPos;
	public float topSpeed;
	public float stopAngle;
	public float topSpeedAngle;
	public static float rpmspeed;
	
	GameObject player;
	/// <summary>
	/// Forward speed along the player's local z axis, in km/h: 10 m/s gives 36. It is negative when
	/// moving backwards.
	/// </summary>
	public static float speed = 0;
	float resolutionMultiplier;
	
	// Use this for initialization
	void Start () 
	{
		// get resolution multiplier
		float wMulti = (float)Screen.width/960.0f;
		float hMulti = (float)Screen.height/640.0f;
		// The smaller ratio keeps the dial inside both axes. At 1136x640, width gives 1.18 and
		// height gives 1.0, so 1.0 is used.
		resolutionMultiplier = wMulti < hMulti ? wMulti : hMulti;
		
		//Get a reference to the player
		player = GameObject.FindWithTag("player");
		
		//Get a reference to the speedText
		speedText = GameObject.Find("speedText");
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Make sure we still have a reference to the player
		if( player == null)
			player = GameObject.FindWithTag("player");
		if( player == null)
			return;
		
		// reposition speed meter dial
		dialPos.x = Screen.width/2 - 110*resolutionMultiplier;
		dialPos.y = Screen.height - 220*resolutionMultiplier;
		
		//Get the current speed and convert it to Kilometers/Hour
		speed = player.transform.InverseTransformDirection(player.rigidbody.velocity).z * 3600/1000;
		
		//Update the speed GUI
		speedText.guiText.text = Mathf.Floor(speed).ToString();
	}
	
	// On GUI
	void OnGUI()
	{
		// draw dial texture
		GUI.DrawTexture(new Rect(dialPos.x, dialPos.y, dialTex.width * resolutionMultiplier, dialTex.height * resolutionMultiplier), dialTex);	
		
		// speed meter pivot point
		Vector2 needlePoint = new Vector2(dialPos.x + 128*resolutionMultiplier, dialPos.y + 128*resolutionMultiplier);
		
		// angle of needle = speed/topSpeed
		float speedFactor = speed/topSpeed;
		
		// get draw angle
		float drawAngle = Mathf.Lerp(stopAngle, topSpeedAngle, speedFactor);
		// This rotates the GUI matrix for the rest of this OnGUI call, so the needle must be drawn
		// after it. Mathf.Lerp clamps, so the needle stays between stopAngle and topSpeedAngle.
		GUIUtility.RotateAroundPivot(drawAngle, needlePoint);
		
		// needle y is showing bottom left...offset
		float needleYOffset = needleTex.height/2f*resolutionMultiplier;
		
		// draw dial needle texture
		GUI.DrawTexture(new Rect(needlePoint.x, needlePoint.y - needleYOffset, needleTex.width * resolutionMultiplier, needleTex.height * resolutionMultiplier), needleTex);
	}
}
