/*
 * Runs the game's front-end menu as one Unity behaviour that draws every screen with
 * immediate-mode GUI.Button calls in OnGUI. Awake starts Android in-app billing and hooks the
 * purchase callback. Start then checks the inspector references, restores the saved quality level,
 * publishes the bike and level XP thresholds to PlayerPrefs, and rescales each GUITexture to the
 * screen before hiding it, so the textures act as image and layout sources for the buttons.
 * Private bool flags choose which screen OnGUI draws, and button handlers flip them to move
 * between screens. Bike and level choices live on carsel, starting a race hands the level to load,
 * and unlocks come from the player's XP or from purchase flags.
 */
using UnityEngine;

[System.Serializable]
public class mainmenu : MonoBehaviour {

	/// <summary>
	/// Holds the current bike (whichcar) and level (whichlevel) indexes, both 1-based here; this
	/// menu only changes them and asks carsel to refresh its display.
	/// </summary>
	public carselection carsel;
	/// <summary>
	/// Receives the chosen level and a start flag when Race is pressed in levelsel.
	/// </summary>
	public loading load;

	/// <summary>
	/// Drawn under the scaled GUI.matrix set in OnGUI, so these values are in 960-wide native
	/// units, not screen pixels.
	/// </summary>
	public Rect playerXPRect = new Rect(-320, 80, 600, 40);

	public GUITexture playGameTexture;
	public GUITexture optionsTexture;
	public GUITexture otherOptionsTexture;
	public GUITexture helpTexture;
	public GUITexture websiteTexture;
	public string websiteURL = "http://www.motostuntteam.example";

	public GUITexture shareTexture;
	public GUITexture achievementsTexture;

	public GUITexture paidVersionTexture;
	public string paidVersionURL = "http://store.example/app/race-stunt-fight/YOUR_APP_ID";

	public GUITexture quitTexture;

	public GUITexture buyTexture;

	public GUITexture restorePurchasesTexture;

	public GUITexture linksTexture;
	/// <summary>
	/// Each entry pairs a GUITexture with a url; linksMenu draws one button per entry and opens its
	/// url.
	/// </summary>
	public Link[] links;

	public GUITexture creditsTexture;
	public GUITexture creditsMenuTexture;

	public GUITexture levelSelectTitleTexture;
	public GUITexture backTexture;
	public GUITexture nextTexture;
	public GUITexture raceTexture;
	public GUITexture mainMenuTexture;
	public GUITexture selectLevelTexture;
	public GUITexture[] helpTextures;

	public GUITexture highQualityTexture;
	public GUITexture mediumQualityTexture;
	public GUITexture lowQualityTexture;

	public GUITexture loginButtonTexture;
	public GUITexture logoutButtonTexture;
	public GUITexture postButtonTexture;
	public GUITexture backButtonTexture;
	public GUITexture confirmLabelTexture;
	public GUITexture confirmButtonTexture;

	public string linkURL = "http://www.motostuntteam.example";
	public string pictureURL = "http://www.motostuntteam.example/game/icon.png";
	public string postTitle = "Moto Stunt Team's iPhone Game!";
	public string postCaption = "Check out MST's motorcycle game...";
	public string postDescription = "Hey its finally out, the Moto Stunt Team motorcycle game...sick!";

	/// <summary>
	/// Index i holds the XP needed for bike i + 1, because selection reads bikeUnlockXP[whichcar -
	/// 1].
	/// </summary>
	public int[] bikeUnlockXP;
	/// <summary>
	/// Thresholds for levels, written to PlayerPrefs in Start under the indexed keys "Level unlock
	/// XP 0", "Level unlock XP 1" and so on.
	/// </summary>
	public int[] levelUnlockXP;
	public GUISkin s1;
	/// <summary>
	/// Minimum per-frame finger movement in pixels for GetSwipe; it is squared to match the squared
	/// delta length.
	/// </summary>
	public int swipeDistance = 1;

	public bool enableFacebook = true;
	public bool enableGameCenter = true;

	//Set this true if this is the Android lite version of the game
	public bool isLiteVersion;

	/// <summary>
	/// Screen flags read by OnGUI and otherOptions; the main menu starts visible and every other
	/// screen starts hidden.
	/// </summary>
	private bool maindisplay = true;
	private bool newdisplay = false;
	private bool optiondisplay = false;
	private bool otherOptionsDisplay = false;
	private bool creditsdisplay = false;
	private bool shareDisplay = false;
	private bool helpdisplay = false;
	private bool linksDisplay = false;

	private bool creditsDisplay = false;
	/// <summary>
	/// Shares its name with the carselection type, so the code writes this.carselection to mean
	/// this bool field rather than the type.
	/// </summary>
	private bool carselection = false;
	/// <summary>
	/// Stays true after a swipe fires and clears only when no touches remain. OnGUI runs several
	/// times per frame, and without this flag one drag would step through many bikes or levels.
	/// </summary>
	private bool swiped = false; //a swipe counts once, until the touch ends
	private bool levelselection = false;
	private int steer = 0;
	/// <summary>
	/// Screen ids accepted by EnableGUITextures; only their equality is used, not their size or
	/// order.
	/// </summary>
	private int mainState = 0;
	private int optionsState = 1;
	private int helpState = 2;
	private int bikeSelectState = 3;
	private int levelSelectState = 4;

