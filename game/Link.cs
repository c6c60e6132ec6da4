/*
 * Holds a GUI texture together with a URL.
 */
using UnityEngine;

[System.Serializable]
public class Link {

	public GUITexture guiTexture;
	public string url;

}
