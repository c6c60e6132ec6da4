/*
 * Runs a racing scene's pause overlay, race-finished screen and game-over screen with
 * immediate-mode GUI. Each frame, Update finds the player car, detects the finishing lap, toggles
 * pause from input, scales time and the physics step, counts down a death timer and performs any
 * queued level load. OnGUI then draws whichever screen the flags select. Score, high score and
 * experience come from the level's ranking component plus a placement bonus, and are stored in
 * PlayerPrefs.
 */
using System;
using UnityEngine;

[Serializable]
public class pauseMenu : MonoBehaviour {

/// <summary>
/// When true, Update freezes time every frame and OnGUI draws the pause buttons.
/// </summary>
public bool display;
public  GUISkin s1;

public  Texture blackTexture;

public  GameObject playerCar;

public  playerCheckpoints  carp;

public  bool leaveTimeScaleAlone;

/// <summary>
/// The race ends when GetLap returns this plus one; with 3, a return of 4 triggers onRaceOver.
/// </summary>
public  int lapCount = 3;

[NonSerialized]
public static int steer = 10;

private  bool controldisplay;

private  bool changedscore;

/// <summary>
/// Seconds between OnPlayerDeath and OnGameOver.
/// </summary>
public  float deathTime = 5f;

public  GUITexture resumeGameTexture;
public GUITexture restartGameTexture;
public GUITexture mainMenuTexture;

public  Rect raceFinishedTextRect = new Rect(160,120,600,80);
/// <summary>
/// These rects live in the space set by GUI.matrix, whose x origin is 140 scaled units left of
/// screen centre, so negative x draws further left.
/// </summary>
public  Rect gameOverTextRect = new Rect(-300,120,600,80);
public  Rect scoreTextRect = new Rect(-300,160,600,80);
public  Rect highScoreTextRect = new Rect(-300,200,600,80);
public  Rect experienceTextRect = new Rect(-300,240,600,80);
public  Rect highScoreNotificationTextRect = new Rect(-300,280,600,80);
public  Rect bikeUnlockNotificationTextRect = new Rect(-300,320,600,80);
public  Rect levelUnlockNotificationTextRect = new Rect(-300,360,600,80);
public  int firstPlacePoints = 2000;
public  int secondPlacePoints = 1000;

/// <summary>
/// fixedDeltaTime is always set to this times timeScale, so physics slows with time; at the 0.05
/// end-screen rate the step becomes 0.001.
/// </summary>
public  float physicsTimeStep = 0.02f;

private  bool m_bDisplayGameOver;
private  bool m_bUpdateStatistics;
/// <summary>
/// Read once in Awake, so the end screens compare against the value from scene start, not one saved
/// since.
/// </summary>
private  int m_iHighScore;
private  int m_iPreviousExperience;

public  bool displayRaceOVer;
/// <summary>
/// Zero means no countdown is running.
/// </summary>
private  float curDeathTime;
private  ACInput input;

private  Matrix4x4 screenMatrix;

/// <summary>
/// -1 means no load is queued; Update loads any other index every frame, and nothing here resets
/// it.
/// </summary>
private  int loadLevel = -1;

private  float nativeHorizontal = 960;

private  float nativeVertical = 640;

private  float actualHorizontal;

private  float guiRatio;

private  Vector3 GUIsF = Vector3.zero;

private  GameObject adMobHelper;

private  bool showAdsOnPause;

  public  void initScreenMatrix() {
        float baseWidth = 960f;
        float baseHeight = 640f;
        float scaleX = Screen.width / baseWidth;
        float scaleY = Screen.height / baseHeight;
        Vector3 scale = new Vector3(scaleX, scaleY, 1f);
        screenMatrix = Matrix4x4.Scale(scale);
  }
  
   /// <summary>
   /// Scales from width alone: at 1920 pixels wide guiRatio is 2 on both axes, which keeps the
   /// aspect ratio; screen height is ignored.
   /// </summary>
   public void InitializeScreenMatrix() {
         actualHorizontal = Screen.width;
        guiRatio = actualHorizontal / nativeHorizontal;
        GUIsF = new Vector3(guiRatio,guiRatio,1f);
	}

  public  void Awake () {
        InitializeScreenMatrix();
        adMobHelper = GameObject.Find("AdMobEventListener");
     
      m_iHighScore = PlayerPrefs.GetInt("Player Score");
      m_iPreviousExperience = PlayerPrefs.GetInt("Player XP");
    
      // Throws if no object is tagged "Input", and Update relies on input being set.
      input = GameObject.FindWithTag("Input").GetComponent(typeof(ACInput)) as ACInput;
  }