	/// <summary>
	/// Facebook share-screen rects cached once in initGUIElements and converted to GUI coordinates
	/// (top-left origin).
	/// </summary>
	private Rect loginButtonRect;
	private Rect logoutButtonRect;
	private Rect postButtonRect;
	private Rect backButtonRect;
	private Rect confirmLabelRect;
	private Rect confirmButtonRect;

	private float nativeHorizontal = 960;
	private float nativeVertical = 640;
	private float actualHorizontal;
	private float guiRatio;
	/// <summary>
	/// Uniform x and y scale for the OnGUI matrix, set by InitializeScreenMatrix; it stays zero
	/// until Start runs.
	/// </summary>
	private Vector3 GUIsF = Vector3.zero;

	public Rect resetData = new Rect(-550, 140, 600, 40);
	public bool doesResetData;

	private GameObject adMobHelper;

	private bool postedMessage = false;

	/// <summary>
	/// Scales by width only. On a 1920-pixel-wide screen guiRatio = 1920 / 960 = 2, so the reset
	/// button and the XP label are drawn twice their native size.
	/// </summary>
	public void InitializeScreenMatrix()
	{
		actualHorizontal = Screen.width;
		guiRatio = actualHorizontal/nativeHorizontal;
		GUIsF = new Vector3(guiRatio, guiRatio, 1);
	}

	/// <summary>
	/// Awake runs before Start, so billing is set up and purchaseSucceeded is subscribed before any
	/// Buy button can be pressed.
	/// </summary>
	public void Awake()
	{
		//Google Play Billing Initialization:
		//You need to add your developer publicKey here: Globals.javascript
		Debug.Log("DEBUG Initialization of android IAP goes here");
		// Billing needs the public key kept in Globals before purchaseProduct or
		// restoreTransactions can be used.
		IABAndroid.init(Globals.androidDeveloperPortalPublicKey);
		IABAndroid.purchaseSucceededEvent += purchaseSucceeded;

		//Request a full screen ad before game begins
		MobclixAndroid.requestFullScreenAd();
	}

	//Unlocks what was bought
	public void purchaseSucceeded(string productId)
	{
		// The lite and full store ids set the same flag, so either purchase unlocks the content.
		// Any other product id is ignored. selection and levelsel read these flags on every GUI
		// pass, so an unlock shows up without a restart.
		if(productId == "allbikes" || productId == "allbikesfull")
			PlayerPrefs.SetInt("PurchasedBikes", 1);
		else if(productId == "alllevels" || productId == "alllevelsfull")
			PlayerPrefs.SetInt("PurchasedLevels", 1);
	}

