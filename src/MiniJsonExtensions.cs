/*
 * Extension methods that encode Hashtables and string dictionaries to JSON text, and decode JSON
 * text back, through MiniJSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MiniJsonExtensions
{
	public static string toJson( this Hashtable obj )
	{
		return MiniJSON.jsonEncode( obj );
	}


	public static string toJson( this Dictionary<string,string> obj )
	{
		return MiniJSON.jsonEncode( obj );
	}


	public static ArrayList arrayListFromJson( this string json )
	{
		// The as cast returns null, instead of throwing, when the decoded top-level value is not
		// an array.
		return MiniJSON.jsonDecode( json ) as ArrayList;
	}


	public static Hashtable hashtableFromJson( this string json )
	{
		return MiniJSON.jsonDecode( json ) as Hashtable;
	}
}
