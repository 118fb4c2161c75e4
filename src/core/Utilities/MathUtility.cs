/*
 * Generic minimum, maximum and clamp helpers for any type comparable to itself, rejecting null
 * arguments and comparing only through CompareTo.
 */
using System;

using UnityEngine;

public class MathUtility
{
    public MathUtility()
    { }

    /// <summary>
    /// On a tie CompareTo returns 0, so b is returned; Max below does the same.
    /// </summary>
    public static T Min<T> (T a, T b) where T : IComparable<T>
    {
        // For value types these null checks never fire; only reference types can throw here.
        if (a == null) throw new ArgumentNullException("a");
        if (b == null) throw new ArgumentNullException("b");
        
        return (a.CompareTo(b) < 0 ? a : b);
    }

    public static T Min<T> (params T[] args) where T : IComparable<T>
    {
        if (args == null) throw new ArgumentNullException("args");
        if (args.Length == 0) throw new ArgumentException("'args' cannot cannot have a length of 0");

        // Scans once, and only a strictly smaller value replaces the current minimum, so for 3, 1,
        // 1 the first 1 is kept.
        T min = args[0];
        for (int i = 1; i < args.Length; i++)
        {
            if (min.CompareTo(args[i]) > 0)
            {
                min = args[i];
            }
        }
        return min;
    }

    public static T Max<T> (T a, T b) where T : IComparable<T>
    {
        if (a == null) throw new ArgumentNullException("a");
        if (b == null) throw new ArgumentNullException("b");
        
        return (a.CompareTo(b) > 0 ? a : b);
    }

    public static T Max<T> (params T[] args) where T : IComparable <T>
    {
        if (args == null) throw new ArgumentNullException("args");
        if (args.Length == 0) throw new ArgumentException("'args' cannot cannot have a length of 0");

        T max = args[0];
        for (int i = 1; i < args.Length; i++)
        {
            if (max.CompareTo(args[i]) < 0)
            {
                max = args[i];
            }
        }
        return max;
    }

    public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
    {
	    if (value == null) throw new ArgumentNullException("value");
	    if (min == null) throw new ArgumentNullException("min");
	    if (max == null) throw new ArgumentNullException("max");

        // Swapping lets Clamp(5, 10, 0) behave like Clamp(5, 0, 10) and return 5.
        if(min.CompareTo(max) > 0) //swap min and max if they were passed in backwards
        {
            T placeholder = min;
            min = max;
            max = placeholder;
        }

	    // Values below min return min and values above max return max, so Clamp(12, 0, 10) gives
	    // 10.
	    return value.CompareTo(min) < 0 ? min : (value.CompareTo(max) > 0 ? max : value);
    }
}