	public void Start()
	{
		// Globals.debug also unlocks every bike and level in selection and levelsel.
		if(Globals.debug) Debug.LogWarning("Debug mode is on! Turn this off before submitting: Globals.js");

		// Check menu textures have been assigned to GUITextures (this checking stops startup if they are not assigned).
		if (!playGameTexture) Debug.LogError ("mainmenu (Script): playGameTexture not assigned.");
		// Debug.LogError only logs and does not return. An unassigned reference will still throw
		// later in initGUIElements when it is dereferenced.
		if (!optionsTexture) Debug.LogError ("mainmenu (Script): optionsTexture not assigned.");
		if (!otherOptionsTexture) Debug.LogError ("mainmenu (Script): otherOptionsTexture not assigned.");
		if (!helpTexture) Debug.LogError ("mainmenu (Script): helpTexture not assigned.");
		if (!websiteTexture) Debug.LogError ("mainmenu (Script): websiteTexture not assigned.");
		if (!levelSelectTitleTexture) Debug.LogError ("mainmenu (Script): levelSelectTitleTexture not assigned.");
		if (!backTexture) Debug.LogError ("mainmenu (Script): backTexture not assigned.");
		if (!nextTexture) Debug.LogError ("mainmenu (Script): nextTexture not assigned.");
		if (!raceTexture) Debug.LogError ("mainmenu (Script): raceTexture not assigned.");
		if (!mainMenuTexture) Debug.LogError ("mainmenu (Script): mainMenuTexture not assigned.");
		if (!selectLevelTexture) Debug.LogError ("mainmenu (Script): selectLevelTexture not assigned.");
		if (!highQualityTexture) Debug.LogError ("mainmenu (Script): highQualityTexture not assigned.");
		if (!mediumQualityTexture) Debug.LogError ("mainmenu (Script): mediumQualityTexture not assigned.");
		if (!lowQualityTexture) Debug.LogError ("mainmenu (Script): lowQualityTexture not assigned.");

		if (!loginButtonTexture) Debug.LogError ("mainmenu (Script): loginButtonTexture not assigned.");
		if (!logoutButtonTexture) Debug.LogError ("mainmenu (Script): logoutButtonTexture not assigned.");
		if (!postButtonTexture) Debug.LogError ("mainmenu (Script): postButtonTexture not assigned.");
		if (!backButtonTexture) Debug.LogError ("mainmenu (Script): backButtonTexture not assigned.");
		if (!confirmLabelTexture) Debug.LogError ("mainmenu (Script): confirmLabelTexture not assigned.");
		if (!confirmButtonTexture) Debug.LogError ("mainmenu (Script): confirmButtonTexture not assigned.");

		if (!quitTexture) Debug.LogError ("mainmenu (Script): quitTexture not assigned.");

		if (!linksTexture) Debug.LogError ("mainmenu (Script): linksTexture not assigned.");

		// share, achievements and paid-version textures are optional. They only warn here, and
		// every later use checks them for null first.
		if (!shareTexture) Debug.LogWarning ("mainmenu (Script): shareTexture not assigned.");
		if (!achievementsTexture) Debug.LogWarning ("mainmenu (Script): achievementsTexture not assigned.");

		if (!paidVersionTexture) Debug.LogWarning ("mainmenu (Script): paidVersionTexture not assigned.");
		if (!buyTexture) Debug.LogError ("mainmenu (Script): buyTexture not assigned.");
		if (!restorePurchasesTexture) Debug.LogError ("mainmenu (Script): restorePurchasesTexture not assigned.");

		if (!creditsTexture) Debug.LogError ("mainmenu (Script): creditsTexture not assigned.");
		if (!creditsMenuTexture) Debug.LogError ("mainmenu (Script): creditsMenuTexture not assigned.");

		//Facebook
		if(enableFacebook)
		{
			// The Facebook plugin is set up only when sharing is enabled, and the Share button in
			// otherOptions appears under the same flag.
			FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
			// The setting is saved as 1 or 0 so it can be read back from PlayerPrefs.
			PlayerPrefs.SetInt("enableFacebook", 1);
		}
		else
		{
			PlayerPrefs.SetInt("enableFacebook", 0);
		}

		//set the Quality
		if(PlayerPrefs.GetInt("Quality") == 1){
			QualitySettings.currentLevel = QualityLevel.Fastest;
		}
		else if(PlayerPrefs.GetInt("Quality") == 2){
			QualitySettings.currentLevel = QualityLevel.Good;
		}
		else if(PlayerPrefs.GetInt("Quality") == 3){
			QualitySettings.currentLevel = QualityLevel.Beautiful;
		}

		// Must run exactly once, because it multiplies the existing insets in place; a second call
		// would scale them again, for example by 1.125 squared.
		initGUIElements();
		InitializeScreenMatrix();

		//Initialize unlockCounts for bikes and levels
		PlayerPrefs.SetInt("Bike unlock count", bikeUnlockXP.Length);
		// Rewritten on every Start, so the inspector arrays always override whatever thresholds
		// were saved before.
		for(int i = 0; i < bikeUnlockXP.Length; i++)
			PlayerPrefs.SetInt("Bike unlock XP " + i, bikeUnlockXP[i]); //This is the unlock XP value for bike i

		PlayerPrefs.SetInt("Level unlock count", levelUnlockXP.Length);
		for(int k = 0; k < levelUnlockXP.Length; k++)
			PlayerPrefs.SetInt("Level unlock XP " + k, levelUnlockXP[k]); //This is the unlock XP value for level k

		//disable autorotation to portrait
		Screen.autorotateToPortrait = false;
		// Only portrait autorotation is turned off, which keeps the menu in landscape, matching
		// the 960x640 native layout.
		Screen.autorotateToPortraitUpsideDown = false;

		//Destroy Mobclix banner if it was visible while back in menu
		MobclixAndroid.destroyBanner();
	}