  public  void Update () {
     // Searches every frame until the car exists; carp is set only when the car is found.
     if (playerCar == null) {
                playerCar = GameObject.FindWithTag("player");
                if (playerCar) carp = playerCar.GetComponentInChildren(typeof(playerCheckpoints)) as playerCheckpoints;
            } else if (carp && !displayRaceOVer && (lapCount == carp.GetLap() - 1)) {
                onRaceOver();
                ranking levelRanking = (ranking)GameObject.FindWithTag("level control").GetComponent(typeof(ranking));
                levelRanking.playFinishAudio();
            }
            
      if (input.GetPause())
        display = !display;

      if (display) {
          // Time nearly stops but does not halt; with the default step, fixedDeltaTime becomes
          // 2e-8.
          Time.timeScale = 0.000001f;
      }else {
          Time.timeScale = 1f;
    }
      // Update rewrites this every frame, and an end screen drawn later in the same frame's OnGUI
      // can override it until the next Update.
      Time.fixedDeltaTime = physicsTimeStep * Time.timeScale;

      if (curDeathTime != 0) {
          // Clamping at zero makes the equality test fire exactly once, on the frame the timer
          // runs out.
          curDeathTime = Mathf.Max(curDeathTime - Time.deltaTime, 0);
          if (curDeathTime == 0)
            OnGameOver();
      }
    
      if (loadLevel > -1)
        Application.LoadLevel(loadLevel);
        
  }

  public  void OnGUI () {
      GUI.skin = s1;
      if (display) {

          GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackTexture);

          // Shifts the origin left of centre and scales uniformly; the y offset equals guiRatio,
          // which is only a small shift.
          GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2 - 140 * GUIsF.x, GUIsF.y, 0), Quaternion.identity, GUIsF);

            // This latch makes showAds run once per pause instead of on every OnGUI pass; only
            // Resume clears it.
            if(!showAdsOnPause){
                showAdsOnPause = true;
                Globals.showAds();
            }
            if(GUI.Button(new Rect(-200,300,200,200), mainMenuTexture.texture)) {
                Time.timeScale = 1;
                Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
                loadLevel = 0;
                Globals.hideAds();
            }

                var resumeFrame = restartGameTexture.GetScreenRect();
                // GetScreenRect measures y from the bottom, while GUI measures y from the top, so
                // the value is flipped here.
                resumeFrame.y = Screen.height - resumeFrame.y - resumeFrame.height;
            if(GUI.Button(new Rect(21,300,200,200), restartGameTexture.texture)) {
                staticscript.goStatic = false;
                loadLevel = Application.loadedLevel;
                Globals.hideAds();
            }

               
                var resumeFrame2 = resumeGameTexture.GetScreenRect();
                resumeFrame2.y = Screen.height - resumeFrame2.y - resumeFrame2.height;
            if(GUI.Button(new Rect(242,300,200,200), resumeGameTexture.texture)) {
                showAdsOnPause = !(showAdsOnPause);
                display = false;
                Globals.hideAds();
            
            }
            
        }
        
        if (controldisplay == true)
          controls();
      
      if (displayRaceOVer == true) {
        display = false;
        raceOver();
      }
      
      if (m_bDisplayGameOver == true) {
          display = false;
        GameOver();
      }
      
  }
  
  /// <summary>
  /// Stops time completely, unlike the pause overlay, and both buttons save the slider value.
  /// </summary>
  public  void controls() {
         Time.timeScale = 0; 
		 Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
        GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackTexture);

       
        GUI.Label(new Rect(280,120,600,80), "Car Steering Sensivity");
        steer = Mathf.RoundToInt(GUI.HorizontalSlider(new Rect(310,180,200,30),steer,0,12));


      
      if(GUI.Button(new Rect(310,260,200,30), "Resume Game")) {
        controldisplay = false;

      PlayerPrefs.SetInt("pauseMenusteer", steer);
      }
      
      if(GUI.Button(new Rect(310,300,200,30), "< BACK")) {
        display = true;
        controldisplay = false;

      PlayerPrefs.SetInt("pauseMenusteer", steer);
      }
       
      
    }

  /// <summary>
  /// Sets both flags; from then on, every OnGUI pass draws GameOver.
  /// </summary>
  public  void OnGameOver () {
    m_bDisplayGameOver = true;
      m_bUpdateStatistics = m_bDisplayGameOver;
     
        Globals.showAds();
       
        MobclixAndroid.displayFullScreenAd();
  }

  /// <summary>
  /// Slows time to 0.05 instead of freezing it.
  /// </summary>
  public  void GameOver () {
    Time.timeScale = 0.05f;
      Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
  
      GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackTexture);

      GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2 - 140 * GUIsF.x, GUIsF.y, 0), Quaternion.identity, GUIsF);
   GUI.Label(new Rect(-300,120,200,80), "GAME OVER");
    var go = GameObject.FindWithTag("level control");
    if (go) {

      var playerscore = (go.GetComponent(typeof(ranking)) as ranking).GetPlayerScore();
      // The experience shown is previous experience plus this score; it is not saved here.
      var pe = m_iPreviousExperience + playerscore;
      GUI.Label(scoreTextRect, "SCORE  " + playerscore);
      GUI.Label(highScoreTextRect, "HIGH SCORE  " + m_iHighScore);
      GUI.Label(experienceTextRect, "EXPERIENCE  " + pe);
    }
    
    if(GUI.Button(new Rect(-200,300,200,200), mainMenuTexture.texture)){
      Time.timeScale = 1;
      Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
      loadLevel = 0;
      Globals.hideAds();
    }
    
    	var resumeFrame = restartGameTexture.GetScreenRect();
