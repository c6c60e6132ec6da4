/*
 * Holds static flags shared across scenes, a screen-scaling helper, and wrappers that show or hide
 * Mobclix banner ads.
 */
using System;
using UnityEngine;

[Serializable]
public class Globals : MonoBehaviour
{
	[NonSerialized]
	public static bool debug;

	[NonSerialized]
	public static bool useAdMob = true;

	[NonSerialized]
	public static bool initialisedAdMob;

	[NonSerialized]
	public static string androidDeveloperPortalPublicKey = "YOUR_ANDROID_LICENSE_PUBLIC_KEY";

	public static float getResolutionMultiplier()
	{
		float widthRatio = Screen.width / 960f;
		float heightRatio = Screen.height / 640f;
		// Returns the smaller of the two ratios so content sized for a 960x640 reference fits on
		// both axes; 1920x1080 gives 2.0 and 1.6875, so 1.6875.
		return (!(widthRatio < heightRatio)) ? heightRatio : widthRatio;
	}

	public static void initialiseMobclix()
	{
	}

	public static void showAds()
	{
		MobclixAndroid.showBanner();
	}

	public static void hideAds()
	{
		MobclixAndroid.hideBanner();
	}

	public virtual void Main()
	{
	}

	public Globals() :
	base()
	{
	}
}
