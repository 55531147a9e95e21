using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Galderex.Devices.ZK
{
	public static class Extensions
	{
		/// <summary>
		/// Returns every standard value of the converter's enum, in declaration order.
		/// </summary>
		public static List<T> ConvertToList<T>(EnumConverter converter)
		{
			return converter.GetStandardValues().Cast<T>().ToList();
		}

		/// <summary>
		/// Compares the values, not the references; two nulls are equal, a null and an array are not.
		/// </summary>
		public static bool ValuesEqual(this int[] values, int[] other)
		{
			if (values == null || other == null) { return values == other; }
			return values.SequenceEqual(other);
		}

		public static long AsLong(this string value, long defaultValue)
		{
			return long.TryParse(value, out long result) ? result : defaultValue;
		}

		public static long? AsLongNullable(this string value)
		{
			return long.TryParse(value, out long result) ? result : null;
		}

		public static string RemoveAllLetters(this string value)
		{
			return value == null ? null : new string(value.Where(c => !char.IsLetter(c)).ToArray());
		}
	}
}
