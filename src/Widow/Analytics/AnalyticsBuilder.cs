/*
 * Fluent key-value bag of event data handed to every AnalyticsType.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Widow.Analytics {
	
	public class AnalyticsBuilder {
		
		Dictionary<DataType, System.Object> data;

		public AnalyticsBuilder ()	{
			data = new Dictionary<DataType, System.Object>();
		}

		public AnalyticsBuilder Add(DataType dataType, System.Object val)	{
			// Dictionary.Add throws on a repeated DataType, so each key can be added only once per
			// builder.
			data.Add (dataType, val);
			return this;
		}

		/// <summary>
		/// Stops at the first missing type, logs it and returns false; with no arguments it returns
		/// true.
		/// </summary>
		public bool assert(params DataType[] typesToAssert)	{
			foreach (DataType d in typesToAssert)	{
				if (!this.data.ContainsKey(d))	{
					Debug.LogError("Analytics Assertion failed for " + d);
					return false;
				}
			}
			return true;
		}

		public System.Object GetVal(DataType dataType)	{
			if (data.ContainsKey (dataType))
				return data [dataType];
			else
				return null;
		}

		/// <summary>
		/// Unlike GetVal, this throws KeyNotFoundException for a missing key.
		/// </summary>
		public System.Object this[DataType i] {
			get {
				return data[i];
			}
		}
	}
}
