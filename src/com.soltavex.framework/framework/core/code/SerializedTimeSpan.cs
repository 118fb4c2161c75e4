/*
 * Wraps a TimeSpan so Unity can serialize it, storing whole days, hours, minutes and seconds as
 * four int fields and keeping a non-serialized TimeSpan rebuilt from them. Values enter through
 * the implicit conversion from TimeSpan, which calls the private constructor, and after Unity
 * loads the fields OnAfterDeserialize rebuilds the cached TimeSpan. Properties, comparisons,
 * equality and hashing read that cached value, while arithmetic returns plain TimeSpan results.
 */
using System;
using UnityEngine;

namespace SoltaVex.Core
{
	[Serializable]
	public struct SerializableTimeSpan : IComparable<SerializableTimeSpan>, IComparable<TimeSpan>, IEquatable<SerializableTimeSpan>, IEquatable<TimeSpan>, ISerializationCallbackReceiver, IComparable
	{
		/// <summary>
		/// Each field keeps one TimeSpan component with that component's own sign, so a negative
		/// span stores parts that are negative or zero; anything below a second is not kept.
		/// </summary>
		[SerializeField] private int _seconds;
		[SerializeField] private int _minutes;
		[SerializeField] private int _hours;
		[SerializeField] private int _days;
		
		/// <summary>
		/// Not written by Unity; it holds a value only after the constructor or OnAfterDeserialize
		/// has run, and stays zero in a default-constructed instance.
		/// </summary>
		[NonSerialized] private TimeSpan _timeSpan;
		
		public static readonly SerializableTimeSpan zero = new SerializableTimeSpan(TimeSpan.Zero);
		public static readonly SerializableTimeSpan minValue = new SerializableTimeSpan(TimeSpan.MinValue);
		public static readonly SerializableTimeSpan maxValue = new SerializableTimeSpan(TimeSpan.MaxValue);
		
		/// <summary>
		/// Rebuilds from the four components instead of copying the argument, which truncates to
		/// whole seconds: 1 day 2 h 3 min 4.5 s becomes 1, 2, 3, 4, giving totalSeconds 93784, and
		/// -90 s becomes minutes -1 and seconds -30, which sum back to -90 s.
		/// </summary>
		private SerializableTimeSpan(TimeSpan timeSpan)
		{
			_seconds = timeSpan.Seconds;
			_minutes = timeSpan.Minutes;
			_hours = timeSpan.Hours;
			_days = timeSpan.Days;
			_timeSpan = new TimeSpan(_days, _hours, _minutes, _seconds);
		}
		
		/// <summary>
		/// Always 0, because the stored value never keeps fractions of a second.
		/// </summary>
		public int milliseconds
		{
			get { return _timeSpan.Milliseconds; }
		}
		
		public int seconds
		{
			get { return _timeSpan.Seconds; }
		}
		
		public int minutes
		{
			get { return _timeSpan.Minutes; }
		}
		
		public int hours
		{
			get { return _timeSpan.Hours; }
		}
		
		public int days
		{
			get { return _timeSpan.Days; }
		}
		
		public double totalMilliseconds
		{
			get { return _timeSpan.TotalMilliseconds; }
		}
		
		public double totalSeconds
		{
			get { return _timeSpan.TotalSeconds; }
		}
		
		public double totalMinutes
		{
			get { return _timeSpan.TotalMinutes; }
		}
		
		public double totalHours
		{
			get { return _timeSpan.TotalHours; }
		}
		
		public double totalDays
		{
			get { return _timeSpan.TotalDays; }
		}
		
		public long ticks
		{
			get { return _timeSpan.Ticks; }
		}
		
		/// <summary>
		/// Needed because _timeSpan is non-serialized; without this step a loaded instance would
		/// report zero for every property and compare as zero.
		/// </summary>
		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			_timeSpan = new TimeSpan(_days, _hours, _minutes, _seconds);
		}
		
		/// <summary>
		/// Nothing to do here: the four fields are set in the constructor and never changed
		/// afterwards, so they already match _timeSpan.
		/// </summary>
		void ISerializationCallbackReceiver.OnBeforeSerialize()
		{
			
		}
		
		/// <summary>
		/// Returns a new TimeSpan without changing this instance; the sub-second part of the
		/// argument is kept in the result.
		/// </summary>
		public TimeSpan Add(TimeSpan timeSpan)
		{
			return _timeSpan.Add(timeSpan);
		}
		
		public TimeSpan Duration()
		{
			return _timeSpan.Duration();
		}
		
