/*
 * Draws the score, checkpoint time and race place from the level control's ranking on each GUI
 * pass. It scales by the screen width against a 960-wide layout. Start must find ranking and
 * compute the scale before OnGUI can draw.
 */
using UnityEngine;

[System.Serializable]

public class ACGameTextHUD : MonoBehaviour {
	public GUIStyle hudStyle;
	 
        private float nativeHorizontal  =960;
        private float nativeVertical =640;
     
        // Actual dimensions
        private float actualHorizontal;
       
        // Calced ratio
        private float guiRatio;
        // The Vector3 which gets multiplied against the matrix.
        private Vector3 GUIsF = Vector3.zero;
      
        private Rect scoreRect;
        private Rect positionRect;
        private Rect checkPointRect;
        private ranking rankScript;
 
 
	 // Tries to create a Unity type matrix to use for automatic scaling.
        public virtual void InitializeScreenMatrix () {
                actualHorizontal = Screen.width;
                // At 1920 wide the ratio is 2, and every label draws at double size.
                guiRatio = actualHorizontal / nativeHorizontal;
                GUIsF = new Vector3 (guiRatio, guiRatio, 1); 
        }
 public virtual void Start () {
	
		rankScript = GameObject.Find("LevelControl").GetComponent(typeof(ranking)) as ranking;

            InitializeScreenMatrix();
        }
	
 
        public virtual void OnGUI () {
        
		    // Label x values count from the screen centre less 140 scaled pixels. At 960 wide that
		    // origin is x 340, so the score at -320 lands at x 20.
		    GUI.matrix = Matrix4x4.TRS (new Vector3(Screen.width/2-140*GUIsF.x,GUIsF.y, 0), Quaternion.identity, GUIsF);
                
                GUI.Label(new Rect (-320, 2, 200, 80),"SCORE "+rankScript.playerScore, hudStyle);
			
		GUI.Label(new Rect (120, 2, 200, 80),Mathf.Floor(rankScript.m_fCheckpointTime).ToString(), hudStyle);
                // The place is shown only once ranking has found the player's checkpoints.
                if (rankScript.carp) GUI.Label(new Rect (425, 2, 200, 80),"POSITION "+rankScript.carp.posi.ToString()+"/"+rankScript.arrayLen.ToString(), hudStyle);
    

     }
}
