/*
 * Static helpers for development-only logging, wildcard string matching, hierarchy dumps, scene
 * object searches, 2D angle and rotation maths, number wrapping and deep copying through binary
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ZS_Utilities : UnityUtilities
{
	/// <summary>
	/// Calls compile away, arguments included, unless BUILD_DEVELOPMENT is defined where they are
	/// made. A false condition logs an error or a warning, depending on error.
	/// </summary>
	[ Conditional ( "BUILD_DEVELOPMENT" ) ]
	public static void AssertCondition( bool error, bool condition, string message, UnityEngine.Object obj = null )
	{
		if ( !condition )
		{
			if ( error )
				Debug.LogError( message, obj );
			else
				Debug.LogWarning( message, obj );
		}
	}

	public static bool AssertResourceExists( string resource )
	{
		// Checks by loading the asset from a Resources folder.
		var prefab = Resources.Load( resource );
		return prefab != null;
	}

	/// <summary>
	/// Converts a wildcard pattern into an anchored regex: "a*.txt" escapes to a\*\.txt and becomes
	/// ^a.*\.txt$. In the result, ? matches one character and * matches any run.
	/// </summary>
	public static string StringToRegular( string str ) { return '^' + Regex.Escape( str ).Replace( @"\?", "." ).Replace( @"\*", ".*" ) + '$'; }

	public static bool CompareStringToString( string lhs, string rhs )
	{
		// The second argument is the pattern, and the first is the text tested against it.
		return CompareStringToRegular( lhs, StringToRegular( rhs ) );

	}

	public static void PrintoutHierarchy( Transform t )
	{
		Debug.Log( "Hierarchy:\n" + PrintoutHierarchy( t, 0 ) );
	}

	private static string PrintoutHierarchy( Transform t, int index )
	{
		string name = "";
		for ( int i = 0; i < index; ++i )
			name += '-';
		// Each depth level adds one dash, so root A with child B yields "A\n-B\n".
		name += t.name + '\n';

		foreach ( Transform child in t )
		{
			name += PrintoutHierarchy( child, index + 1 );
		}

		return name;
	}

	public static bool CompareStringToRegular( string lhs, string rhs )
	{
		return Regex.IsMatch( lhs, rhs );
	}

	public static void Swap<T>( ref T lhs, ref T rhs )
	{
		T temp = lhs;
		lhs = rhs;
		rhs = temp;
	}

	public static bool IsMethodOverriden( Type sourceType, string method, Type baseType )
	{
		// GetMethod searches public methods by name. The result is true when the found method is
		// declared somewhere other than baseType.
		bool result = sourceType.GetMethod( method ).DeclaringType != baseType;
		return result;
	}

	public static T[] FindObjectsOfType<T>( bool bIncludeInactive, bool bIncludePrefabs = false ) where T : UnityEngine.Component
	{
		T[]	result;
		if ( bIncludeInactive )
		{
			// FindObjectsOfTypeAll also returns inactive objects; the other branch finds only
			// active ones.
			List<T> list = new List<T>( Resources.FindObjectsOfTypeAll<T>() );

			if ( !bIncludePrefabs )
			{
				list.RemoveAll( item => IsPrefab( item.gameObject ) );
			}
			result = list.ToArray();
		}
		else
		{
			result			= GameObject.FindObjectsOfType<T>();
		}

		return result;
	}

	public static T FindObjectOfType<T>( bool bIncludeInactive, bool bIncludePrefabs = false ) where T : UnityEngine.Component
	{
		T[]			result;
		if ( bIncludeInactive )
		{
			List<T> list = new List<T>( Resources.FindObjectsOfTypeAll<T>() );

			if ( !bIncludePrefabs )
			{
				list.RemoveAll( item => IsPrefab( item.gameObject ) );
			}
			result = list.ToArray();
		}
		else
		{
			result			= GameObject.FindObjectsOfType<T>();
		}


		if ( result != null && result.Length > 0 )
		{
			// Which match comes first depends on the order Unity returns.
			return result[ 0 ];
		}

		return default(T);
	}

	public static T Find<T>( string name ) where T : UnityEngine.Component
	{
		// The first object with an exactly matching name wins; null means none was found.
		T[] objects = Resources.FindObjectsOfTypeAll<T>();

		for ( int i = 0; i < objects.Length; ++i )
			if ( objects[ i ].name == name )
				return objects[ i ];

		return default(T);
	}

	public static bool IsPrefab( UnityEngine.Object obj )
	{
		return false;
	}

	public static float CalculateAngleDeg( ZS_Vector2 vector )
	{
		return CalculateAngleRad( vector ) * Mathf.Rad2Deg;
	}

	public static float CalculateAngleDegAdjusted( ZS_Vector2 vector )
	{
		// Turns the counterclockwise-from-+x angle into a clockwise-from-+y one: (1,0) gives 90,
		// and (0,1) gives 0.
		return -CalculateAngleRad( vector ) * Mathf.Rad2Deg + 90;
	}

	public static float CalculateAngleRad( ZS_Vector2 vector )
	{
		// Atan2 returns a result between −π and π.
		return Mathf.Atan2( vector.y, vector.x );
	}

	public static ZS_Vector2 VectorFromAngleDeg( float deg )
	{
		return VectorFromAngleRad( deg * Mathf.Deg2Rad );
	}

	public static ZS_Vector2 VectorFromAngleRad( float rad )
	{
		return new ZS_Vector2( Mathf.Cos( rad ), Mathf.Sin( rad ) );
	}

	public static ZS_Vector2 RotateVectorDeg( ZS_Vector2 vector, float deg )
	{
		return RotateVectorRad( vector, deg * Mathf.Deg2Rad );
	}

	public static ZS_Vector2 RotateVectorRad( ZS_Vector2 vector, float rad )
	{
		if ( rad == 0 )
			return vector;

		float s = Mathf.Sin( rad );
		float c = Mathf.Cos( rad );

		float x = vector.x;
		float y = vector.y;

		// Standard counterclockwise rotation: (1,0) rotated by 90° gives roughly (0,1). The
		// original x and y are saved first because vector.x is overwritten.
		vector.x = c * x - s * y;

		vector.y = s * x + c * y;

		return vector;
	}

	public static int WrapNumber( int value, int min, int max )
	{
		// The result lies in [min, max). Adding the span before the second modulo maps negative
		// values correctly: −1 in [0,3) gives (−1 + 3) % 3 = 2, and 4 gives 1.
		return ( ( value - min ) % ( max - min ) + ( max - min ) ) % ( max - min ) + min;
	}

	public static float WrapNumber( float value, float min, float max )
	{
		// Steps by whole spans until the value lies in [min, max], with both ends kept, so 370 in
		// [0,360] becomes 10.
		float diff = max - min;

		while ( value < min ) value += diff;

		while ( value > max ) value -= diff;

		return value;
	}

	public static float LerpAngle( float lhs, float rhs, float t )
	{
		return Mathf.LerpAngle( lhs, rhs, t );
	}

	public static ZS_Vector3 LerpAngle( ZS_Vector3 lhs, ZS_Vector3 rhs, float t )
	{
		// Each axis is interpolated along its shortest turn, which suits Euler angles.
		return new ZS_Vector3( LerpAngle( lhs.x, rhs.x, t ), LerpAngle( lhs.y, rhs.y, t ), LerpAngle( lhs.z, rhs.z, t ) );
	}

	public static bool IsProfilerEnabled() { return UnityEngine.Profiling.Profiler.enabled; }

	public static T Clone<T>( T source )
	{
		// Only the static type T is checked, so the runtime object may still fail to serialize.
		if ( !typeof( T ).IsSerializable )
		{
			throw new ArgumentException( "The type must be serializable.", "source" );
		}

		// Don't serialize a null object, simply return the default for that object
		if ( object.ReferenceEquals( source, null ) )
		{
			return default( T );
		}

		// The round trip through a memory stream gives a deep copy of the whole object graph, and
		// the using block disposes the stream.
		IFormatter formatter = new BinaryFormatter();
		Stream stream = new MemoryStream();
		using ( stream )
		{
			formatter.Serialize( stream, source );
			stream.Seek( 0, SeekOrigin.Begin );
			return ( T ) formatter.Deserialize( stream );
		}
	}

}