		public TimeSpan Negate()
		{
			return _timeSpan.Negate();
		}
		
		public TimeSpan Subtract(TimeSpan timeSpan)
		{
			return _timeSpan.Subtract(timeSpan);
		}
		
		/// <summary>
		/// Goes to TimeSpan.CompareTo(object), so obj must be null or a boxed TimeSpan; a boxed
		/// SerializableTimeSpan makes it throw ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			return _timeSpan.CompareTo(obj);
		}
		
		public int CompareTo(SerializableTimeSpan timeSpan)
		{
			return _timeSpan.CompareTo(timeSpan._timeSpan);
		}
		
		public int CompareTo(TimeSpan timeSpan)
		{
			return _timeSpan.CompareTo(timeSpan);
		}
		
		public bool Equals(SerializableTimeSpan timeSpan)
		{
			return _timeSpan.Equals(timeSpan._timeSpan);
		}
		
		public bool Equals(TimeSpan timeSpan)
		{
			return _timeSpan.Equals(timeSpan);
		}
		
		/// <summary>
		/// A boxed SerializableTimeSpan is not a TimeSpan, so passing one here returns false even
		/// when the two values match.
		/// </summary>
		public override bool Equals(object obj)
		{
			return _timeSpan.Equals(obj);
		}
		
		public override int GetHashCode()
		{
			return _timeSpan.GetHashCode();
		}
		
		/// <summary>
		/// Built from the stored fields, which hold the same value as _timeSpan; the unary plus
		/// operator below uses this conversion.
		/// </summary>
		public static implicit operator TimeSpan (SerializableTimeSpan timeSpan)
		{
			return new TimeSpan(timeSpan._days, timeSpan._hours, timeSpan._minutes, timeSpan._seconds);
		}
		
		public static implicit operator SerializableTimeSpan (TimeSpan timeSpan)
		{
			return new SerializableTimeSpan(timeSpan);
		}
		
		/// <summary>
		/// The arithmetic operators return TimeSpan, so a result assigned back to a
		/// SerializableTimeSpan passes through the constructor and loses its sub-second part again.
		/// </summary>
		public static TimeSpan operator + (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan + right;
		}
		
		public static TimeSpan operator + (TimeSpan left, SerializableTimeSpan right)
		{
			return left + right._timeSpan;
		}
		
		public static TimeSpan operator + (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan + right._timeSpan;
		}
		
		public static TimeSpan operator + (SerializableTimeSpan timeSpan)
		{
			return (TimeSpan)timeSpan;
		}
		
		public static TimeSpan operator - (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan - right;
		}
		
		public static TimeSpan operator - (TimeSpan left, SerializableTimeSpan right)
		{
			return left - right._timeSpan;
		}
		
		public static TimeSpan operator - (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan - right._timeSpan;
		}
		
		public static TimeSpan operator - (SerializableTimeSpan timeSpan)
		{
			return -timeSpan._timeSpan;
		}
		
		public static bool operator == (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan == right;
		}
		
		public static bool operator == (TimeSpan left, SerializableTimeSpan right)
		{
			return left == right._timeSpan;
		}
		
		public static bool operator == (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan == right._timeSpan;
		}
		
		public static bool operator != (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan != right;
		}
		
		public static bool operator != (TimeSpan left, SerializableTimeSpan right)
		{
			return left != right._timeSpan;
		}
		
		public static bool operator != (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan != right._timeSpan;
		}
		
		public static bool operator > (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan > right;
		}
		
		public static bool operator > (TimeSpan left, SerializableTimeSpan right)
		{
			return left > right._timeSpan;
		}
		
		public static bool operator > (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan > right._timeSpan;
		}
		
		public static bool operator < (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan < right;
		}
		
		public static bool operator < (TimeSpan left, SerializableTimeSpan right)
		{
			return left < right._timeSpan;
		}
		
		public static bool operator < (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan < right._timeSpan;
		}
		
		public static bool operator >= (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan >= right;
		}
		
		public static bool operator >= (TimeSpan left, SerializableTimeSpan right)
		{
			return left >= right._timeSpan;
		}
		
		public static bool operator >= (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan >= right._timeSpan;
		}
		
		public static bool operator <= (SerializableTimeSpan left, TimeSpan right)
		{
			return left._timeSpan <= right;
		}
		
		public static bool operator <= (TimeSpan left, SerializableTimeSpan right)
		{
			return left <= right._timeSpan;
		}
		
		public static bool operator <= (SerializableTimeSpan left, SerializableTimeSpan right)
		{
			return left._timeSpan <= right._timeSpan;
		}
	}
}
