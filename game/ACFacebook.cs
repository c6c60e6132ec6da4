using UnityEngine;
using System.Collections;

/// <summary>
/// Login screen that shows the promotional post dialog once, as soon as a login is detected, then
/// switches to a confirmation box with a button back to the main menu.
/// </summary>
public class ACFacebook : MonoBehaviour 
{
	// facebook link options
	public string linkURL = "http://www.motostudio.example"; // link to content
	public string pictureURL = "http://www.motostudio.example/game/appicon.png"; // picture to post
	public string postTitle = "Moto Studio's iPhone Game!"; // game name
	public string postCaption = "Check out Moto Studio's motorcycle game..."; // game caption
	public string postDescription = "Hey its finally out, the Moto Studio motorcycle game...sick!"; // game description
	
	// UI textures
	public GUITexture loginButtonTexture; // facebook login button
	public GUITexture logoutButtonTexture; // facebook logout button
	public GUITexture backButtonTexture; // button to go back to main menu
	public GUITexture confirmLabelTexture; // message confirmation
	public GUITexture confirmButtonTexture; // confirmation button
	
	// other public variables
	public int mainMenuLevelIndex; // the level index that takes you back to the main menu
	public GUISkin guiSkin; // gui skin to use for messages
	
	// UI rects
	private Rect loginButtonRect;
	private Rect logoutButtonRect;
	private Rect backButtonRect;
	private Rect confirmLabelRect;
	private Rect confirmButtonRect;
	
	// message posted
	private bool postedMessage;
	
	// Use this for initialization
	void Start () 
	{
		// register for event
		SocialNetworkingManager.facebookReceivedCustomRequest += facebookReceivedCustomRequest;
		
		// init the plugin
		// 1) login with your public facebook app id
		FacebookBinding.init("YOUR_FACEBOOK_APP_ID");
		
		// init the textures
		initGUIElements();
	}
	
	// Logs every custom request result while this screen is loaded.
	void facebookReceivedCustomRequest(object result)
	{
		ResultLogger.logObject(result);
	}
	
	void OnDestroy()
	{
		SocialNetworkingManager.facebookReceivedCustomRequest -= facebookReceivedCustomRequest;
	}
	
	/// <summary>
	/// Inits the GU ielements. Scales gui elements independent of ratios
	/// </summary>
	void initGUIElements()
	{
		// calculate screen multiplier
		float screenMultiplier = Screen.width/960f;
		
		// scale login button pixel inset
		Rect pixInset = loginButtonTexture.pixelInset;
		// Scales by width only, against a 960-pixel reference width. At 1920 wide the multiplier
		// is 2, so a 100x50 inset at (10,20) becomes 200x100 at (20,40).
		pixInset.width *= screenMultiplier;
		pixInset.height *= screenMultiplier;
		pixInset.x *= screenMultiplier;
		pixInset.y *= screenMultiplier;
		loginButtonTexture.pixelInset = pixInset;
		
		// get rect
		loginButtonRect = loginButtonTexture.GetScreenRect();
		// GetScreenRect measures y from the bottom, but GUI rects measure from the top. With
		// height 640, y 40 and height 60, the flipped y is 540.
		loginButtonRect.y = Screen.height - loginButtonRect.y - loginButtonRect.height;
		
		// scale logout button pixel inset
		pixInset = logoutButtonTexture.pixelInset;
		pixInset.width *= screenMultiplier;
		pixInset.height *= screenMultiplier;
		pixInset.x *= screenMultiplier;
		pixInset.y *= screenMultiplier;
		logoutButtonTexture.pixelInset = pixInset;
		
		// get rect
		logoutButtonRect = logoutButtonTexture.GetScreenRect();
		logoutButtonRect.y = Screen.height - logoutButtonRect.y - logoutButtonRect.height;
		
		// scale back button pixel inset
		pixInset = backButtonTexture.pixelInset;
		pixInset.width *= screenMultiplier;
		pixInset.height *= screenMultiplier;
		pixInset.x *= screenMultiplier;
		pixInset.y *= screenMultiplier;
		backButtonTexture.pixelInset = pixInset;
		
		// get rect
		backButtonRect = backButtonTexture.GetScreenRect();
		backButtonRect.y = Screen.height - backButtonRect.y - backButtonRect.height;
		
		// scale confirm label pixel inset
		pixInset = confirmLabelTexture.pixelInset;
		pixInset.width *= screenMultiplier;
		pixInset.height *= screenMultiplier;
		pixInset.x *= screenMultiplier;
		pixInset.y *= screenMultiplier;
		confirmLabelTexture.pixelInset = pixInset;
		
		// get rect
		confirmLabelRect = confirmLabelTexture.GetScreenRect();
		confirmLabelRect.y = Screen.height - confirmLabelRect.y - confirmLabelRect.height;
		
		// scale confirm button pixel inset
		pixInset = confirmButtonTexture.pixelInset;
		pixInset.width *= screenMultiplier;
		pixInset.height *= screenMultiplier;
		pixInset.x *= screenMultiplier;
		pixInset.y *= screenMultiplier;
		confirmButtonTexture.pixelInset = pixInset;
		
		// get rect
		confirmButtonRect = confirmButtonTexture.GetScreenRect();
		confirmButtonRect.y = Screen.height - confirmButtonRect.y - confirmButtonRect.height;
		
		// set texture enabled state
		loginButtonTexture.enabled = false;
		logoutButtonTexture.enabled = false;
		backButtonTexture.enabled = false;
		confirmLabelTexture.enabled = false;
		confirmButtonTexture.enabled = false;
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	void OnGUI()
	{
		// set gui skin
		GUI.skin = guiSkin;
		
		// postedMessage is never reset in this class. Once the dialog has been shown, only the
		// confirmation view remains until the level changes.
		if (!postedMessage)
		{
			// ui log in button
			if (GUI.Button(loginButtonRect, loginButtonTexture.texture))
			{
				FacebookBinding.login();
			}
			
			// ui log out button
			if (FacebookBinding.isLoggedIn() && GUI.Button(logoutButtonRect, logoutButtonTexture.texture))
			{
				FacebookBinding.logout();
			}
			
			// ui back button
			if (GUI.Button(backButtonRect, backButtonTexture.texture))
			{
				Application.LoadLevel(mainMenuLevelIndex);
			}
		}
		else
		{
			// label
			GUI.Box(confirmLabelRect, confirmLabelTexture.texture);
			
			// ui button to go back to main menu
			if (GUI.Button(confirmButtonRect, confirmButtonTexture.texture))
			{
				Application.LoadLevel(mainMenuLevelIndex);
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () 
	{
		// check if logged in
		if (!postedMessage && FacebookBinding.isLoggedIn())
		{			
			// use a hashtable to convert your dictionaries to json
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			// Hashtable.Add throws on a duplicate key, so each post option must be added only
			// once.
			hash.Add( "link", linkURL );
			hash.Add( "picture", pictureURL );
			hash.Add( "name", postTitle );
			hash.Add( "caption", postCaption );
			hash.Add( "description", postDescription );
			
			// show post message dialog
			FacebookBinding.showPostMessageDialogWithOptions(hash);
			// Set straight after the dialog is requested, so the dialog opens at most once per
			// instance, whatever the player does in it.
			postedMessage = true;
			
			print("Message successfully posted to facebook");
		}
	}
}