	/// <summary>
	/// Uses the smaller of the width and height ratios, so the layout fits both dimensions. At
	/// 1280x720, xRatio = 1.333 and yRatio = 1.125, so every inset is scaled by 1.125. Position is
	/// multiplied too, so each element keeps its place relative to its anchor.
	/// </summary>
	public void initGUIElements()
	{
		//Scale textures by whichever dimension is smallest in ratio with original size
		float xRatio = Screen.width/nativeHorizontal;
		float yRatio = Screen.height/nativeVertical;
		float ratio = 0;
		if(xRatio < yRatio) ratio = xRatio;
		else ratio = yRatio;

		//MAIN MENU
		GUITexture texture = null;
		Rect inset;

		inset = playGameTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		playGameTexture.pixelInset = inset;

		inset = optionsTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		optionsTexture.pixelInset = inset;

		inset = otherOptionsTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		otherOptionsTexture.pixelInset = inset;

		// Hidden because OnGUI draws its texture with GUI.Button at its screen rect; left enabled,
		// the GUITexture would also render on its own.
		otherOptionsTexture.enabled = false;

		// Each link texture is scaled like the others; only its rect and image are used later, by
		// linksMenu.
		foreach(Link l in links){
			texture = l.guiTexture;

			inset = texture.pixelInset;
			inset.width *= ratio;
			inset.height *= ratio;
			inset.x *= ratio;
			inset.y *= ratio;
			texture.pixelInset = inset;

			texture.enabled = false; //will be enabled in linksMenu
		}

		inset = helpTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		helpTexture.pixelInset = inset;

		inset = websiteTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		websiteTexture.pixelInset = inset;

		websiteTexture.enabled = false;

		// Skipped when unassigned, because Start only warns about this texture.
		if(shareTexture)
		{
			inset = shareTexture.pixelInset;
			inset.width *= ratio;
			inset.height *= ratio;
			inset.x *= ratio;
			inset.y *= ratio;
			shareTexture.pixelInset = inset;
		}

		if(achievementsTexture)
		{
			inset = achievementsTexture.pixelInset;
			inset.width *= ratio;
			inset.height *= ratio;
			inset.x *= ratio;
			inset.y *= ratio;
			achievementsTexture.pixelInset = inset;
		}

		if(paidVersionTexture)
		{
			inset = paidVersionTexture.pixelInset;
			inset.width *= ratio;
			inset.height *= ratio;
			inset.x *= ratio;
			inset.y *= ratio;
			paidVersionTexture.pixelInset = inset;

			paidVersionTexture.enabled = false;
		}

		inset = quitTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		quitTexture.pixelInset = inset;

		quitTexture.enabled = false;

		inset = levelSelectTitleTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		levelSelectTitleTexture.pixelInset = inset;

		inset = backTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		backTexture.pixelInset = inset;

		inset = nextTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		nextTexture.pixelInset = inset;

		inset = raceTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		raceTexture.pixelInset = inset;

		inset = mainMenuTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		mainMenuTexture.pixelInset = inset;

		inset = selectLevelTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		selectLevelTexture.pixelInset = inset;

		for(int i = 0; i < helpTextures.Length; i++)
		{
			inset = helpTextures[i].pixelInset;
			inset.width *= ratio;
			inset.height *= ratio;
			inset.x *= ratio;
			inset.y *= ratio;
			helpTextures[i].pixelInset = inset;
		}

		inset = highQualityTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		highQualityTexture.pixelInset = inset;

		inset = mediumQualityTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		mediumQualityTexture.pixelInset = inset;

		inset = lowQualityTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		lowQualityTexture.pixelInset = inset;

		inset = loginButtonTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		loginButtonTexture.pixelInset = inset;

		// GetScreenRect measures y from the bottom of the screen, while GUI measures from the top.
		// On a 640-pixel screen, a rect at y = 100 with height 40 becomes 640 - 100 - 40 = 500. It
		// is measured after scaling, so it matches the final size.
		loginButtonRect = loginButtonTexture.GetScreenRect();
		loginButtonRect.y = Screen.height - loginButtonRect.y - loginButtonRect.height;

		loginButtonTexture.enabled = false;

		inset = logoutButtonTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		logoutButtonTexture.pixelInset = inset;

		logoutButtonRect = logoutButtonTexture.GetScreenRect();
		logoutButtonRect.y = Screen.height - logoutButtonRect.y - logoutButtonRect.height;

		logoutButtonTexture.enabled = false;

		inset = postButtonTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		postButtonTexture.pixelInset = inset;

		postButtonRect = postButtonTexture.GetScreenRect();
		postButtonRect.y = Screen.height - postButtonRect.y - postButtonRect.height;

		postButtonTexture.enabled = false;

		inset = backButtonTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		backButtonTexture.pixelInset = inset;

		// Cached like the other share-screen rects, because shareMenuAndroid draws from these
		// fields rather than calling GetScreenRect each pass.
		backButtonRect = backButtonTexture.GetScreenRect();
		backButtonRect.y = Screen.height - backButtonRect.y - backButtonRect.height;

		inset = confirmLabelTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		confirmLabelTexture.pixelInset = inset;

		confirmLabelRect = confirmLabelTexture.GetScreenRect();
		confirmLabelRect.y = Screen.height - confirmLabelRect.y - confirmLabelRect.height;
		confirmLabelTexture.enabled = false;

		inset = confirmButtonTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		confirmButtonTexture.pixelInset = inset;

		confirmButtonRect = confirmButtonTexture.GetScreenRect();
		confirmButtonRect.y = Screen.height - confirmButtonRect.y - confirmButtonRect.height;
		confirmButtonTexture.enabled = false;

		inset = linksTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		linksTexture.pixelInset = inset;

		linksTexture.enabled = false;

		inset = buyTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		buyTexture.pixelInset = inset;

		buyTexture.enabled = false;

		inset = restorePurchasesTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		restorePurchasesTexture.pixelInset = inset;

		restorePurchasesTexture.enabled = false;

		inset = creditsTexture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		creditsTexture.pixelInset = inset;

		creditsTexture.enabled = false;

		// Does the same scale-and-hide as the blocks above, through the helper.
		setupGuiTexture(creditsMenuTexture);

		// Turns off every screen's textures. mainMenuTexture, backTexture and nextTexture belong
		// to several states, so each call that passes false hides them for all of those states.
		EnableGUITextures(mainState, false);
		EnableGUITextures(optionsState, false);
		EnableGUITextures(helpState, false);
		EnableGUITextures(bikeSelectState, false);
		EnableGUITextures(levelSelectState, false);

		backButtonTexture.enabled = false;
	}

