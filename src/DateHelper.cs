/*
 * Converts between DateTime and seconds since the UTC Unix epoch; 86400 maps to one day after it.
 */
using UnityEngine;
using System;

public class DateHelper : MonoBehaviour {

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp) {
	    // Unix timestamp is seconds past epoch
		System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		dtDateTime = dtDateTime.AddSeconds(unixTimeStamp);
		return dtDateTime;
	}

	/// <summary>
	/// DateTime subtraction ignores Kind, so only a UTC input gives a true timestamp.
	/// </summary>
	public static double DateTimeToUnixTimestamp (DateTime dateTime) {
		return (dateTime - new System.DateTime(1970,1,1,0,0,0,0,System.DateTimeKind.Utc)).TotalSeconds;
	}
}