resumeFrame.y = Screen.height - resumeFrame.y - resumeFrame.height;
    
    if(GUI.Button(new Rect(242,300,200,200), restartGameTexture.texture)){
      Time.timeScale = 1;
      Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
      loadLevel = Application.loadedLevel;
      Globals.hideAds();
    }
    
    m_bUpdateStatistics = false;
  }

  /// <summary>
  /// Saves results once when the race ends. First place adds 2000 and second adds 1000; a ranking
  /// score of 3500 in first gives 5500. If 5500 beats the stored score it becomes the high score,
  /// and XP becomes previous experience plus 5500.
  /// </summary>
  public  void onRaceOver () {                                                    
    displayRaceOVer = true;
    var go = GameObject.FindWithTag("level control");
    if (go) {
      var raceBonus = 0;
      if (1 == carp.posi) 
        raceBonus += firstPlacePoints;
      else if (2 == carp.posi)
        raceBonus += secondPlacePoints;
      var playerscore = (go.GetComponent(typeof(ranking)) as ranking).GetPlayerScore() + raceBonus;
      var pe = m_iPreviousExperience + playerscore;

      var hs = PlayerPrefs.GetInt("Player Score");
      if (playerscore > hs)
        PlayerPrefs.SetInt("Player Score", playerscore);

      PlayerPrefs.SetInt("Player XP", pe);
      
      var bunlocks = PlayerPrefs.GetInt("Bike unlock count");
      // Looks for a bike-unlock threshold that the previous experience was below and the new
      // experience reaches, checking indices 3 through the stored count.
      for (var i = 3;i <= bunlocks;i++)
        if (m_iPreviousExperience < PlayerPrefs.GetInt("Bike unlock XP " + i) && pe >= PlayerPrefs.GetInt("Bike unlock XP " + i))
          return;
    }
  }

  /// <summary>
  /// Redrawn on every OnGUI pass. It recomputes the same score as onRaceOver and writes the same XP
  /// again each time.
  /// </summary>
  public  void raceOver () {
		Time.timeScale = 0.05f;
        Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
      GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackTexture);
       GUI.matrix = Matrix4x4.TRS(new Vector3(Screen.width/2 - 140 * GUIsF.x, GUIsF.y, 0), Quaternion.identity, GUIsF);

      GUI.Label(new Rect(-300,120,200,80), "Race Finished");
      
    var go = GameObject.FindWithTag("level control");
    if (go) {
      var raceBonus = 0;
      if (1 == carp.posi) 
        raceBonus += firstPlacePoints;
      else if (2 == carp.posi)
        raceBonus += secondPlacePoints;
      var playerscore = (go.GetComponent(typeof(ranking)) as ranking).GetPlayerScore() + raceBonus;
      var pe = m_iPreviousExperience + playerscore;

      var hs = m_iHighScore;
      GUI.Label(scoreTextRect, "SCORE  " + playerscore);
      GUI.Label(highScoreTextRect, "HIGH SCORE  " + m_iHighScore);
      
      // Compares against the high score cached in Awake, so the notice still shows after
      // onRaceOver has saved the new score.
      if (playerscore > hs)
        GUI.Label(highScoreNotificationTextRect, "YOU GOT A HIGH SCORE!");
      
      PlayerPrefs.SetInt("Player XP", pe);
      
      var bunlocks = PlayerPrefs.GetInt("Bike unlock count");
      for (var i = 3;i <= bunlocks;i++)
        if (m_iPreviousExperience < PlayerPrefs.GetInt("Bike unlock XP " + i) && pe >= PlayerPrefs.GetInt("Bike unlock XP " + i)) {
          GUI.Label(bikeUnlockNotificationTextRect, "YOU UNLOCKED A NEW BIKE!");
          break;
        }
        
        // First place stores the next build index as the unlocked level.
        if (carp.posi == 1) {
          PlayerPrefs.SetInt("Level unlock", Application.loadedLevel+1);
          GUI.Label(levelUnlockNotificationTextRect, "YOU UNLOCKED A NEW LEVEL!");
        }
    }
    
    if(GUI.Button(new Rect(21,300,200,200), mainMenuTexture.texture)){
        Time.timeScale = 1;
        Time.fixedDeltaTime = physicsTimeStep*Time.timeScale;
        loadLevel = 0;
    
    }
  }

  /// <summary>
  /// True once either end screen has started.
  /// </summary>
  public  bool IsGameOver (){
    return displayRaceOVer || m_bDisplayGameOver;
  }

  public  void OnPlayerDeath (){
    // A later death restarts the full countdown.
    curDeathTime = deathTime;
  }

  public  bool IsActive () {
    return display;
  }
}
