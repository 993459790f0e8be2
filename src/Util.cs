/*
 * Shared helpers: float comparison within a tolerance, open-range tests, array concatenation,
 * numeric type checks, reflection type searches and scene changes. The static constructor builds
 * the level-name regex once, and GetNumeroFase reuses it. LoadScene updates
 * CompleteProjectileTrajectory before handing off to the Loading scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Debug=UnityEngine.Debug;
using UnityEngine;

public static class Util
{
	private const float EPSILON = 0.001f;
	private const string LEVEL_REGEX_EXPRESSION = "Level([0-9]+)";
	private static Regex sRegexLevelIndexExtractor;

	static Util()
	{
		sRegexLevelIndexExtractor = new Regex(LEVEL_REGEX_EXPRESSION);
	}

	public static long TicksToHours(this long ticks)
	{
		// A tick is 100 ns, so 10,000,000 ticks make a second. For example, 72,000,000,000 ticks
		// are 7,200 s, which is 2 hours; integer division drops partial hours.
		return ticks / 10000000 / 60 / 60;
	}

	/// <summary>
	/// With Conditional, calls to this method and their argument evaluation disappear unless
	/// UNITY_EDITOR is defined. On failure it pauses the editor and throws with a stack trace that
	/// skips this frame.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void AssertTrue(bool condition, string msg)
	{
		if (!condition)
		{
			Debug.Break();
			throw new InvalidOperationException("Assert failed: " + msg + "\n" +
			                                    new StackTrace(1).ToString());
		}
	}

	public static bool Aproximate(this float num1, float num2, float precision = EPSILON)
	{
		// The comparison is strict. With the default 0.001, 1.0 and 1.0005 match, while 1.0 and
		// 1.01 do not.
		return Mathf.Abs(num1 - num2) < precision;
	}

	public static int Compare(this float num1, float num2, float precision = EPSILON)
	{
		var diff = num1 - num2;
		// Returns 0 within the tolerance, otherwise the sign of the difference: 2.5 vs 1.0 gives
		// 1, and 1.0 vs 2.5 gives -1.
		return Mathf.Abs(diff) < precision ? 0 : (int)Mathf.Sign(diff);
	}

	public static bool Between(this int value, int lesser, int greater)
	{
		// Compares doubled distance from the midpoint with the width, so the bounds may come in
		// either order and are excluded. Value 5 in (0, 10) gives |10 - 10| = 0 < 10, true; value
		// 10 gives 10 < 10, false.
		return Mathf.Abs(value*2 - (greater + lesser)) < Mathf.Abs(greater - lesser);
	}

	public static bool Between(this float value, float lesser, float greater)
	{
		return Mathf.Abs(value*2 - (greater + lesser)) < Mathf.Abs(greater - lesser);
	}

	public static IEnumerable<Transform> GetChildren(this Transform parent)
	{
		return IEnumerableExtensions.Range(0, parent.childCount).Select(delegate(int idx)
		{
			return parent.GetChild(idx);
		});
	}

	public static T GetComponent<T>(this Component component, bool force)
		where T : Component
	{
		return component.GetComponent<T>();
	}

	public static T GetComponent<T>(this GameObject gameObject, bool force)
		where T : Component
	{
		return gameObject.GetComponent<T>();
	}

	public static T[] Merge<T>(T[] first, T[] second)
	{
		// Keeps input order: Merge({1, 2}, {3}) gives {1, 2, 3}, with the second array starting at
		// index first.Length.
		var merged = new T[first.Length + second.Length];
		first.CopyTo(merged, 0);
		second.CopyTo(merged, first.Length);
		return merged;
	}

	public static T[] Merge<T>(T[] first, T[] second, T[] third)
	{
		var merged = new T[first.Length + second.Length + third.Length];
		first.CopyTo(merged, 0);
		second.CopyTo(merged, first.Length);
		third.CopyTo(merged, first.Length+second.Length);
		return merged;
	}

	public static T[] Merge<T>(T[] first, T[] second, T[] third, T[] fourth)
	{
		var merged = new T[first.Length + second.Length + third.Length + fourth.Length];
		first.CopyTo(merged, 0);
		second.CopyTo(merged, first.Length);
		third.CopyTo(merged, first.Length + second.Length);
		fourth.CopyTo(merged, first.Length + second.Length + third.Length);
		return merged;
	}

	public static TNumber Get<TNumber>(TNumber value) where TNumber : struct, IComparable, IFormattable, IConvertible, IComparable<TNumber>, IEquatable<TNumber>
	{
		return value;
	}

	public static TEnum Get<TEnum>(ValueType value) where TEnum : struct, IComparable, IFormattable, IConvertible
	{
		return (TEnum)(object)value;
	}

	public static bool IsNumeric(this ValueType value)
	{
		return value is byte ||
			value is int ||
			value is long ||
			value is sbyte ||
			value is ushort ||
			value is uint ||
			value is ulong ||
			value is decimal ||
			value is double ||
			value is float;
	}

	public static bool IsFloat(this ValueType value)
	{
		return value is decimal ||
			value is double ||
			value is float;
	}

	public static bool IsInteger(this ValueType value)
	{
		return value is byte ||
			value is int ||
			value is long ||
			value is sbyte ||
			value is ushort ||
			value is uint ||
			value is ulong;
	}

	public static void Repeat(int times, Action action)
	{
		// Post-decrement runs the action 'times' times; zero or a negative count runs it not at
		// all.
		while (times-- > 0)
		{
			action();
		}
	}

	public static object GetDefault(this Type type)
	{
		if (type == null)
		{
			throw new ArgumentNullException("type");
		}
		
		// Value types get a fresh default instance, such as 0 or false; reference types get null.
		if (type.IsValueType)
		{
			return Activator.CreateInstance(type);
		}
 
		return null;
	}

	public static IEnumerable<Type> GetSubclasses<T>(bool concreteOnly)
	{
		return GetSubclasses(typeof(T), concreteOnly);
	}
	
	public static IEnumerable<Type> GetSubclasses(this Type parent, bool concreteOnly)
	{
		// Only the parent's own assembly is scanned. concreteOnly also drops abstract types and
		// interfaces.
		return parent.Assembly.GetTypes().Where(delegate(Type type)
		{
			return concreteOnly ?
				!type.IsAbstract &&
				!type.IsInterface &&
				type.IsSubclassOf(parent) : type.IsSubclassOf(parent);
		});
	}

	public static IEnumerable<Type> GetImplementing<T>(bool concreteOnly)
	{
		return GetImplementing(typeof(T), concreteOnly);
	}

	public static IEnumerable<Type> GetImplementing(this Type parentInterface, bool concreteOnly)
	{
		return parentInterface.Assembly.GetTypes().Where(delegate(Type type)
		{
			return concreteOnly ?
				!type.IsAbstract &&
				!type.IsInterface &&
				type.GetInterfaces().Contains(parentInterface) : type.GetInterfaces().Contains(parentInterface);
		});
	}

	public static void LoadScene(string value)
	{
		LayerManager.Instance.AddLayerOnTop(LayerManager.Layers.PreLoadingBlackAlpha, true);

		Constantes.SetSceneToLoad(value);

		//Remove 1 try. This is acceptable because, it is only called when the screen is changed.
		if (Application.loadedLevelName.StartsWith("Level"))
		{
			CompleteProjectileTrajectory.DecLimitedTries();
		}

		// Reloading the same scene keeps the per-level activation; going to any other scene clears
		// it.
		if (!Application.loadedLevelName.Equals(value))
		{
			CompleteProjectileTrajectory.SetActiveForLevel(false);
		}

		Application.LoadLevel("Loading");
	}

	public static int GetNumeroFase()
	{
		var match = sRegexLevelIndexExtractor.Match(Application.loadedLevelName);
		if (match.Success)
		{
			// Group 1 holds the digits after 'Level' in the scene name, so 'Level12' gives 12; a
			// name with no match gives -1.
			return int.Parse(match.Groups[1].Value);
		}
		return -1;
	}  
}
