using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The sequence helpers the scripts use without importing System.Linq; they hand on to it.
/// </summary>
public static class IEnumerableExtensions
{
	public static IEnumerable<int> Range(int start, int count)
	{
		return Enumerable.Range(start, count);
	}

	public static T[] ToArray<T>(this IEnumerable<T> source)
	{
		return Enumerable.ToArray(source);
	}

	public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
	{
		return Enumerable.Select(source, selector);
	}

	public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.Where(source, predicate);
	}

	/// <summary>
	/// Taking an array keeps this the better match where System.Linq is imported too.
	/// </summary>
	public static bool Contains<T>(this T[] source, T value)
	{
		return Array.IndexOf(source, value) >= 0;
	}

	public static IEnumerable<T> Cast<T>(this IEnumerable source)
	{
		return Enumerable.Cast<T>(source);
	}

	public static IEnumerable<T> NewOrderBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
	{
		return Enumerable.OrderBy(source, keySelector);
	}
}
