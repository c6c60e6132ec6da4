/*
 * Scales a GUITexture health bar to the screen width once at start, then shows a health level by
 * swapping in the texture at that index.
 */
using UnityEngine;

[System.Serializable]

public class ACHealthBar : MonoBehaviour {
	public Texture[] healthBarTex;
	
	private GUITexture healthBar = null;
	
	// Use this for initialization
	public virtual void Start () {
		healthBar = GetComponent(typeof(GUITexture)) as GUITexture;
		
		// The bar is scaled against a 960-pixel-wide layout; at 1920 wide the factor is 2.
		var sFactorW = Screen.width / 960.0f;
		var nW = healthBar.pixelInset.width * sFactorW;
		// Rect is a struct, so it is copied, changed and assigned back.
		var nR = healthBar.pixelInset;
		nR.width = nW;
		healthBar.pixelInset = nR;
		
		var nH = healthBar.pixelInset.height * sFactorW;
		var nR2 = healthBar.pixelInset;
		nR2.height = nH;
		healthBar.pixelInset = nR2;
		
		var sFactorX = healthBar.pixelInset.x * sFactorW;
		var nR3 = healthBar.pixelInset;
		nR3.x = sFactorX;
		healthBar.pixelInset = nR3;
		
		var sFactorY = healthBar.pixelInset.y * sFactorW;
		var nR4 = healthBar.pixelInset;
		nR4.y = sFactorY;
		healthBar.pixelInset = nR4;
	}
	
		
	public virtual void SetHealth(int health) {
		// Health past the end uses the last texture: with 5 textures, health 9 shows index 4.
		if(health >= healthBarTex.Length)
			health = healthBarTex.Length-1;
		
		healthBar.texture = healthBarTex[health];
	}
}
