// A stand-in for the Games Platform REST service that game/GamesPlatform.cs posts to: a small
// game server on this machine. Its store (categories, items, currencies, currency adjustments) comes
// from data.json beside it; sessions, app users, their tokens and data, and the tracked events and
// purchases are kept in memory. Every answer is computed from the request and that state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GamesPlatformService
{
	public class Program
	{
		public static void Main( string[] args )
		{
			var server = Server.Start( args.Length > 0 ? int.Parse( args[0] ) : 5123 );
			Console.WriteLine( "Games Platform stand-in listening on " + server.BaseUrl );
			Thread.Sleep( Timeout.Infinite );
		}
	}

	public class Server
	{
		class Call
		{
			public string path, baseUrl, auth;
			public JsonObject body;
			public User user;
			public int status = 200;
		}

		class User
		{
			public long id;
			public string hmacKey, facebookToken, data, level;
			public decimal balance;
			public long? balanceTime;
			public List<JsonObject> changes = new List<JsonObject>();
		}

		const int Required = 1, MinValue = 5, InvalidFormat = 6, Unavailable = 7, DoesNotExist = 8;
		const string LoginPath = "Publisher/App/User/Login/Get";
		static readonly JsonSerializerOptions _json = new JsonSerializerOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public string BaseUrl;
		public int Port;

		readonly object _lock = new object();
		readonly HttpListener _listener = new HttpListener();
		readonly Dictionary<string, Func<Call, JsonObject>> _routes;
		readonly Dictionary<long, JsonObject> _currencies, _categories, _items;
		readonly List<JsonObject> _adjustments;
		readonly HashSet<JsonObject> _redeemed = new HashSet<JsonObject>();
		readonly Dictionary<long, bool> _sessions = new Dictionary<long, bool>();
		readonly Dictionary<long, User> _users = new Dictionary<long, User>();
		readonly Dictionary<string, User> _facebookUsers = new Dictionary<string, User>();
		readonly Dictionary<string, User> _tokens = new Dictionary<string, User>();
		long _lastSessionId, _lastUserId;

		/// <summary>Serves on http://127.0.0.1:port/ until Stop; port 0 takes a free one.</summary>
		public static Server Start( int port, string dataFile = null )
		{
			if( port == 0 )
			{
				var probe = new TcpListener( IPAddress.Loopback, 0 );
				probe.Start();
				port = ( (IPEndPoint)probe.LocalEndpoint ).Port;
				probe.Stop();
			}

			return new Server( port, dataFile ?? Path.Combine( AppContext.BaseDirectory, "data.json" ) );
		}

		public void Stop() => _listener.Close();

		Server( int port, string dataFile )
		{
			// The data file holds ISO times and currency ids; they are turned once into what the
			// client reads: "/Date(ms)/" strings and attributes carrying their currencies.
			var data = JsonNode.Parse( File.ReadAllText( dataFile ) ).AsObject();
			_currencies = table( data["Currencies"] );
			_categories = table( data["Categories"] );
			_items = table( data["Items"] );
			_adjustments = data["Adjustments"].AsArray().Select( n => n.AsObject() ).ToList();
			foreach( var adjustment in _adjustments )
				adjustment["TimeUTC"] = epoch( adjustment["TimeUTC"] );
			foreach( var item in _items.Values )
			{
				foreach( var key in new[] { "StartTimeUTC", "ExpirationTimeUTC" } )
					item[key] = str( item[key] ) == null ? null : w3iDate( epoch( item[key] ).Value );
				foreach( var attribute in item["Attributes"].AsArray().Select( n => n.AsObject() ) )
				{
					attribute["ItemId"] = item["Id"].DeepClone();
					attribute["Currencies"] = new JsonArray( attribute["CurrencyIds"].AsArray().Select( id => _currencies[num( id ).Value].DeepClone() ).ToArray() );
					attribute.Remove( "CurrencyIds" );
				}
			}

			_routes = new Dictionary<string, Func<Call, JsonObject>>()
			{
				{ "Tracking/Session/Get", startSession },
				{ "Tracking/Session/End/Put", endSession },
				{ "Publisher/App/Currency/All/Get", c => new JsonObject { ["Currencies"] = array( _currencies.Values ) } },
				{ "Publisher/App/Currency/Adjustment/Get", getAdjustments },
				{ "Publisher/App/Currency/Adjustment/Redeem/Put", redeemAdjustments },
				{ "Publisher/App/Store/Tree/Get", getStoreTree },
				{ "Publisher/App/Category/Tree/Get", getCategoryTree },
				{ "Publisher/App/Item/Details/Get", getItemDetails },
				{ "Publisher/App/Item/ITunesProductIds/Get", c => new JsonObject { ["ITunesProductIds"] = new JsonArray( _items.Values.Select( i => str( i["ITunesProductId"] ) ).Where( s => !string.IsNullOrEmpty( s ) ).Select( s => (JsonNode)s ).ToArray() ) } },
				{ "Publisher/App/Item/Purchase/Validate/Get", c => purchase( c, "ItemValidation", "validated" ) },
				{ "Publisher/App/Item/Purchase/Put", c => purchase( c, "ItemPurchase", "purchased" ) },
				{ "Publisher/App/Tracking/Store/View/Put", c => track( c, "RootCategoryType", "CustomStoreId" ) },
				{ "Publisher/App/Tracking/Category/DetailView/Put", c => track( c, "CategoryId" ) },
				{ "Publisher/App/Tracking/Category/Click/Put", c => track( c, "CategoryId" ) },
				{ "Publisher/App/Tracking/Item/View/Put", c => track( c, "ItemViews" ) },
				{ "Publisher/App/Tracking/Item/Click/Put", c => track( c, "ItemId" ) },
				{ "Publisher/App/Tracking/Item/InAppPurchase/Purchase/Error/Put", c => track( c, "ItemId", "ITunesProductId", "ITunesTransactionId", "ITunesTransactionDateUTC", "Quantity", "ErrorCode" ) },
				{ "Publisher/App/Tracking/Item/InAppPurchaseAndroid/Purchase/Error/Put", c => track( c, "ItemId", "AndroidProductId", "PackageName", "OrderId", "PurchaseTimeUTC", "Quantity", "ErrorCode" ) },
				{ "Publisher/App/User/Get", getUser },
				{ LoginPath, login },
				{ "Publisher/App/User/Logout/Get", logout },
				{ "Publisher/App/User/Data/Put", putData },
				{ "Publisher/App/User/Data/Get", c => new JsonObject { ["AppUserData"] = c.user.data } },
				{ "Publisher/App/User/AuthMode/Facebook/Put", putFacebookAuthMode },
				{ "Publisher/App/User/Level/Put", putLevel },
				{ "Publisher/App/User/Balance/Put", putBalance },
				{ "Publisher/App/User/Balance/Get", getBalance },
				{ "Publisher/App/User/Balance/Changes/Get", getBalanceChanges },
			};

			Port = port;
			BaseUrl = "http://127.0.0.1:" + port + "/";
			_listener.Prefixes.Add( BaseUrl );
			_listener.Start();
			Task.Run( async () =>
			{
				while( _listener.IsListening )
				{
					HttpListenerContext context;
					try { context = await _listener.GetContextAsync(); }
					catch( Exception ) { break; }
					_ = Task.Run( () => handle( context ) );
				}
			});
		}

		#region Networking
		void handle( HttpListenerContext context )
		{
			var request = context.Request;
			var call = new Call() { auth = request.Headers["Authorization"] };
			JsonObject answer;
			// The route is matched at the end of the path, so a base URL with a path of its own works too.
			var path = request.Url.AbsolutePath.TrimStart( '/' );
			call.path = _routes.Keys.FirstOrDefault( k => path == k || path.EndsWith( "/" + k ) );
			if( call.path == null )
			{
				call.status = 404;
				answer = violation( "Path", DoesNotExist, "no service at /" + path );
			}
			else
			{
				var url = request.Url.GetLeftPart( UriPartial.Path );
				call.baseUrl = url.Substring( 0, url.Length - call.path.Length );
				string text;
				using( var reader = new StreamReader( request.InputStream, Encoding.UTF8 ) )
					text = reader.ReadToEnd();
				try { call.body = string.IsNullOrWhiteSpace( text ) ? new JsonObject() : JsonNode.Parse( text ) as JsonObject; }
				catch( Exception ) { call.body = null; }

				lock( _lock )
				{
					if( call.body == null )
						answer = refuse( call, 400, "Body", InvalidFormat, "the body is not a JSON object" );
					else if( call.path.Contains( "/User/" ) && call.path != "Publisher/App/User/Get" && call.path != LoginPath && !_tokens.TryGetValue( call.auth ?? "", out call.user ) )
						answer = refuse( call, 401, "Authorization", call.auth == null ? Required : Unavailable, "a valid auth token from a login is required" );
					else
					{
						try { answer = _routes[call.path]( call ); }
						catch( Exception e ) { answer = refuse( call, 400, "Body", InvalidFormat, "the body could not be read: " + e.Message ); }
					}
				}
			}

			var bytes = Encoding.UTF8.GetBytes( answer.ToJsonString( _json ) );
			context.Response.StatusCode = call.status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write( bytes, 0, bytes.Length );
			context.Response.Close();
		}

		void print( string line )
		{
			Console.WriteLine( line );
		}

		static JsonObject violation( string entity, int type, string message ) => violations( new List<JsonObject>() { new JsonObject { ["Entity"] = entity, ["Type"] = type, ["Message"] = message } } );

		static JsonObject violations( List<JsonObject> list ) => new JsonObject { ["Violations"] = array( list ) };

		static JsonObject refuse( Call call, int status, string entity, int type, string message )
		{
			call.status = status;
			return violation( entity, type, message );
		}
		#endregion

		#region Values
		static Dictionary<long, JsonObject> table( JsonNode array ) => array.AsArray().Select( n => n.AsObject() ).ToDictionary( n => num( n["Id"] ).Value );

		static JsonArray array( IEnumerable<JsonObject> list ) => new JsonArray( list.Select( n => n.DeepClone() ).ToArray() );

		static long? num( JsonNode node )
		{
			if( node is JsonValue value )
			{
				if( value.TryGetValue( out long l ) )
					return l;
				if( value.TryGetValue( out double d ) )
					return (long)d;
				if( value.TryGetValue( out string s ) && long.TryParse( s, out l ) )
					return l;
			}
			return null;
		}

		static decimal? dec( JsonNode node ) => node is JsonValue value && value.TryGetValue( out decimal d ) ? d : (decimal?)null;

		static string str( JsonNode node ) => node is JsonValue value && value.TryGetValue( out string s ) ? s : null;

		static string w3iDate( long ms ) => "/Date(" + ms + ")/";

		/// <summary>The epoch milliseconds of a "/Date(ms)/" string or of an ISO time (the data file's).</summary>
		static long? epoch( JsonNode node )
		{
			var s = str( node );
			if( s != null && s.StartsWith( "/Date(" ) && s.EndsWith( ")/" ) && long.TryParse( s.Substring( 6, s.Length - 8 ), out var ms ) )
				return ms;
			if( s != null && DateTimeOffset.TryParse( s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var time ) )
				return time.ToUnixTimeMilliseconds();
			return null;
		}

		static long now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		static bool isActive( JsonObject item )
		{
			var time = now();
			return ( epoch( item["StartTimeUTC"] ) ?? long.MinValue ) <= time && time < ( epoch( item["ExpirationTimeUTC"] ) ?? long.MaxValue );
		}

		static string show( JsonNode node ) => node == null ? "null" : str( node ) ?? node.ToJsonString();
		#endregion

		#region Sessions
		JsonObject startSession( Call c )
		{
			var bad = new[] { "PublisherId", "AppId" }.FirstOrDefault( k => !( num( c.body[k] ) >= 0 ) );
			if( bad != null )
				return violation( bad, MinValue, bad + " must be a number of 0 or more" );
			var id = ++_lastSessionId;
			_sessions[id] = true;
			print( string.Format( "session {0} started PublisherId={1} AppId={2}", id, show( c.body["PublisherId"] ), show( c.body["AppId"] ) ) );
			return new JsonObject { ["Session"] = new JsonObject { ["SessionId"] = id } };
		}

		JsonObject endSession( Call c )
		{
			var id = num( c.body["SessionId"] ) ?? num( c.body["Session"]?["SessionId"] );
			if( id == null )
				return violation( "SessionId", Required, "SessionId is required" );
			if( !_sessions.TryGetValue( id.Value, out var active ) || !active )
				return violation( "SessionId", DoesNotExist, "no open session " + id );

			_sessions[id.Value] = false;
			print( "session " + id + " ended at " + show( c.body["SessionEndTimeUtc"] ) );
			return new JsonObject();
		}

		long? activeSession( Call c )
		{
			var id = num( c.body["Session"]?["SessionId"] );
			return id != null && _sessions.TryGetValue( id.Value, out var active ) && active ? id : null;
		}
		#endregion

		#region Store
		JsonObject getAdjustments( Call c )
		{
			var open = _adjustments.Where( a => !_redeemed.Contains( a ) ).Select( a => new JsonObject
			{
				["CurrencyId"] = a["CurrencyId"].DeepClone(),
				["AlternateCurrencyId"] = _currencies[num( a["CurrencyId"] ).Value]["AlternateId"].DeepClone(),
				["Amount"] = a["Amount"].DeepClone()
			});
			return new JsonObject { ["Adjustments"] = new JsonArray( open.ToArray() ) };
		}

		JsonObject redeemAdjustments( Call c )
		{
			var until = epoch( c.body["AdjustmentDateTime"] );
			if( until == null )
				return violation( "AdjustmentDateTime", Required, "AdjustmentDateTime is required" );

			var redeemed = _adjustments.Where( a => !_redeemed.Contains( a ) && num( a["TimeUTC"] ) <= until ).ToList();
			_redeemed.UnionWith( redeemed );
			print( string.Format( "redeemed {0} currency adjustments up to {1}", redeemed.Count, show( c.body["AdjustmentDateTime"] ) ) );
			return new JsonObject();
		}

		/// <summary>A category with its items on sale now and its child categories, nested.</summary>
		JsonObject categoryJson( JsonObject category )
		{
			var json = (JsonObject)category.DeepClone();
			json["Items"] = array( category["Items"].AsArray().Select( id => _items[num( id ).Value] ).Where( isActive ) );
			json["ChildCategories"] = new JsonArray( category["ChildCategories"].AsArray().Select( id => (JsonNode)categoryJson( _categories[num( id ).Value] ) ).ToArray() );
			return json;
		}

		JsonObject getStoreTree( Call c )
		{
			var type = num( c.body["RootCategoryType"] );
			if( type == null )
				return violation( "RootCategoryType", Required, "RootCategoryType is required" );

			var roots = _categories.Values.Where( k => num( k["Type"] ) == 1 && num( k["RootType"] ) == type );
			return new JsonObject { ["RootCategories"] = new JsonArray( roots.Select( k => (JsonNode)categoryJson( k ) ).ToArray() ) };
		}

		JsonObject getCategoryTree( Call c )
		{
			var id = num( c.body["CategoryId"] );
			if( id == null )
				return refuse( c, 400, "CategoryId", Required, "CategoryId is required" );
			if( !_categories.TryGetValue( id.Value, out var category ) )
				return refuse( c, 404, "CategoryId", DoesNotExist, "no category " + id );

			return new JsonObject { ["Category"] = categoryJson( category ) };
		}

		JsonObject getItemDetails( Call c )
		{
			var id = num( c.body["ItemId"] );
			if( id == null )
				return refuse( c, 400, "ItemId", Required, "ItemId is required" );
			if( !_items.TryGetValue( id.Value, out var item ) )
				return refuse( c, 404, "ItemId", DoesNotExist, "no item " + id );
			if( !isActive( item ) && c.body["IgnoreActiveTimes"]?.GetValue<bool>() != true )
				return refuse( c, 404, "ItemId", Unavailable, "item " + id + " is not on sale now" );

			return new JsonObject { ["Item"] = item.DeepClone() };
		}

		/// <summary>Checks the item (or items) a tracking call names, then records it as one line.</summary>
		JsonObject track( Call c, string idKey, params string[] keys )
		{
			var node = c.body[idKey];
			var ids = idKey == "ItemViews" ? ( node as JsonArray )?.Select( v => num( v?["ItemId"] ) ).ToList() : new List<long?>() { num( node ) };
			string problem = null;
			if( ids == null || ids.Contains( null ) )
				problem = idKey + " is required";
			else if( idKey == "CategoryId" && !_categories.ContainsKey( ids[0].Value ) )
				problem = "no category " + ids[0];
			else if( idKey == "RootCategoryType" && !_categories.Values.Any( k => num( k["RootType"] ) == ids[0] ) )
				problem = "no store of root category type " + ids[0];
			else if( idKey != "CategoryId" && idKey != "RootCategoryType" && ids.Any( id => !_items.ContainsKey( id.Value ) ) )
				problem = "no item " + ids.First( id => !_items.ContainsKey( id.Value ) );

			if( problem != null )
			{
				print( "refused " + c.path + ": " + problem );
				return violation( idKey == "ItemViews" ? "ItemId" : idKey, ids == null || ids.Contains( null ) ? Required : DoesNotExist, problem );
			}

			var line = new StringBuilder( "tracked " + c.path + " " + idKey + "=" + string.Join( ",", ids ) );
			foreach( var key in keys.Where( k => c.body.ContainsKey( k ) ) )
				line.Append( " " + key + "=" + show( c.body[key] ) );
			var session = num( c.body["Session"]?["SessionId"] );
			if( session != null )
				line.Append( " Session=" + session );
			print( line.ToString() );
			return new JsonObject();
		}

		/// <summary>Validates an item purchase; a purchase that passes is recorded.</summary>
		JsonObject purchase( Call c, string key, string verb )
		{
			var p = c.body[key] as JsonObject;
			if( p == null )
				return violation( key, Required, key + " is required" );

			var problems = new List<JsonObject>();
			Action<string, int, string> add = ( entity, type, message ) => problems.Add( new JsonObject { ["Entity"] = entity, ["Type"] = type, ["Message"] = message } );
			var id = num( p["ItemId"] ) ?? 0;
			JsonObject item = null;
			if( id == 0 )
				add( "ItemId", Required, "ItemId is required" );
			else if( !_items.TryGetValue( id, out item ) )
				add( "ItemId", DoesNotExist, "no item " + id );
			else if( !isActive( item ) )
				add( "ItemId", Unavailable, "item " + id + " is not on sale now" );

			var quantity = num( p["Quantity"] ) ?? 0;
			if( quantity <= 0 )
				add( "Quantity", Required, "a Quantity above 0 is required" );

			var currencies = ( p["Currencies"] as JsonArray ?? new JsonArray() ).Select( n => new { id = num( n?["Id"] ), value = dec( n?["Value"] ) } ).ToList();
			if( item != null && num( item["Type"] ) == 2 && currencies.Count == 0 )
				add( "Currencies", Required, "a custom item is bought with Currencies" );
			foreach( var currency in currencies.Where( k => k.id == null || !_currencies.ContainsKey( k.id.Value ) ) )
				add( "Currencies", currency.id == null ? Required : DoesNotExist, "no currency " + currency.id );

			if( problems.Count > 0 )
			{
				print( "refused " + c.path + ": " + string.Join( "; ", problems.Select( v => str( v["Message"] ) ) ) );
				return violations( problems );
			}

			print( string.Format( "{0} ItemId={1} Quantity={2}{3}", verb, id, quantity, currencies.Count == 0 ? "" : " Currencies=" + string.Join( ",", currencies.Select( k => k.id + ":" + k.value ) ) ) );
			return new JsonObject();
		}
		#endregion

		#region Users
		User newUser()
		{
			var user = new User() { id = ++_lastUserId };
			_users[user.id] = user;
			return user;
		}

		User facebookUser( string token )
		{
			if( !_facebookUsers.TryGetValue( token, out var user ) )
			{
				user = newUser();
				user.facebookToken = token;
				_facebookUsers[token] = user;
			}
			return user;
		}

		static JsonObject appUser( User user ) => new JsonObject { ["AppUser"] = new JsonObject { ["AppUserId"] = user.id } };

		JsonObject getUser( Call c )
		{
			var type = num( c.body["LoginType"] );
			if( type == 1 )
			{
				var user = newUser();
				user.hmacKey = Convert.ToBase64String( RandomNumberGenerator.GetBytes( 32 ) );
				print( "user " + user.id + " made (HMAC)" );
				var json = appUser( user );
				json["HMACPrivateKey"] = user.hmacKey;
				return json;
			}
			if( type != 2 )
				return violation( "LoginType", type == null ? Required : InvalidFormat, "LoginType 1 (HMAC) or 2 (Facebook) is required" );

			var token = str( c.body["AccessToken"] );
			if( string.IsNullOrEmpty( token ) )
				return violation( "AccessToken", Required, "AccessToken is required" );

			var known = _facebookUsers.ContainsKey( token );
			var facebook = facebookUser( token );
			if( !known )
				print( "user " + facebook.id + " made (Facebook)" );
			return appUser( facebook );
		}

		JsonObject login( Call c )
		{
			User user;
			var type = num( c.body["LoginType"] );
			if( type == 1 )
			{
				var id = num( c.body["UserId"] ) ?? 0;
				var ms = epoch( c.body["TimeStampUTC"] );
				if( !_users.TryGetValue( id, out user ) || user.hmacKey == null )
					return violation( "UserId", DoesNotExist, "no HMAC app user " + id );
				if( ms == null )
					return violation( "TimeStampUTC", Required, "TimeStampUTC is required" );

				// The client signs base URL + path + session id (-1 without a session) + "HMAC" + epoch ms.
				var message = c.baseUrl + LoginPath + ( num( c.body["Session"]?["SessionId"] ) ?? -1 ) + "HMAC" + ms;
				var expected = Convert.ToBase64String( HMACSHA256.HashData( Convert.FromBase64String( user.hmacKey ), Encoding.UTF8.GetBytes( message ) ) );
				if( !CryptographicOperations.FixedTimeEquals( Encoding.UTF8.GetBytes( expected ), Encoding.UTF8.GetBytes( c.auth ?? "" ) ) )
				{
					print( "refused login of user " + id + ": wrong HMAC signature" );
					return violation( "Authorization", InvalidFormat, "the HMAC signature does not match" );
				}
			}
			else if( type == 2 )
			{
				var token = str( c.body["AccessToken"] );
				if( string.IsNullOrEmpty( token ) )
					return violation( "AccessToken", Required, "AccessToken is required" );
				user = facebookUser( token );
			}
			else
			{
				return violation( "LoginType", type == null ? Required : InvalidFormat, "LoginType 1 (HMAC) or 2 (Facebook) is required" );
			}

			var authToken = Convert.ToHexString( RandomNumberGenerator.GetBytes( 20 ) );
			_tokens[authToken] = user;
			print( "user " + user.id + " logged in (" + ( type == 1 ? "HMAC" : "Facebook" ) + ")" );
			return new JsonObject { ["UserId"] = user.id, ["AuthToken"] = authToken, ["ActiveSessionId"] = activeSession( c )?.ToString() ?? "" };
		}

		JsonObject logout( Call c )
		{
			_tokens.Remove( c.auth );
			print( "user " + c.user.id + " logged out" );
			return new JsonObject();
		}

		JsonObject putData( Call c )
		{
			var data = str( c.body["AppUserData"] );
			if( data == null )
				return violation( "AppUserData", Required, "AppUserData is required" );

			c.user.data = data;
			return new JsonObject();
		}

		JsonObject putFacebookAuthMode( Call c )
		{
			var token = str( c.body["AccessToken"] );
			if( string.IsNullOrEmpty( token ) )
				return violation( "AccessToken", Required, "AccessToken is required" );
			if( _facebookUsers.TryGetValue( token, out var other ) && other != c.user )
				return violation( "AccessToken", Unavailable, "this Facebook account belongs to app user " + other.id );

			if( c.user.facebookToken != null )
				_facebookUsers.Remove( c.user.facebookToken );
			c.user.facebookToken = token;
			_facebookUsers[token] = c.user;
			print( "user " + c.user.id + " linked to Facebook" );
			return appUser( c.user );
		}

		JsonObject putLevel( Call c )
		{
			var level = str( c.body["Level"] );
			if( string.IsNullOrEmpty( level ) )
				return violation( "Level", Required, "Level is required" );

			c.user.level = level;
			print( "user " + c.user.id + " level " + level );
			return new JsonObject();
		}

		/// <summary>Kept for the authenticated user, whatever UserId the body names.</summary>
		JsonObject putBalance( Call c )
		{
			var balance = dec( c.body["ReportedBalance"] );
			if( balance == null )
				return violation( "ReportedBalance", Required, "ReportedBalance is required" );

			c.user.balance = balance.Value;
			c.user.balanceTime = epoch( c.body["UpdatedTimeUTC"] ) ?? now();
			foreach( var change in ( c.body["BalanceChangeDCv1"] as JsonArray ?? new JsonArray() ).OfType<JsonObject>() )
			{
				var kept = (JsonObject)change.DeepClone();
				kept["AppUserId"] = c.user.id;
				c.user.changes.Add( kept );
			}
			print( "user " + c.user.id + " balance " + balance + ", " + c.user.changes.Count + " changes" );
			return new JsonObject();
		}

		JsonObject getBalance( Call c )
		{
			// The balance is in the currency of the last change reported, else the data's first currency.
			var currency = c.user.changes.Count > 0 ? num( c.user.changes.Last()["CurrencyId"] ) : _currencies.Keys.First();
			return new JsonObject
			{
				["UserId"] = c.user.id,
				["AppUserBalanceDCv1"] = new JsonObject
				{
					["CurrencyId"] = currency,
					["CurrentBalance"] = c.user.balance,
					["ReportedUpdateTimeUTC"] = c.user.balanceTime == null ? null : w3iDate( c.user.balanceTime.Value )
				}
			};
		}

		JsonObject getBalanceChanges( Call c )
		{
			var last = num( c.body["LastNumberOfChanges"] ) ?? 0;
			var count = c.user.changes.Count;
			return new JsonObject { ["LastBalanceChanges"] = array( c.user.changes.Skip( last > 0 && last < count ? count - (int)last : 0 ) ) };
		}
		#endregion
	}
}
