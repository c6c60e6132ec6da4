/*
 * Wraps a JSON-over-HTTP REST service for sessions, the store catalog, item and purchase tracking,
 * and per-user login, data and balances, reached through a lazily created singleton. Every public
 * request method builds a Hashtable body and hands it to _send, which starts the send coroutine on
 * the base class's surrogateMonobehaviour. The coroutine posts the JSON, decodes the reply and
 * passes it to a callback that maps it onto the nested data classes. Two pieces of shared state
 * link the calls: createSession stores a session id that send then adds to every later body, and a
 * user login stores an auth token that _send attaches to paths containing "/User/". A typical
 * order is createSession, then getHmacAppUser or getFacebookAppUser, then the matching login, then
 * user calls, with endSession last.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Security.Cryptography;
using Prime31;
using System.Reflection;
using System.Collections.Generic;


/// <summary>
/// _baseUrl, surrogateMonobehaviour and debugRequests are not declared in this class and come from
/// the P31RestKit base.
/// </summary>
public class GamesPlatform : P31RestKit
{
	#region Class Definitions
	#region Value Convertors
	/// <summary>
	/// Converts between DateTime and the service's "/Date(milliseconds)/" string form, which every
	/// date field and date-valued body entry here uses.
	/// </summary>
	public static class ValueConvertors
	{
		/// <summary>
		/// Strips the six-character prefix and the two-character suffix, then drops the last three
		/// digits, so milliseconds are truncated rather than rounded. Example: "/Date(1500)/"
		/// becomes "1500", then "1", giving 1970-01-01 00:00:01 UTC. Null in gives null out. A
		/// string too short for the removals makes Remove throw, and a remainder that is not a
		/// number makes double.Parse throw.
		/// </summary>
		public static DateTime? dateConvertor( string dateString )
		{
			if( dateString == null )
				return null;

			dateString = dateString.Remove( 0, 6 );
			dateString = dateString.Remove( ( dateString.Length - 2 ), 2 );
			dateString = dateString.Remove( ( dateString.Length - 3 ), 3 );

			var dateDouble = double.Parse( dateString );
			return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddSeconds( dateDouble );
		}


		/// <summary>
		/// Example: 1970-01-01 00:00:02 UTC gives "/Date(2000)/". A round trip through
		/// dateConvertor keeps whole seconds only.
		/// </summary>
		public static string toW3iJsonString( DateTime dt )
		{
			return string.Format( "/Date({0})/", toEpochTime( dt ) );
		}


		/// <summary>
		/// Dates before the epoch give negative values. A DateTime of Unspecified kind is treated
		/// as local by ToUniversalTime.
		/// </summary>
		public static long toEpochTime( DateTime self )
		{
			var baseDate = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
			// A local time is turned into UTC first. Convert.ToInt64 rounds to the nearest
			// millisecond, so 1970-01-01 00:00:01.5 UTC gives 1500.
			return Convert.ToInt64( ( self.ToUniversalTime() - baseDate ).TotalMilliseconds );
		}
	}
	#endregion


	#region Base Classes
	/// <summary>
	/// Base of the data classes. Each field tagged with P31DeserializeableFieldAttribute carries
	/// the JSON key it pairs with, and the library's toClass, toList and toHashtable helpers use
	/// these tags.
	/// </summary>
	public abstract class Deserializeable
	{
		protected Deserializeable()
		{}


		/// <summary>
		/// Reflection sees public fields only, so private backing fields such as typeInt or the
		/// date strings, and therefore the enum and date properties built on them, never appear.
		/// Output looks like "&lt;GamesPlatform+CurrencyDCv1&gt;: id: 3, displayName: Gold", with
		/// the trailing ", " removed. If there are no public fields, the Remove strips the ": "
		/// after the type name instead.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendFormat( "<{0}>: ", this.GetType().ToString() );

			var fields = this.GetType().GetFields();
			for( int i = 0; i < fields.Length; i++ )
				sb.AppendFormat( "{0}: {1}, ", fields[i].Name, fields[i].GetValue( this ) );

			sb.Remove( sb.Length - 2, 2 );

			return sb.ToString();
		}
	}


	/// <summary>
	/// Adds no members. Request classes such as LoginHMACRequestDCv1 are also sent through
	/// toHashtable while deriving straight from Deserializeable.
	/// </summary>
	public abstract class Serializeable : Deserializeable
	{
		protected Serializeable()
		{}
	}
	#endregion


	#region Base Concrete Classes
	/// <summary>
	/// One entry from a response's "Violations" array; send fills lastViolations with these.
	/// </summary>
	public class ViolationDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "Entity" )]
		public string entity;
		
		/// <summary>
		/// Kept as the raw int. The type property casts it, and an int with no matching member
		/// still casts without error, yielding an unnamed ViolationType value.
		/// </summary>
		[P31DeserializeableFieldAttribute( "Type" )]
		private int typeInt;
		public ViolationType type { get { return (ViolationType)typeInt; } }

		[P31DeserializeableFieldAttribute( "Message" )]
		public string message;
	}


	/// <summary>
	/// Items and ChildCategories nest recursively, so a single getStoreTree or getCategoryTree
	/// reply carries a whole subtree.
	/// </summary>
	public class CategoryDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "Id" )]
		public int id;
		
		[P31DeserializeableFieldAttribute( "Type" )]
		private int typeInt;
		public CategoryType type { get { return (CategoryType)typeInt; } }

		[P31DeserializeableFieldAttribute( "DisplayName" )]
		public string displayName;
		
		[P31DeserializeableFieldAttribute( "StoreImageUrl" )]
		public string imageUrl;
		
		[P31DeserializeableFieldAttribute( "RootType" )]
		private int rootTypeInt;
		public RootCategoryType rootType { get { return (RootCategoryType)rootTypeInt; } }

		[P31DeserializeableFieldAttribute( "Items", typeof( ItemDCv1 ), true )]
		public List<ItemDCv1> items;
		
		[P31DeserializeableFieldAttribute( "ChildCategories", typeof( CategoryDCv1 ), true )]
		public List<CategoryDCv1> childCategories;
	}


	/// <summary>
	/// The start and expiration times stay as raw strings and are parsed on every property read, so
	/// a malformed string throws when the property is read, not when the item is built.
	/// </summary>
	public class ItemDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "Id" )]
		public int id;
		
		[P31DeserializeableFieldAttribute( "Type" )]
		private int typeInt;
		public ItemType type { get { return (ItemType)typeInt; } }

		[P31DeserializeableFieldAttribute( "ITunesProductId" )]
		public string iTunesProductId;
		
		[P31DeserializeableFieldAttribute( "AndroidProductId" )]
		public string androidProductId;

		[P31DeserializeableFieldAttribute( "DisplayName" )]
		public string displayName;
		
		[P31DeserializeableFieldAttribute( "StoreImageUrl" )]
		public string imageUrl;
		
		[P31DeserializeableFieldAttribute( "StartTimeUTC" )]
		private string startTimeString;
		public DateTime? startTime { get { return ValueConvertors.dateConvertor( startTimeString ); } }

		[P31DeserializeableFieldAttribute( "ExpirationTimeUTC" )]
		private string expirationTimeString;
		public DateTime? expirationTime { get { return ValueConvertors.dateConvertor( expirationTimeString ); } }

		[P31DeserializeableFieldAttribute( "Attributes", typeof( AttributeDCv1 ), true )]
		public List<AttributeDCv1> attributes;

		[P31DeserializeableFieldAttribute( "Description" )]
		public string description;
	}


	/// <summary>
	/// One currency amount attached to a custom item validation or purchase.
	/// </summary>
	public class ItemPurchaseCurrencyDCv1 : Serializeable
	{
		[P31DeserializeableFieldAttribute( "Id" )]
		public long id;
		
		[P31DeserializeableFieldAttribute( "Value" )]
		public decimal value;
	}


	/// <summary>
	/// Item reference sent by validateItemForPurchase and trackItemPurchase; subclasses add
	/// store-specific details.
	/// </summary>
	public class ItemPurchaseDCv1 : Serializeable
	{
		[P31DeserializeableFieldAttribute( "ItemId" )]
		public long itemId;
		
		[P31DeserializeableFieldAttribute( "Quantity" )]
		public long quantity;
	}


	public class CustomItemValidationDCv1 : ItemPurchaseDCv1
	{
		/// <summary>
		/// Type hint sent with the body, filled in by the constructor.
		/// </summary>
		[P31DeserializeableFieldAttribute( "__type" )]
		protected string _type;
		
		/// <summary>
		/// Starts empty so callers can Add currencies without a null check.
		/// </summary>
		[P31DeserializeableFieldAttribute( "Currencies", typeof( ItemPurchaseCurrencyDCv1 ), true )]
		public List<ItemPurchaseCurrencyDCv1> currencies = new List<ItemPurchaseCurrencyDCv1>();


		public CustomItemValidationDCv1() : base()
		{
			// GetType() is the runtime type, so a CustomItemPurchaseDCv1 sends its own class name
			// joined to the fixed suffix, not the name of this class.
			_type = this.GetType().Name + ":http://w3i.com/GamesPlatform/2011/02";
		}
	}

	/// <summary>
	/// Adds no fields; on the wire it differs only by its own class name in _type, which the base
	/// constructor sets.
	/// </summary>
	public class CustomItemPurchaseDCv1 : CustomItemValidationDCv1
	{
		public CustomItemPurchaseDCv1() : base()
		{}
	}


	public class InAppPurchaseItemValidationDCv1 : ItemPurchaseDCv1
	{
		[P31DeserializeableFieldAttribute( "ITunesProductId" )]
		public string iTunesProductId;
		
		[P31DeserializeableFieldAttribute( "CostPerItem" )]
		public decimal costPerItem;
		
		[P31DeserializeableFieldAttribute( "CurrencyLocale" )]
		public string currencyLocale;
		
		[P31DeserializeableFieldAttribute( "ITunesTransactionId" )]
		public string iTunesTransactionId;
		
		[P31DeserializeableFieldAttribute( "ITunesTransactionDate" )]
		private string transactionDateString;

		/// <summary>
		/// The getter parses the stored string on each read and keeps whole seconds only.
		/// </summary>
		public DateTime? iTunesTransactionDate
		{
			get { return ValueConvertors.dateConvertor( transactionDateString ); }
			// Assigning null throws InvalidOperationException from the (DateTime) cast, so only
			// real dates can be set.
			set { transactionDateString = ValueConvertors.toW3iJsonString( (DateTime)value ); }
		}

		[P31DeserializeableFieldAttribute( "ReceiptData" )]
		public string receiptData;
	}


	/// <summary>
	/// Holds one item under "ItemValidation". validateItemForPurchase builds the same key directly
	/// in a Hashtable.
	/// </summary>
	public class ValidateItemForPurchaseRequestDCv1
	{		
		[P31DeserializeableFieldAttribute( "ItemValidation", typeof( ItemPurchaseDCv1 ) )]
		public ItemPurchaseDCv1 itemValidation;
	}


	public class InAppPurchaseItemPurchaseDCv1 : InAppPurchaseItemValidationDCv1
	{
		public InAppPurchaseItemPurchaseDCv1() : base()
		{}
	}


	/// <summary>
	/// Unlike the other date fields in this file, purchaseTime is a plain DateTime rather than a
	/// string behind a converting property.
	/// </summary>
	public class InAppPurchaseItemPurchaseAndroidDCv1 : ItemPurchaseDCv1
	{
		[P31DeserializeableFieldAttribute( "OrderId" )]
		public string orderId;
		
		[P31DeserializeableFieldAttribute( "PackageName" )]
		public string packageName;
		
		[P31DeserializeableFieldAttribute( "PurchaseTime" )]
		public DateTime purchaseTime;
		
		[P31DeserializeableFieldAttribute( "DeveloperPayload" )]
		public string developerPayload;
		
		[P31DeserializeableFieldAttribute( "CostPerItem" )]
		public decimal costPerItem;
		
		[P31DeserializeableFieldAttribute( "CurrencyLocale" )]
		public string currencyLocale;
	}


	public class AttributeDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "Id" )]
		public long id;
		
		[P31DeserializeableFieldAttribute( "ItemId" )]
		public long itemId;
		
		[P31DeserializeableFieldAttribute( "Name" )]
		public string name;
		
		/// <summary>
		/// Public here, unlike the private typeInt fields of the other classes, so it also shows up
		/// in ToString.
		/// </summary>
		[P31DeserializeableFieldAttribute( "Type" )]
		public int typeInt;
		public AttributeType type { get { return (AttributeType)typeInt; } }

		[P31DeserializeableFieldAttribute( "Value" )]
		public string value;
		
		[P31DeserializeableFieldAttribute( "DisplayName" )]
		public string displayName;
		
		[P31DeserializeableFieldAttribute( "DisplayInItemSummary" )]
		public bool displayInItemSummary;
		
		[P31DeserializeableFieldAttribute( "DisplayInItemDetails" )]
		public bool displayInItemDetails;
		
		[P31DeserializeableFieldAttribute( "IsDefaultCurrencyForAction" )]
		public bool isDefaultCurrencyForAction;

		[P31DeserializeableFieldAttribute( "Currencies", typeof( CurrencyDCv1 ), true )]
		public List<CurrencyDCv1> currencies;
	}


	public class CurrencyDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "Id" )]
		public long id;
		
		[P31DeserializeableFieldAttribute( "DisplayName" )]
		public string displayName;
		
		[P31DeserializeableFieldAttribute( "AlternateId" )]
		public string alternateId;
		
		[P31DeserializeableFieldAttribute( "IsActive" )]
		public bool isActive;
	}


	/// <summary>
	/// Returned in a list by getCurrencyAdjustments.
	/// </summary>
	public class CurrencyAdjustmentDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "CurrencyId" )]
		public long currencyId;
		
		[P31DeserializeableFieldAttribute( "AlternateCurrencyId" )]
		public string alternateCurrencyId;
		
		[P31DeserializeableFieldAttribute( "Amount" )]
		public decimal amount;
	}


	public class ItemViewDCv1 : Deserializeable
	{}


	public class AppUserDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "AppUserId" )]
		public long appUserId;
	}


	/// <summary>
	/// The loginType property writes straight through to the tagged int, so setting
	/// LoginType.Facebook sends 2. _type comes from the runtime name, so each subclass sends its
	/// own class name.
	/// </summary>
	public class CreateAppUserHMACRequestDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "__type" )]
		protected string _type;

		[P31DeserializeableFieldAttribute( "LoginType" )]
		protected int typeInt;
		public LoginType loginType { get { return (LoginType)typeInt; } set { typeInt = (int)value; } }


		public CreateAppUserHMACRequestDCv1() : base()
		{
			_type = this.GetType().Name + ":http://w3i.com/GamesPlatform/2012/02";
		}
	}


	public class CreateAppUserFacebookRequestDCv1 : CreateAppUserHMACRequestDCv1
	{
		[P31DeserializeableFieldAttribute( "AccessToken" )]
		public string accessToken;
	}


	public class CreateAppUserFacebookResultDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "AppUser", typeof( AppUserDCv1 ) )]
		public AppUserDCv1 appUser;
	}


	/// <summary>
	/// Adds the private key that getHmacAppUserLogin later decodes as base64 to sign its login
	/// token.
	/// </summary>
	public class CreateAppUserHMACResultDCv1 : CreateAppUserFacebookResultDCv1
	{
		[P31DeserializeableFieldAttribute( "HMACPrivateKey" )]
		public string HMACPrivateKey;
	}


	/// <summary>
	/// Adds nothing; its distinct class name goes into _type.
	/// </summary>
	public class LoginFacebookRequestDCv1 : CreateAppUserFacebookRequestDCv1
	{}


	public class LoginHMACRequestDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "__type" )]
		protected string _type;
		
		[P31DeserializeableFieldAttribute( "UserId" )]
		public long userId;
		
		[P31DeserializeableFieldAttribute( "TimeStampUTC" )]
		private string timeStampString;
		/// <summary>
		/// The setter throws on null, like the other date setters here. getHmacAppUserLogin sets it
		/// from the same instant it signs.
		/// </summary>
		public DateTime? timeStampUTC { get { return ValueConvertors.dateConvertor( timeStampString ); } set { timeStampString = ValueConvertors.toW3iJsonString( (DateTime)value ); } }
		
		[P31DeserializeableFieldAttribute( "LoginType" )]
		private int loginType = (int)LoginType.HMAC;


		public LoginHMACRequestDCv1() : base()
		{
			_type = this.GetType().Name + ":http://w3i.com/GamesPlatform/2012/02";
		}
	}


	/// <summary>
	/// Both login methods store authToken as the user session token.
	/// </summary>
	public class LoginResultsDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "UserId" )]
		public long userId;
		
		[P31DeserializeableFieldAttribute( "AuthToken" )]
		public string authToken;
		
		[P31DeserializeableFieldAttribute( "ActiveSessionId" )]
		public string activeSessionId;
	}


	public class BalanceChangeDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "AppUserId" )]
		public long appUserId;
		
		[P31DeserializeableFieldAttribute( "Amount" )]
		public decimal amount;
		
		[P31DeserializeableFieldAttribute( "Description" )]
		public string description;
		
		[P31DeserializeableFieldAttribute( "CurrencyId" )]
		public long currencyId;
	}


	public class AppUserBalanceUpdateRequestDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "UserId" )]
		public long userId;
		
		[P31DeserializeableFieldAttribute( "ReportedBalance" )]
		public decimal reportedBalance;
		
		[P31DeserializeableFieldAttribute( "UpdatedTimeUTC" )]
		private string updatedTimeString;
		public DateTime? updatedTimeUTC { get { return ValueConvertors.dateConvertor( updatedTimeString ); } set { updatedTimeString = ValueConvertors.toW3iJsonString( (DateTime)value ); } }

		/// <summary>
		/// The list is sent under the key "BalanceChangeDCv1" and starts empty.
		/// </summary>
		[P31DeserializeableFieldAttribute( "BalanceChangeDCv1", typeof( BalanceChangeDCv1 ), true )]
		public List<BalanceChangeDCv1> balanceChangeList = new List<BalanceChangeDCv1>();
	}


	public class AppUserBalanceDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "CurrencyId" )]
		public long currencyId;
		
		[P31DeserializeableFieldAttribute( "CurrentBalance" )]
		public decimal currentBalance;
		
		[P31DeserializeableFieldAttribute( "ReportedUpdateTimeUTC" )]
		private string reportedUpdateTimeString;
		/// <summary>
		/// The setter throws on null; the getter keeps whole seconds only.
		/// </summary>
		public DateTime? reportedUpdateTimeUTC { get { return ValueConvertors.dateConvertor( reportedUpdateTimeString ); } set { reportedUpdateTimeString = ValueConvertors.toW3iJsonString( (DateTime)value ); } }
	}


	public class GetAppUserBalanceResultDCv1 : Deserializeable
	{
		[P31DeserializeableFieldAttribute( "UserId" )]
		public long userId;
		
		[P31DeserializeableFieldAttribute( "AppUserBalanceDCv1", typeof( AppUserBalanceDCv1 ) )]
		public AppUserBalanceDCv1 appUserBalance;	
	}
	#endregion
	#endregion


	#region Enums
	/// <summary>
	/// Numbering starts at 1 and later members count on, so Currency is 2 and Custom is 3.
	/// </summary>
	public enum AttributeType
	{
		ContentFile = 1,
		Currency,
		Custom
	}


	/// <summary>
	/// Child is 2.
	/// </summary>
	public enum CategoryType
	{
		Root = 1,
		Child
	}


	/// <summary>
	/// Custom is 2.
	/// </summary>
	public enum ItemType
	{
		InAppPurchase = 1,
		Custom
	}


	/// <summary>
	/// Sent as ints through the tagged typeInt fields.
	/// </summary>
	public enum LoginType
	{
		HMAC = 1,
		Facebook = 2
	}


	/// <summary>
	/// getStoreTree and trackStoreView send these as ints.
	/// </summary>
	public enum RootCategoryType
	{
		Main = 1,
		Custom = 2,
		InAppPurchase = 3
	}


	/// <summary>
	/// A missing or default int casts to Unknown.
	/// </summary>
	public enum ViolationType
	{
		Unknown = 0,
		Required = 1,
		MaxCharacterLength = 2,
		MinCharacterLength = 3,
		MaxValue = 4,
		MinValue = 5,
		InvalidFormat = 6,
		Unavailable = 7,
		DoesNotExis = 8
	}
	#endregion


	/// <summary>
	/// PlayerPrefs key under which UUID keeps the generated device id.
	/// </summary>
	private const string _kUUIDKey = "_GamesPlatformUUID";
	private const string _kUserAuthTokenKey = "_GamesPlatformUserAuthToken";
	/// <summary>
	/// When true, send logs each request's JSON and each response or error.
	/// </summary>
	public bool logErrorsAndRequestBody;
	/// <summary>
	/// -1 means no session. hasSession and send treat only positive values as a session; endSession
	/// sets it back to -1.
	/// </summary>
	private long _sessionToken = -1;
	/// <summary>
	/// Null while no user is logged in. The two login callbacks set it and logout clears it.
	/// </summary>
	private string _userAuthToken;
	/// <summary>
	/// Base headers for every request; send clones them before adding Authorization.
	/// </summary>
	private Hashtable _headers;

	
	/// <summary>
	/// Violations from the latest response. Cleared at the start of each send and replaced whenever
	/// a response carries a Violations array.
	/// </summary>
	public List<ViolationDCv1> lastViolations = new List<ViolationDCv1>();
	
	
	/// <summary>
	/// The environment variable, if set, replaces the fixed default base URL. Every request is sent
	/// with JSON content and accept headers.
	/// </summary>
	public GamesPlatform():base()
	{
		_baseUrl = Environment.GetEnvironmentVariable( "GAMES_PLATFORM_URL" ) ?? "https://gp.api.w3i.com/PublicServices/GamesPlatformApiRestV1.svc/";
		_headers = new Hashtable() { { "Content-Type", "application/json" }, { "Accept", "application/json" } };
	}
	
	
	#region Properties and Instances
	/// <summary>
	/// Backing field for the lazily created singleton.
	/// </summary>
	static GamesPlatform _instance = null;
	
	
	/// <summary>
	/// True only after createSession has succeeded and before endSession.
	/// </summary>
	public bool hasSession
	{
		get { return _sessionToken > 0; }
	}
	
	
	/// <summary>
	/// Any non-null token counts, including an empty string returned by the server.
	/// </summary>
	public bool hasUserSession
	{
		get { return _userAuthToken != null; }
	}
	
	
	/// <summary>
	/// The first read, or a read that finds an empty stored value, makes a new GUID and saves
	/// PlayerPrefs at once. Later reads, even in later runs, return the same value until the key is
	/// deleted.
	/// </summary>
	public string UUID
	{
		get
		{
			var UUID = PlayerPrefs.GetString( _kUUIDKey );
			if( string.IsNullOrEmpty( UUID ) )
			{
				UUID = System.Guid.NewGuid().ToString();
				PlayerPrefs.SetString( _kUUIDKey, UUID );
				PlayerPrefs.Save();
			}

			return UUID;
		}
	}
		
		
	/// <summary>
	/// Created on first access and reused afterwards. Constructing GamesPlatform directly gives a
	/// separate object with its own session fields.
	/// </summary>
	public static GamesPlatform instance
	{
		get
		{
            if( _instance == null )
                _instance = new GamesPlatform();

            return _instance;
		}
	}
	#endregion
	
	
	#region Networking
	/// <summary>
	/// Attaches the user token only when the path contains "/User/" and a user is logged in. For
	/// example, "Publisher/App/User/Data/Put" gets it and "Publisher/App/Item/Details/Get" does
	/// not. Returns at once; the result arrives later through onComplete.
	/// </summary>
	void _send( string path, Hashtable body, Action<string, Hashtable> onComplete )
	{
		string authHeaderValue = null;
		if( path.Contains( "/User/" ) && hasUserSession )
			authHeaderValue = _userAuthToken;
		
		surrogateMonobehaviour.StartCoroutine( send( path, body, authHeaderValue, onComplete ) );
	}
	
	
	/// <summary>
	/// For callers that supply the header themselves, as the HMAC login does with its computed
	/// token, bypassing the path check.
	/// </summary>
	void _send( string path, Hashtable body, string authorizationHeader, Action<string, Hashtable> onComplete )
	{
		surrogateMonobehaviour.StartCoroutine( send( path, body, authorizationHeader, onComplete ) );
	}
	
	
	/// <summary>
	/// The coroutine body behind both _send overloads. It runs once per request, and onComplete is
	/// called exactly once after the reply or error.
	/// </summary>
	IEnumerator send( string path, Hashtable body, string authorizationHeader = null, Action<string, Hashtable> onComplete = null )
	{
		// Clears the singleton's list, so a successful reply without Violations leaves it empty
		// when onComplete runs.
		instance.lastViolations.Clear();
		
		if( body == null )
			body = new Hashtable();
		
		// _baseUrl is joined directly to the path, so a leading slash is dropped.
		// "/Tracking/Session/Get" and "Tracking/Session/Get" give the same URL.
		if( path.StartsWith( "/" ) )
			path = path.Substring( 1 );
		
		var url = new StringBuilder( _baseUrl + path );
		
		// inject the Session into every request
		if( _sessionToken > 0 )
			body["Session"] = new Hashtable() { { "SessionId", _sessionToken } };
		
		// Cloned so the Authorization entry lands on this request only and never stays in the
		// shared _headers.
		var headers = (Hashtable)_headers.Clone();
		if( authorizationHeader != null )
			headers["Authorization"] = authorizationHeader;
		
		var json = MiniJSON.jsonEncode( body );
		if( logErrorsAndRequestBody )
			Debug.Log( json );
		
		// Passing body bytes makes WWW send a POST, even for paths ending in Get. The yield waits
		// until the request finishes.
		var www = new WWW( url.ToString(), Encoding.UTF8.GetBytes( json ), headers );
		yield return www;
		
		// On a transport error, onComplete gets the error text and a null table. The callbacks
		// here mostly test only the table, so they treat this the same as an unreadable reply.
		if( www.error != null )
		{
			if( logErrorsAndRequestBody )
				Debug.LogError( "error: " + www.error );
			
			if( onComplete != null )
				onComplete( www.error, null );
		}
		else
		{
			if( logErrorsAndRequestBody )
				Debug.Log( "response: " + www.text );
			
			// The as cast means a reply that is not a JSON object reaches onComplete as null, even
			// though the error is null.
			var htResponse = MiniJSON.jsonDecode( www.text ) as Hashtable;
			if( htResponse != null && htResponse.ContainsKey( "Violations" ) && htResponse["Violations"] != null && htResponse["Violations"] is ArrayList )
			{
				var violationsArray = htResponse["Violations"] as ArrayList;
				lastViolations = violationsArray.toList<ViolationDCv1>();
			}
			
			if( onComplete != null )
				onComplete( null, htResponse );
		}

		// Runs only after onComplete returns; an exception thrown by a callback ends the coroutine
		// before this line.
		www.Dispose();
	}
	#endregion


	#region Authentication Helpers
	/// <summary>
	/// Signs the base URL, the login path, the session id, "HMAC" and the epoch milliseconds. With
	/// session 42 and epoch 1500, the message is _baseUrl +
	/// "Publisher/App/User/Login/Get42HMAC1500". Without a session, the id part is "-1". The date
	/// must be the one sent as TimeStampUTC. The key must be valid base64, or FromBase64String
	/// throws FormatException. The base64 HMAC-SHA256 digest becomes the Authorization value.
	/// </summary>
	string generateHmacLoginToken( DateTime date, string hmacPrivateKey )
	{
		long epochDate = ValueConvertors.toEpochTime( date );
		var hmacMessage = string.Format( "{0}Publisher/App/User/Login/Get{1}HMAC{2}", _baseUrl, _sessionToken.ToString(), epochDate.ToString() );
		if( debugRequests )
			Debug.Log( "getting HMAC from data: " + hmacMessage );

		var dataBytes = Encoding.UTF8.GetBytes( hmacMessage );
		var keyBytes = Convert.FromBase64String( hmacPrivateKey );
		
		var hmac = new HMACSHA256( keyBytes );
		byte[] hashBytes = hmac.ComputeHash( dataBytes );
		var loginToken = Convert.ToBase64String( hashBytes );
		
		return loginToken;
	}
	#endregion


	#region Tracking
	/// <summary>
	/// Sends one device id entry with type code 4 and Unity's device identifier. On success,
	/// SessionId is read through ToString, so a numeric or string JSON value both parse. It is
	/// stored before the handler runs, so calls made inside the handler already carry the session.
	/// Any other reply, including a transport error, reports false and leaves the token unchanged.
	/// </summary>
	public void createSession( int publisherId, int appId, Action<bool> completionHandler )
	{
		var udidsList = new ArrayList()
		{
			new Hashtable()
			{
				{ "Type", 4 },
				{ "Value", SystemInfo.deviceUniqueIdentifier }
			}
		};
		
		var body = new Hashtable()
		{
			{ "PublisherId", publisherId },
			{ "AppId", appId },
			{ "UDIDs", udidsList }
		};
		
		_send( "Tracking/Session/Get", body, ( error, ht ) =>
		{
			if( ht != null && ht["Session"] is Hashtable )
			{
				var session = ht["Session"] as Hashtable;
				_sessionToken = long.Parse( session["SessionId"].ToString() );

				if( completionHandler != null )
					completionHandler( true );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( false );
			}
		});
	}


	/// <summary>
	/// Sends the session id explicitly, and because the token is still positive at send time, send
	/// also adds the nested Session entry. The local time is converted to UTC by toEpochTime. The
	/// token resets to -1 whatever the outcome, and the handler is called without a null check, so
	/// it must not be null.
	/// </summary>
	public void endSession( Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "SessionEndTimeUtc", ValueConvertors.toW3iJsonString( DateTime.Now ) },
			{ "SessionId", _sessionToken }
		};
		
		_send( "Tracking/Session/End/Put", body, ( error, ht ) =>
		{
			_sessionToken = -1;
			completionHandler();
		});
	}


	/// <summary>
	/// Maps the "Currencies" array to CurrencyDCv1 objects; a failed request reports null.
	/// </summary>
	public void getCurrencies( Action<List<CurrencyDCv1>> completionHandler )
	{			
		_send( "Publisher/App/Currency/All/Get", null, ( error, ht ) =>
		{
			if( ht != null )
			{
				var currenciesArray = ht["Currencies"] as ArrayList;
				var currencies = currenciesArray.toList<CurrencyDCv1>();
			
				if( completionHandler != null )
					completionHandler( currencies );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}


	/// <summary>
	/// Same pattern as getCurrencies, reading the "Adjustments" array.
	/// </summary>
	public void getCurrencyAdjustments( Action<List<CurrencyAdjustmentDCv1>> completionHandler )
	{			
		_send( "Publisher/App/Currency/Adjustment/Get", null, ( error, ht ) =>
		{
			if( ht != null )
			{
				var adjustmentsArray = ht["Adjustments"] as ArrayList;
				var adjustments = adjustmentsArray.toList<CurrencyAdjustmentDCv1>();

				if( completionHandler != null )
					completionHandler( adjustments );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}
	
	
	/// <summary>
	/// Ignores the reply; the handler must not be null.
	/// </summary>
	public void redeemCurrencyAdjustments( DateTime adjustmentDateTime, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "AdjustmentDateTime", ValueConvertors.toW3iJsonString( adjustmentDateTime ) }
		};
			
		_send( "Publisher/App/Currency/Adjustment/Redeem/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// Returns the root categories of the chosen store type, each with its nested children and
	/// items.
	/// </summary>
	public void getStoreTree( RootCategoryType type, Action<List<CategoryDCv1>> completionHandler )
	{
		var body = new Hashtable()
		{
			{ "RootCategoryType", (int)type }
		};
		
		_send( "Publisher/App/Store/Tree/Get", body, ( error, ht ) =>
		{
			if( ht != null )
			{
				var rootCategoriesArray = ht["RootCategories"] as ArrayList;
				List<CategoryDCv1> rootCategories = rootCategoriesArray.toList<CategoryDCv1>();
			
				if( completionHandler != null )
					completionHandler( rootCategories );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}
	
	
	/// <summary>
	/// Returns one category with its nested subtree, read from the "Category" object of the reply.
	/// </summary>
	public void getCategoryTree( long categoryId, Action<CategoryDCv1> completionHandler )
	{
		var body = new Hashtable()
		{
			{ "CategoryId", categoryId }
		};
		
		_send( "Publisher/App/Category/Tree/Get", body, ( error, ht ) =>
		{
			if( ht != null )
			{
				var category = ht["Category"] as Hashtable;
				CategoryDCv1 rootCategory = category.toClass<CategoryDCv1>();
			
				if( completionHandler != null )
					completionHandler( rootCategory );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}


	/// <summary>
	/// IgnoreActiveTimes is passed through to the server unchanged. The reply's "Item" object
	/// becomes an ItemDCv1.
	/// </summary>
	public void getItemDetails( long itemId, bool ignoreActiveTimes, Action<ItemDCv1> completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemId", itemId },
			{ "IgnoreActiveTimes", ignoreActiveTimes }
		};
		
		_send( "Publisher/App/Item/Details/Get", body, ( error, ht ) =>
		{
			if( ht != null )
			{
				var item = ht["Item"] as Hashtable;
				ItemDCv1 valueResult = item.toClass<ItemDCv1>();
			
				if( completionHandler != null )
					completionHandler( valueResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}


	/// <summary>
	/// The handler gets no result. The outcome is in lastViolations, which send fills before
	/// calling the handler, so an empty list after a successful reply means no violations were
	/// reported.
	/// </summary>
	public void validateItemForPurchase( ItemPurchaseDCv1 item, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemValidation", item.toHashtable() }
		};
		
		_send( "Publisher/App/Item/Purchase/Validate/Get", body, ( error, ht ) =>
		{
			if( completionHandler != null )
				completionHandler();
		});
	}


	/// <summary>
	/// Like validateItemForPurchase but under "ItemPurchase". Any violations are likewise left in
	/// lastViolations.
	/// </summary>
	public void trackItemPurchase( ItemPurchaseDCv1 item, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemPurchase", item.toHashtable() }
		};
		
		_send( "Publisher/App/Item/Purchase/Put", body, ( error, ht ) =>
		{
			if( completionHandler != null )
				completionHandler();
		});
	}


	/// <summary>
	/// CustomStoreId is added only when it is non-null. The handler must not be null.
	/// </summary>
	public void trackStoreView( RootCategoryType rootCategoryType, string customStoreId, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "RootCategoryType", (int)rootCategoryType }
		};
		
		if( customStoreId != null )
			body["CustomStoreId"] = customStoreId;
		
		_send( "Publisher/App/Tracking/Store/View/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	public void trackCategoryDetailView( long categoryId, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "CategoryId", categoryId }
		};
		
		_send( "Publisher/App/Tracking/Category/DetailView/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	public void trackCategoryClick( long categoryId, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "CategoryId", categoryId }
		};
		
		_send( "Publisher/App/Tracking/Category/Click/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// Ids [5, 9] become {"ItemViews":[{"ItemId":5},{"ItemId":9}]}. An empty array sends an empty
	/// list, and a null array throws before any request is made.
	/// </summary>
	public void trackItemView( long[] itemIds, Action completionHandler )
	{
		var itemList = new ArrayList();
		foreach( var id in itemIds )
		{
			var item = new Hashtable()
			{
				{ "ItemId", id }
			};

			itemList.Add( item );
		}

		var body = new Hashtable()
		{
			{ "ItemViews", itemList }
		};
		
		_send( "Publisher/App/Tracking/Item/View/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	public void trackItemClick( long itemId, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemId", itemId }
		};
		
		_send( "Publisher/App/Tracking/Item/Click/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}


	/// <summary>
	/// Dates go out as "/Date(ms)/" strings, and errorCode is sent as given. The handler must not
	/// be null.
	/// </summary>
	public void trackInAppPurchaseItemPurchaseError( long itemId, string iTunesProductId, string iTunesTransactionId, DateTime iTunesTransactionDate, long quantity, int errorCode, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemId", itemId },
			{ "ITunesProductId", iTunesProductId },
			{ "ITunesTransactionId", iTunesTransactionId },
			{ "ITunesTransactionDateUTC", ValueConvertors.toW3iJsonString( iTunesTransactionDate ) },
			{ "Quantity", quantity },
			{ "ErrorCode", errorCode }
		};
		
		_send( "Publisher/App/Tracking/Item/InAppPurchase/Purchase/Error/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// Android counterpart of the error report above, with package and order ids in place of the
	/// store transaction fields.
	/// </summary>
	public void trackInAppPurchaseItemAndroidPurchaseError( long itemId, string androidProductId, string packageName, string orderId, DateTime purchaseTimeUTC, long quantity, int errorCode, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "ItemId", itemId },
			{ "AndroidProductId", androidProductId },
			{ "PackageName", packageName },
			{ "OrderId", orderId },
			{ "PurchaseTimeUTC", ValueConvertors.toW3iJsonString( purchaseTimeUTC ) },
			{ "Quantity", quantity },
			{ "ErrorCode", errorCode }
		};
		
		_send( "Publisher/App/Tracking/Item/InAppPurchaseAndroid/Purchase/Error/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	#endregion


	#region App User
	/// <summary>
	/// Passes the raw ArrayList under "ITunesProductIds", or null on failure. The handler is called
	/// without a null check.
	/// </summary>
	public void getITunesProductIds( Action<ArrayList> completionHandler )
	{
		_send( "Publisher/App/Item/ITunesProductIds/Get", null, ( error, ht ) =>
		{
			if( ht != null )
				completionHandler( ht["ITunesProductIds"] as ArrayList );
			else
				completionHandler( null );
		});
	}
	
	
	/// <summary>
	/// Creates or fetches an HMAC user. The result's user id and HMACPrivateKey are what
	/// getHmacAppUserLogin needs later, so the caller must keep them. The path contains "/User/",
	/// so a token from an earlier login is attached if one exists.
	/// </summary>
	public void getHmacAppUser( Action<CreateAppUserHMACResultDCv1> completionHandler )
	{
		var request = new CreateAppUserHMACRequestDCv1();
		request.loginType = LoginType.HMAC;
		
		_send( "Publisher/App/User/Get", request.toHashtable(), ( error, ht ) =>
        {
			if( ht != null )
			{
				var appUserResult = ht.toClass<CreateAppUserHMACResultDCv1>();
			
				if( completionHandler != null )
					completionHandler( appUserResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
        });
	}
	
	
	/// <summary>
	/// Reports null unless the reply has a non-null AppUser, so a reply without a user counts as
	/// failure rather than an empty result.
	/// </summary>
	public void getFacebookAppUser( string accessToken, Action<CreateAppUserFacebookResultDCv1> completionHandler )
	{
		var request = new CreateAppUserFacebookRequestDCv1();
		request.loginType = LoginType.Facebook;
		request.accessToken = accessToken;
		
		_send( "Publisher/App/User/Get", request.toHashtable(), ( error, ht ) =>
        {
			if( ht != null && ht.ContainsKey( "AppUser" ) && ht["AppUser"] != null )
			{
				var appUserResult = ht.toClass<CreateAppUserFacebookResultDCv1>();
			
				if( completionHandler != null )
					completionHandler( appUserResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
        });
	}
	
	
	/// <summary>
	/// A single UtcNow value feeds both the request timestamp and the signed token, so the two
	/// agree to the millisecond. The explicit-header overload makes the computed token replace any
	/// existing user token.
	/// </summary>
	public void getHmacAppUserLogin( long userId, string hmacPrivateKey, Action<LoginResultsDCv1> completionHandler )
	{
		var date = DateTime.UtcNow;
		var request = new LoginHMACRequestDCv1();
		request.userId = userId;
		request.timeStampUTC = date;
		var loginToken = generateHmacLoginToken( date, hmacPrivateKey );
		
		_send( "Publisher/App/User/Login/Get", request.toHashtable(), loginToken, ( error, ht ) =>
        {
			if( ht != null )
			{
				var loginResult = ht.toClass<LoginResultsDCv1>();
				// If the reply has no AuthToken, this stores null and hasUserSession stays false.
				_userAuthToken = loginResult.authToken;
			
				if( completionHandler != null )
					completionHandler( loginResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
        });
	}
	
	
	/// <summary>
	/// Uses the path-based overload, so a token from a previous login is attached when present. The
	/// new token then replaces it.
	/// </summary>
	public void getFacebookAppUserLogin( string facebookAccessToken, Action<LoginResultsDCv1> completionHandler )
	{
		var request = new LoginFacebookRequestDCv1();
		request.loginType = LoginType.Facebook;
		request.accessToken = facebookAccessToken;
		
		_send( "Publisher/App/User/Login/Get", request.toHashtable(), ( error, ht ) =>
        {
			if( ht != null )
			{
				var loginResult = ht.toClass<LoginResultsDCv1>();
				_userAuthToken = loginResult.authToken;
			
				if( completionHandler != null )
					completionHandler( loginResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
        });
	}
	
	
	/// <summary>
	/// The path contains "/User/", so the current token goes with the request. The token is then
	/// cleared whatever the reply, and the handler must not be null.
	/// </summary>
	public void getAppUserLogout( Action completionHandler )
	{
		_send( "Publisher/App/User/Logout/Get", null, ( error, ht ) =>
		{
			_userAuthToken = null;
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// Stores the string as is under "AppUserData". The user token is attached because of the path.
	/// </summary>
	public void putAppUserData( string data, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "AppUserData", data }
		};
		
		_send( "Publisher/App/User/Data/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	public void getAppUserData( Action<string> completionHandler )
	{
		_send( "Publisher/App/User/Data/Get", null, ( error, ht ) =>
		{
			// The data comes back as a string. A response without the key, or with a null value,
			// reports null.
			if( ht != null && ht.ContainsKey( "AppUserData" ) && ht["AppUserData"] != null )
				completionHandler( ht["AppUserData"].ToString() );
			else
				completionHandler( null );
		});
	}
	
	
	/// <summary>
	/// Returns the AppUserId as a string when the reply contains AppUser, otherwise null.
	/// </summary>
	public void putFaceBookAuthenticationMode( string accessToken, Action<string> completionHandler )
	{
		var request = new CreateAppUserFacebookRequestDCv1();
		request.loginType = LoginType.Facebook;
		request.accessToken = accessToken;
		
		_send( "Publisher/App/User/AuthMode/Facebook/Put", request.toHashtable(), ( error, ht ) =>
		{
			if( ht != null && ht.ContainsKey( "AppUser" ) )
			{
				var user = ht["AppUser"] as Hashtable;
				completionHandler( user["AppUserId"].ToString() );
			}
			else
			{
				completionHandler( null );
			}
		});
	}
	
	
	/// <summary>
	/// Takes the user id explicitly instead of relying only on the auth token.
	/// </summary>
	public void trackAppUserLevel( long userId, string level, Action completionHandler )
	{
		var body = new Hashtable()
		{
			{ "AppUserId", userId },
			{ "Level", level }
		};
		
		_send( "Publisher/App/User/Level/Put", body, ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// The whole request object becomes the body, including its balance change list. The handler
	/// must not be null.
	/// </summary>
	public void putAppUserBalance( AppUserBalanceUpdateRequestDCv1 request, Action completionHandler )
	{
		_send( "Publisher/App/User/Balance/Put", request.toHashtable(), ( error, ht ) =>
		{
			completionHandler();
		});
	}
	
	
	/// <summary>
	/// Maps the whole reply, not a sub-key, onto GetAppUserBalanceResultDCv1.
	/// </summary>
	public void getAppUserBalance( Action<GetAppUserBalanceResultDCv1> completionHandler )
	{
		_send( "Publisher/App/User/Balance/Get", null, ( error, ht ) =>
		{
			if( ht != null )
			{
				var valueResult = ht.toClass<GetAppUserBalanceResultDCv1>();	
			
				if( completionHandler != null )
					completionHandler( valueResult );
			}
			else
			{
				if( completionHandler != null )
					completionHandler( null );
			}
		});
	}
	
	
	/// <summary>
	/// Reports null both on failure and when the reply lacks "LastBalanceChanges". The handler is
	/// called without a null check.
	/// </summary>
	public void getAppUserBalanceChanges( long lastNumberOfChanges, Action<List<BalanceChangeDCv1>> completionHandler )
	{
		var body = new Hashtable()
		{
			{ "LastNumberOfChanges", lastNumberOfChanges }
		};
		
		_send( "Publisher/App/User/Balance/Changes/Get", body, ( error, ht ) =>
		{
			if( ht != null )
			{
				if( ht.ContainsKey( "LastBalanceChanges" ) )
				{
					var valueResult = ht["LastBalanceChanges"] as ArrayList;
					var changes = valueResult.toList<BalanceChangeDCv1>();
					completionHandler( changes );
				}
				else
				{
					completionHandler( null );
				}
			}
			else
			{
				completionHandler( null );
			}
		});
	}
	#endregion
}
