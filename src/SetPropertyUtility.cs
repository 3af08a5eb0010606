/*
 * Assigns a new value through a ref and reports whether it actually changed, so callers can skip
 * follow-up work when nothing did.
 */
using System;

/// <summary>
/// Property setter helper functions. These functions return true in the event of a state change.
/// </summary>
static internal class SetPropertyUtility
{
	public static bool SetColor(ref UnityEngine.Color currentValue, UnityEngine.Color newValue)
	{
		// Compares each channel with exact float equality, so even a tiny difference counts as a
		// change.
		if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
			return false;

		currentValue = newValue;
		return true;
	}

    public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct {
        if ( currentValue.Equals(newValue) ) {
            return false;
        }
        currentValue = newValue;
        return true;
    }
    public static bool SetClass<T>(ref T currentValue, T newValue) where T : class {
        // Two nulls count as equal. A null current value with a non-null new one is always a
        // change.
        if ( (null == currentValue && null == newValue) || (null != currentValue && currentValue.Equals(newValue)) ){
            return false;
        }
        currentValue = newValue;
        return true;
    }
}
