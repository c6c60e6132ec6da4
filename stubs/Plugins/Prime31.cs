// Stand-in for the Prime31 REST kit that GamesPlatform builds on: its JSON is handed on to
// System.Text.Json, and its class mapping works by reflection over the attributed fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public class P31RestKit
	{
		protected string _baseUrl;
		public bool debugRequests;

		private static MonoBehaviour _surrogate;

		// A MonoBehaviour on a hidden object kept across level loads, to run the requests' coroutines.
		protected MonoBehaviour surrogateMonobehaviour
		{
			get
			{
				if( _surrogate == null )
				{
					var go = new GameObject( "P31CoroutineSurrogate" );
					UnityEngine.Object.DontDestroyOnLoad( go );
					_surrogate = go.AddComponent<P31Surrogate>();
				}
				return _surrogate;
			}
		}

		private class P31Surrogate : MonoBehaviour
		{}
	}


	[AttributeUsage( AttributeTargets.Field )]
	public class P31DeserializeableFieldAttribute : Attribute
	{
		public readonly string key;
		public readonly Type type;
		public readonly bool isCollection;

		public P31DeserializeableFieldAttribute( string key, Type type = null, bool isCollection = false )
		{
			this.key = key;
			this.type = type;
			this.isCollection = isCollection;
		}
	}


	// JSON objects are Hashtables, arrays ArrayLists and numbers doubles.
	public static class MiniJSON
	{
		public static string jsonEncode( object json )
		{
			return JsonSerializer.Serialize( json );
		}


		public static object jsonDecode( string json )
		{
			try
			{
				using( var doc = JsonDocument.Parse( json ) )
					return toObject( doc.RootElement );
			}
			catch( JsonException )
			{
				return null;
			}
		}


		private static object toObject( JsonElement element )
		{
			switch( element.ValueKind )
			{
				case JsonValueKind.Object:
					var ht = new Hashtable();
					foreach( var property in element.EnumerateObject() )
						ht[property.Name] = toObject( property.Value );
					return ht;
				case JsonValueKind.Array:
					var list = new ArrayList();
					foreach( var item in element.EnumerateArray() )
						list.Add( toObject( item ) );
					return list;
				case JsonValueKind.Number:
					return element.GetDouble();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}


	public static class DeserializationExtensions
	{
		public static List<T> toList<T>( this ArrayList self ) where T : new()
		{
			var list = new List<T>();
			foreach( var item in self )
				list.Add( (T)toClass( item as Hashtable, typeof( T ) ) );
			return list;
		}


		public static T toClass<T>( this Hashtable self ) where T : new()
		{
			return (T)toClass( self, typeof( T ) );
		}


		public static Hashtable toHashtable( this object self )
		{
			var ht = new Hashtable();
			foreach( var field in attributedFields( self.GetType() ) )
			{
				var attribute = field.GetCustomAttribute<P31DeserializeableFieldAttribute>();
				var value = field.GetValue( self );

				if( value != null && attribute.isCollection )
				{
					var list = new ArrayList();
					foreach( var item in (IEnumerable)value )
						list.Add( item.toHashtable() );
					value = list;
				}
				else if( value != null && attribute.type != null )
				{
					value = value.toHashtable();
				}
				ht[attribute.key] = value;
			}
			return ht;
		}


		private static object toClass( Hashtable ht, Type type )
		{
			if( ht == null )
				return null;

			var instance = Activator.CreateInstance( type, true );
			foreach( var field in attributedFields( type ) )
			{
				var attribute = field.GetCustomAttribute<P31DeserializeableFieldAttribute>();
				if( !ht.ContainsKey( attribute.key ) || ht[attribute.key] == null )
					continue;

				var value = ht[attribute.key];
				if( attribute.isCollection )
				{
					var list = (IList)Activator.CreateInstance( typeof( List<> ).MakeGenericType( attribute.type ) );
					foreach( var item in (ArrayList)value )
						list.Add( toClass( item as Hashtable, attribute.type ) );
					field.SetValue( instance, list );
				}
				else if( attribute.type != null )
				{
					field.SetValue( instance, toClass( value as Hashtable, attribute.type ) );
				}
				else
				{
					field.SetValue( instance, Convert.ChangeType( value, field.FieldType ) );
				}
			}
			return instance;
		}


		// every attributed field, private and inherited ones included
		private static IEnumerable<FieldInfo> attributedFields( Type type )
		{
			for( var t = type; t != null; t = t.BaseType )
			{
				foreach( var field in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if( field.IsDefined( typeof( P31DeserializeableFieldAttribute ) ) )
						yield return field;
				}
			}
		}
	}
}
