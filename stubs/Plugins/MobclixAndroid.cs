// Stand-in for the Mobclix Android ad plugin: an ad service that is not rebuilt. It prints what it
// is asked.
using UnityEngine;

public static class MobclixAndroid
{
	public static void requestFullScreenAd()
	{
		Debug.Log( "MobclixAndroid.requestFullScreenAd" );
	}

	public static void displayFullScreenAd()
	{
		Debug.Log( "MobclixAndroid.displayFullScreenAd" );
	}

	public static void showBanner()
	{
		Debug.Log( "MobclixAndroid.showBanner" );
	}

	public static void hideBanner()
	{
		Debug.Log( "MobclixAndroid.hideBanner" );
	}

	public static void destroyBanner()
	{
		Debug.Log( "MobclixAndroid.destroyBanner" );
	}
}