	/// <summary>
	/// Computes the min-ratio scale again and applies it to one texture, then hides it. Like
	/// initGUIElements, it must run only once per texture.
	/// </summary>
	public void setupGuiTexture(GUITexture texture)
	{
		float xRatio = Screen.width/nativeHorizontal;
		float yRatio = Screen.height/nativeVertical;
		float ratio = 0;
		if(xRatio < yRatio) ratio = xRatio;
		else ratio = yRatio;

		Rect inset = texture.pixelInset;
		inset.width *= ratio;
		inset.height *= ratio;
		inset.x *= ratio;
		inset.y *= ratio;
		texture.pixelInset = inset;

		texture.enabled = false;
	}

	public void Update()
	{
		// On Android the hardware Back key arrives as the Escape key, so Back quits from any menu
		// screen.
		if(Input.GetKeyDown("escape"))
			Application.Quit();
	}

	public void OnGUI()
	{
		GUI.skin = s1;

		// The flags are checked one after another rather than as a chain, so any screens whose
		// flags are all true are drawn in the same pass.
		if(maindisplay){
		mainMenu();}

		if(otherOptionsDisplay){
		otherOptions();}

		if(this.carselection){
		selection();}

		if(levelselection){
		levelsel();}

		// Set after the screen methods run, so only the reset button and XP label below are
		// scaled. With guiRatio 2 on a 1920-wide screen, the origin moves to x = 960 - 280 = 680
		// and y = 2, and playerXPRect's x of -320 lands at 680 - 640 = 40 screen pixels.
		GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2-(140*GUIsF.x), GUIsF.y, 0), Quaternion.identity, GUIsF);

		// Debug reset, shown only when doesResetData is ticked; it overwrites XP and unlock
		// progress keys in PlayerPrefs.
		if(doesResetData && GUI.Button(resetData, "Reset"))
		{
			PlayerPrefs.SetInt("Player XP", 0);
			PlayerPrefs.SetInt("Bike unlock XP ", 0);
			PlayerPrefs.SetInt("Bike unlock count", 1);
			PlayerPrefs.SetInt("Level unlock XP ", 0);
			PlayerPrefs.SetInt("Level unlock count", 0);
			PlayerPrefs.SetInt("Level unlock", 1);
		}

		// Re-read from PlayerPrefs on every GUI pass, so XP earned elsewhere shows up at once.
		GUI.Label(playerXPRect, "Your Points " + PlayerPrefs.GetInt("Player XP"));

	}//Main OnGUI

	/// <summary>
	/// Sub-screens take priority in this order: options, help, credits, share, links. The button
	/// list is drawn only when none of their flags is set, and each sub-screen returns here by
	/// clearing its own flag.
	/// </summary>
	public void otherOptions()
	{
		if(optiondisplay)
		{
			options();
		}

		else if(helpdisplay)
		{
			help();
		}
		else if(creditsDisplay)
		{
			credits();
		}

		else if(shareDisplay)
		{
			shareMenuAndroid();
		}

		else if(linksDisplay)
		{
			linksMenu();
		}

		else
		{
			//GUI MENU RECT FOR OPTIONS BUTTON
			Rect optionsGUIRect = optionsTexture.GetScreenRect();
			if(GUI.Button(optionsGUIRect, optionsTexture.texture))
			{
				optiondisplay = true;
			}
			//GUI MENU RECT FOR HELP BUTTON
			Rect helpGUIrect = helpTexture.GetScreenRect();
			if(GUI.Button(helpGUIrect, helpTexture.texture))
			{
				helpdisplay = true;
			}

			//GUI MENU RECT FOR WEBSITE BUTTON
			Rect websiteGUIrect = websiteTexture.GetScreenRect();
			if(GUI.Button(websiteGUIrect, websiteTexture.texture))
			{
				Application.OpenURL(websiteURL);
			}

			//GUI FOR CREDITS
			Rect creditsRect = creditsTexture.GetScreenRect();
			if(GUI.Button(creditsRect, creditsTexture.texture))
			{
				creditsDisplay = true;
			}

			//GUI MENU RECT FOR SHARE BUTTON
			if(shareTexture && enableFacebook){
				Rect shareGUIrect = shareTexture.GetScreenRect();
				if(GUI.Button(shareGUIrect, shareTexture.texture))
				{
					// maindisplay is already false whenever this list is showing; the share screen
					// is chosen by shareDisplay alone.
					maindisplay = false;
					shareDisplay = true;
				}
			}

			Rect linksRect = linksTexture.GetScreenRect();
			if(GUI.Button(linksRect, linksTexture.texture))
			{
				linksDisplay = true;
			}

			//GUI MENU RECT FOR PRODUCT PURCHASES BUTTON
			Rect restoreGUIRect = restorePurchasesTexture.GetScreenRect();
			if(GUI.Button(restoreGUIRect, restorePurchasesTexture.texture))
			{
				Debug.Log("DEBUG restoring android IAP purchases");
				// Restored purchases come back through the purchaseSucceeded callback, which sets
				// the same unlock flags as a fresh purchase.
				IABAndroid.restoreTransactions();
			}

			//GUI MENU RECT FOR MAIN MENU BUTTON
			Rect mainMenuRect = mainMenuTexture.GetScreenRect();
			if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
			{
				otherOptionsDisplay = false;
				maindisplay = true;
			}
		}
	}

	/// <summary>
	/// Opens each link's url in the system browser. The Main Menu button here clears only
	/// linksDisplay, which returns to the other-options list.
	/// </summary>
	public void linksMenu(){
		//GUI MENU RECT FOR each link
		Rect storeGUIrect;
		for(int i=0; i<links.Length; i++)
		{
			storeGUIrect = links[i].guiTexture.GetScreenRect();
			if(GUI.Button(storeGUIrect, links[i].guiTexture.texture))
			{
				Application.OpenURL(links[i].url);
			}
		}

		//GUI MENU RECT FOR MAIN MENU BUTTON
		Rect mainMenuRect = mainMenuTexture.GetScreenRect();
		if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
		{
			linksDisplay = false;
		}
	}

	public void mainMenu()
	{

	//GUI MENU RECT FOR NEW GAME BUTTON
	Rect playGameGUIrect = playGameTexture.GetScreenRect();
	   if(GUI.Button(playGameGUIrect, playGameTexture.texture))
	   {
			// Starts at bike 1 each time, because selection indexes bikeUnlockXP with whichcar -
			// 1.
			this.carselection = true;
			maindisplay = false;
			carsel.whichcar = 1;
			carsel.carselections();
	   }

	//GUI MENU RECT FOR OTHER OPTIONS BUTTON
	Rect otherOptionsGUIrect = otherOptionsTexture.GetScreenRect();
		if(GUI.Button(otherOptionsGUIrect, otherOptionsTexture.texture))
		{
			maindisplay = false;
			otherOptionsDisplay = true;
		}

	//GUI MENU RECT FOR PAID VERSION
	if(paidVersionTexture)
	{
		Rect paidversionGUIrect = paidVersionTexture.GetScreenRect();
		if(GUI.Button(paidversionGUIrect, paidVersionTexture.texture))
		{
			Application.OpenURL(paidVersionURL);
		}
	}

	//GUI MENU RECT FOR QUIT BUTTON
		if(Application.platform != RuntimePlatform.IPhonePlayer){
			Rect quitGUIrect = quitTexture.GetScreenRect();
				if(GUI.Button(quitGUIrect, quitTexture.texture))
			{
				Application.Quit();
			}
		}

	}//main menu

	/// <summary>
	/// Back and Next step carsel.whichlevel by one and let carsel redraw its display. This method
	/// does not limit whichlevel, so it relies on carsel to keep it in range.
	/// </summary>
	public void levelsel()
	{

	//GUI MENU RECT FOR LEVEL SELECT TITLE
	Rect levelSelectTitleGUIrect = levelSelectTitleTexture.GetScreenRect();
		GUI.Label(levelSelectTitleGUIrect, levelSelectTitleTexture.texture);

	//GUI MENU RECT FOR BACK BUTTON
	Rect backGUIrect = backTexture.GetScreenRect();
	   if(GUI.Button(backGUIrect, backTexture.texture) || GetSwipe("Back"))
	   {
			carsel.whichlevel = carsel.whichlevel - 1;
			carsel.levelselections();
	   }

	//GUI MENU RECT FOR NEXT BUTTON
	Rect nextGUIrect = nextTexture.GetScreenRect();
	   if(GUI.Button(nextGUIrect, nextTexture.texture) || GetSwipe("Next"))
	   {
			carsel.whichlevel = carsel.whichlevel + 1;
			carsel.levelselections();
	   }

	// Defaults to 1 when the key is missing, so level 1 can always be raced on a fresh install.
	int levelUnlock = PlayerPrefs.GetInt("Level unlock", 1);

	int purchasedLevels = PlayerPrefs.GetInt("PurchasedLevels", 0); //used to determine if the user has unlocked all levels
	// The check is whichlevel - 1 < levelUnlock, so a value of 3 allows levels 1 to 3. A level
	// purchase or debug mode lifts the limit.
	if(Globals.debug || purchasedLevels != 0 || (carsel.whichlevel-1 < levelUnlock)){
		Rect raceGUIrect = raceTexture.GetScreenRect();
			if(GUI.Button(raceGUIrect, raceTexture.texture))
			{
				load.whichlevel = carsel.whichlevel;
				// load.start is the trigger; whichlevel must be assigned first so the loader reads
				// the chosen level.
				load.start = true;
				levelselection = false;
				carsel.setLoading();
			}
	 }

	// The Buy button hides once the purchase flag is set. The lite build sells a different product
	// id from the full build, but both unlock the same flag.
	if(purchasedLevels == 0){
	Rect buyGUIrect = buyTexture.GetScreenRect();
		if(GUI.Button(buyGUIrect, buyTexture.texture))
		{
			print("Purchasing all levels");

			if(isLiteVersion){
				Debug.Log("DEBUG android IAB purchase alllevels");
				IABAndroid.purchaseProduct("alllevels");
			}
			else
			{
				Debug.Log("DEBUG android IAB purchase alllevelsfull");
				IABAndroid.purchaseProduct("alllevelsfull");
			}
		}
	}

	//GUI MENU RECT FOR MAIN MENU BUTTON
	Rect mainMenuRect = mainMenuTexture.GetScreenRect();
	   if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
	   {
			carsel.setmainmenu();
			maindisplay = true;
			levelselection = false;
	   }
	}//level selection

	/// <summary>
	/// Bike chooser: Back and Next, by button or by swipe, change carsel.whichcar, and Select Level
	/// is offered only when the shown bike is unlocked.
	/// </summary>
	public void selection() {

	//GUI MENU RECT FOR BACK BUTTON
	Rect backGUIrect = backTexture.GetScreenRect();

	   if(GUI.Button(backGUIrect, backTexture.texture) || GetSwipe("Back"))
	   {
			carsel.whichcar = carsel.whichcar - 1;
			carsel.carselections();
	   }

	//GUI MENU RECT FOR NEXT BUTTON
	Rect nextGUIrect = nextTexture.GetScreenRect();

	   if(GUI.Button(nextGUIrect, nextTexture.texture) || GetSwipe("Next"))
	   {
			carsel.whichcar = carsel.whichcar + 1;
			carsel.carselections();
	   }

	// Assumes whichcar stays in 1 to bikeUnlockXP.Length. With thresholds {0, 500} and whichcar 2,
	// the player needs 500 XP.
	int currentBikeUnlockXP = bikeUnlockXP[carsel.whichcar-1]; //This is the unlock XP value for the currently shown bike
	int purchasedBikes = PlayerPrefs.GetInt("PurchasedBikes", 0); //used to determine if the user has unlocked all Bikes

	// Unlocked by debug mode, by the all-bikes purchase, or by reaching the threshold.
	if(Globals.debug || purchasedBikes != 0 || PlayerPrefs.GetInt("Player XP") >= currentBikeUnlockXP){
		//GUI MENU RECT FOR SELECT LEVEL BUTTON
		Rect selectLevelGUIrect = selectLevelTexture.GetScreenRect();
	   	if(GUI.Button(selectLevelGUIrect, selectLevelTexture.texture))
	   	{
			// Level selection always opens at level 1.
			carsel.whichlevel = 1;
			carsel.levelselections();
			levelselection = true;
			this.carselection = false;
			// Saved so the chosen bike is kept in PlayerPrefs after this menu closes.
			PlayerPrefs.SetInt("selectedCar",carsel.whichcar);
	   	}
	}

	if(purchasedBikes == 0){
		Rect buyGUIrect = buyTexture.GetScreenRect();
			if(GUI.Button(buyGUIrect, buyTexture.texture))
			{
				print("Purchasing all bikes");

				if(isLiteVersion){
					Debug.Log("DEBUG android IAB purchase allbikes");
					IABAndroid.purchaseProduct("allbikes");
				}
				else
				{
					Debug.Log("DEBUG android IAB purchase allbikesfull");
					IABAndroid.purchaseProduct("allbikesfull");
				}

			}
	}

	//GUI MENU RECT FOR MAIN MENU BUTTON
	Rect mainMenuRect = mainMenuTexture.GetScreenRect();

	   if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
	   {
			carsel.setmainmenu();
			maindisplay = true;
			this.carselection = false;
	   }
	}//carselection

	/// <summary>
	/// Shows the help pages as static labels; Main Menu clears helpdisplay, which returns to the
	/// other-options list.
	/// </summary>
	public void help()
	{
		for(int i=0; i < helpTextures.Length; i++)
		{
			GUITexture helpTexture = helpTextures[i];
			Rect helpGUIRect = helpTexture.GetScreenRect();
			GUI.Label(helpGUIRect, helpTexture.texture);
		}

		//GUI MENU RECT FOR MAIN MENU BUTTON
		Rect mainMenuRect = mainMenuTexture.GetScreenRect();
	   	if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
	   	{
			helpdisplay = false;
		}
	}//help

	public void credits()
	{
		Rect creditsMenuGUIrect = creditsMenuTexture.GetScreenRect();
		GUI.Label(creditsMenuGUIrect, creditsMenuTexture.texture);

		//GUI MENU RECT FOR MAIN MENU BUTTON
		Rect mainMenuRect = mainMenuTexture.GetScreenRect();
	   	if(GUI.Button(mainMenuRect, mainMenuTexture.texture))
	   	{
			creditsDisplay = false;
		}
	}

	public void shareMenuAndroid()
	{
		// Shows two views. Before a post it offers login, logout, post and back; once a post
		// dialog has been opened it shows a confirmation until that is dismissed.
		if(!postedMessage)
		{
			if(GUI.Button(loginButtonRect, loginButtonTexture.texture))
			{
				FacebookAndroid.showLoginDialog();
			}

			if(GUI.Button(logoutButtonRect, logoutButtonTexture.texture))
			{
				FacebookAndroid.logout();
			}

			if(GUI.Button(postButtonRect, postButtonTexture.texture))
			{
				FacebookAndroid.showPostMessageDialogWithOptions(linkURL, postTitle, pictureURL, postCaption);
				// Set as soon as the dialog is shown, whatever the user then does in it.
				postedMessage = true;
			}

			//GUI MENU RECT FOR Mainmenu
			if(GUI.Button(backButtonRect, backButtonTexture.texture))
			{
				// otherOptionsDisplay is already true here; clearing shareDisplay is what brings
				// back the options list.
				otherOptionsDisplay = true;
				shareDisplay = false;
			}
		}
		else
		{
			GUI.Box(confirmLabelRect, confirmLabelTexture.texture);
			if(GUI.Button(confirmButtonRect, confirmButtonTexture.texture))
			{
				otherOptionsDisplay = true;
				shareDisplay = false;
				// Clearing the flag lets the next visit to this screen start at the login and post
				// buttons again.
				postedMessage = false;
			}
		}
	}

	/// <summary>
	/// Each quality button applies the level at once and saves 3, 2 or 1, which Start maps back to
	/// the same levels on the next launch.
	/// </summary>
	public void options()
	{

	Rect highQualityGUIrect = highQualityTexture.GetScreenRect();
		if(GUI.Button(highQualityGUIrect, highQualityTexture.texture))
		{
			QualitySettings.currentLevel = QualityLevel.Beautiful;
			PlayerPrefs.SetInt("Quality", 3);
			optiondisplay = false;
		}

	Rect mediumQualityGUIrect = mediumQualityTexture.GetScreenRect();
		if(GUI.Button(mediumQualityGUIrect, mediumQualityTexture.texture))
		{
			QualitySettings.currentLevel = QualityLevel.Good;
			PlayerPrefs.SetInt("Quality", 2);
			optiondisplay = false;
		}

	Rect lowQualityGUIrect = lowQualityTexture.GetScreenRect();
		if(GUI.Button(lowQualityGUIrect, lowQualityTexture.texture))
		{
			QualitySettings.currentLevel = QualityLevel.Fastest;
			PlayerPrefs.SetInt("Quality", 1);
			optiondisplay = false;
		}

	Rect mainMenuGUIrect = mainMenuTexture.GetScreenRect();
	   	if(GUI.Button(mainMenuGUIrect, mainMenuTexture.texture))
	   		optiondisplay = false;

	}//options

	/// <summary>
	/// Turns on or off the GUITextures of one screen, picked by id. Ids that match no state do
	/// nothing.
	/// </summary>
	public void EnableGUITextures(int state, bool enable)
	{
		if(state == mainState)
		{
			playGameTexture.enabled = enable;
			optionsTexture.enabled = enable;
			helpTexture.enabled = enable;
			if(shareTexture) shareTexture.enabled = enable;
			if(achievementsTexture) achievementsTexture.enabled = enable;
		}
		else if(state == optionsState)
		{
			highQualityTexture.enabled = enable;
			mediumQualityTexture.enabled = enable;
			lowQualityTexture.enabled = enable;
			mainMenuTexture.enabled = enable;
		}
		else if(state == helpState)
		{
			mainMenuTexture.enabled = enable;
			for(int i=0; i < helpTextures.Length; i++)
			{
				GUITexture helpTex = helpTextures[i];
				helpTex.enabled = enable;
			}
		}
		else if(state == bikeSelectState)
		{
			backTexture.enabled = enable;
			nextTexture.enabled = enable;
			selectLevelTexture.enabled = enable;
			mainMenuTexture.enabled = enable;
		}
		else if(state == levelSelectState)
		{
			levelSelectTitleTexture.enabled = enable;
			backTexture.enabled = enable;
			nextTexture.enabled = enable;
			raceTexture.enabled = enable;
			mainMenuTexture.enabled = enable;
		}
	}

	public bool GetSwipe(string dir) {
	    // With no touches, the latch resets so the next drag can swipe again.
	    if ( Input.touchCount > 0 ) {
	    	if ( Input.GetTouch( 0 ).phase == TouchPhase.Moved && !swiped ) {

	    		// Uses the squared length so no square root is needed. With swipeDistance 1, a
	    		// move longer than 1 pixel in one frame counts.
	    		float swipeD = Input.GetTouch( 0 ).deltaPosition.sqrMagnitude;

	    		if (swipeD > swipeDistance * swipeDistance) {
	    			// A leftward drag (negative x) means Next and a rightward drag means Back.
	    			// Only the first touch is checked.
	    			if ( dir == "Next" && Input.GetTouch( 0 ).deltaPosition.x < 0) {
	    				swiped = true;
	    				return true;
	    			}
	    			if ( dir == "Back" && Input.GetTouch( 0 ).deltaPosition.x > 0 ) {
	    				swiped = true;
	    				return true;
	    			}
	    		}
	    	}
	    }
	    else swiped = false;
	    return false;
	}

	public void Main() {
	}//Main function

} // Class
