// Stand-in for the Facebook sign-in plugins (iOS binding and Android): a sign-in service that is not
// rebuilt. Login signs in at once; the rest prints what it is asked.
using System;
using System.Collections;
using UnityEngine;

public static class FacebookBinding
{
	private static bool loggedIn;

	public static void init( string appId )
	{
		Debug.Log( "FacebookBinding.init " + appId );
	}

	/// <summary>
	/// Marks the user logged in at once, with no dialog and no callback, unlike the real plugin,
	/// which opens the Facebook login flow and reports its outcome later.
	/// </summary>
	public static void login()
	{
		loggedIn = true;
		Debug.Log( "FacebookBinding.login: logged in" );
	}

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	public static void logout()
	{
		loggedIn = false;
		Debug.Log( "FacebookBinding.logout: logged out" );
	}

	public static void showPostMessageDialogWithOptions( Hashtable options )
	{
		Debug.Log( "FacebookBinding.showPostMessageDialogWithOptions" );
		ResultLogger.logObject( options );
	}
}


public static class SocialNetworkingManager
{
	public static event Action<object> facebookReceivedCustomRequest;
}


public static class ResultLogger
{
	public static void logObject( object result )
	{
		Debug.Log( "result: " + result );
		if( result is Hashtable )
		{
			foreach( DictionaryEntry entry in (Hashtable)result )
				Debug.Log( "  " + entry.Key + ": " + entry.Value );
		}
		else if( result is ArrayList )
		{
			foreach( var item in (ArrayList)result )
				Debug.Log( "  " + item );
		}
	}
}


public static class FacebookAndroid
{
	public static void init( string appId )
	{
		Debug.Log( "FacebookAndroid.init " + appId );
	}

	public static void showLoginDialog()
	{
		Debug.Log( "FacebookAndroid.showLoginDialog" );
	}

	public static void logout()
	{
		Debug.Log( "FacebookAndroid.logout" );
	}

	public static void showPostMessageDialogWithOptions( string link, string name, string picture, string caption )
	{
		Debug.Log( "FacebookAndroid.showPostMessageDialogWithOptions link: " + link + ", name: " + name + ", picture: " + picture + ", caption: " + caption );
	}
}
