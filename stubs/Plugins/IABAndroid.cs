// Stand-in for the Android in-app billing plugin: a billing service that is not rebuilt. It answers
// unpaid: a purchase fails and a restore finds nothing. Only the tests may set it to paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
	public static event Action<string> purchaseSucceededEvent;

	internal static bool paid;
	private static List<string> purchased = new List<string>();

	public static void init( string publicKey )
	{
		Debug.Log( "IABAndroid.init " + publicKey );
	}

	public static void purchaseProduct( string productId )
	{
		Debug.Log( "IABAndroid.purchaseProduct " + productId );
		if( !paid )
		{
			Debug.Log( "IABAndroid: purchase failed: " + productId );
			return;
		}
		purchased.Add( productId );
		if( purchaseSucceededEvent != null )
			purchaseSucceededEvent( productId );
	}

	public static void restoreTransactions()
	{
		Debug.Log( "IABAndroid.restoreTransactions: " + purchased.Count + " found" );
		if( purchaseSucceededEvent != null )
		{
			foreach( var productId in purchased )
				purchaseSucceededEvent( productId );
		}
	}
}
