/*
 * Provides immutable two-, three- and four-item value tuples marked Serializable, with Create
 * helpers that infer the type arguments. Equality is checked item by item through each item's
 * Equals. Equals(object), the IEquatable implementation and != all route through ==. Hashes XOR
 * the item hashes, so equal tuples always hash alike.
 */
#pragma warning disable
public static class Tuples
{
	[System.Serializable]
	public struct Tuple<T1, T2> : System.IEquatable<Tuple<T1, T2>>
	{
		/// <summary>
		/// Calling this() initializes the struct before the auto-property setters run inside the
		/// constructor.
		/// </summary>
		public Tuple(T1 item1, T2 item2)
			: this()
		{
			Item1 = item1;
			Item2 = item2; 
		}

		public T1 Item1 { get; private set; }

		public T2 Item2 { get; private set; }

		public override bool Equals(object obj)
		{
			// A boxed value of any other type fails the 'is' test and yields false instead of
			// throwing at the cast.
			return obj is Tuple<T1, T2> ? this == (Tuple<T1, T2>)obj : false;
		}

		public override int GetHashCode()
		{
			// XOR ignores order. For ints, (1, 2) and (2, 1) both hash to 1 ^ 2 = 3, yet == still
			// tells them apart.
			return Item1.GetHashCode() ^ Item2.GetHashCode();
		}

		public static bool operator ==(Tuple<T1, T2> t1, Tuple<T1, T2> t2)
		{
			return t1.Item1.Equals(t2.Item1) &&
			       t1.Item2.Equals(t2.Item2);
		}

		public static bool operator !=(Tuple<T1, T2> t1, Tuple<T1, T2> t2)
		{
			return !(t1 == t2);
		}

		bool System.IEquatable<Tuple<T1, T2>>.Equals(Tuple<T1, T2> other)
		{
			return this == other;
		}
	}

	/// <summary>
	/// Lets callers write Tuples.Create(1, "a") without spelling out Tuple&lt;int, string&gt;.
	/// </summary>
	public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
	{
		return new Tuple<T1, T2>(item1, item2);
	}
	
	[System.Serializable]
	public struct Tuple<T1, T2, T3> : System.IEquatable<Tuple<T1, T2, T3>>
	{
		public Tuple(T1 item1, T2 item2, T3 item3)
			: this()
		{
			Item1 = item1;
			Item2 = item2;
			Item3 = item3;
		}

		public T1 Item1 { get; private set; }

		public T2 Item2 { get; private set; }

		public T3 Item3 { get; private set; }

		public override bool Equals(object obj)
		{
			return obj is Tuple<T1, T2, T3> ? this == (Tuple<T1, T2, T3>)obj : false;
		}

		public override int GetHashCode()
		{
			return Item1.GetHashCode() ^ Item2.GetHashCode() ^ Item3.GetHashCode();
		}

		public static bool operator ==(Tuple<T1, T2, T3> t1, Tuple<T1, T2, T3> t2)
		{
			// All three items must match, and the check stops at the first mismatch.
			return t1.Item1.Equals(t2.Item1) &&
			       t1.Item2.Equals(t2.Item2) &&
			       t1.Item3.Equals(t2.Item3);
		}

		public static bool operator !=(Tuple<T1, T2, T3> t1, Tuple<T1, T2, T3> t2)
		{
			return !(t1 == t2);
		}

		bool System.IEquatable<Tuple<T1, T2, T3>>.Equals(Tuple<T1, T2, T3> other)
		{
			return this == other;
		}
	}

	public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
	{
		return new Tuple<T1, T2, T3>(item1, item2, item3);
	}
	
	[System.Serializable]
	public struct Tuple<T1, T2, T3, T4> : System.IEquatable<Tuple<T1, T2, T3, T4>>
	{
		public Tuple(T1 item1, T2 item2, T3 item3, T4 item4)
			: this()
		{
			Item1 = item1;
			Item2 = item2;
			Item3 = item3;
			Item4 = item4;
		}

		public T1 Item1 { get; private set; }

		public T2 Item2 { get; private set; }

		public T3 Item3 { get; private set; }

		public T4 Item4 { get; private set; }

		public override bool Equals(object obj)
		{
			return obj is Tuple<T1, T2, T3, T4> ? this == (Tuple<T1, T2, T3, T4>)obj : false;
		}

		public override int GetHashCode()
		{
			return Item1.GetHashCode() ^ Item2.GetHashCode() ^ Item3.GetHashCode() ^ Item4.GetHashCode();
		}

		public static bool operator ==(Tuple<T1, T2, T3, T4> t1, Tuple<T1, T2, T3, T4> t2)
		{
			return t1.Item1.Equals(t2.Item1) &&
			       t1.Item2.Equals(t2.Item2) &&
			       t1.Item3.Equals(t2.Item3) &&
			       t1.Item4.Equals(t2.Item4);
		}

		public static bool operator !=(Tuple<T1, T2, T3, T4> t1, Tuple<T1, T2, T3, T4> t2)
		{
			return !(t1 == t2);
		}

		bool System.IEquatable<Tuple<T1, T2, T3, T4>>.Equals(Tuple<T1, T2, T3, T4> other)
		{
			return this == other;
		}
	}

	/// <summary>
	/// Four-item counterpart of Create; the arguments fill Item1 to Item4 in order.
	/// </summary>
	public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 item1, T2 item2, T3 item3, T4 item4)
	{
		return new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4);
	}
}
