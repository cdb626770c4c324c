/*
 * Wraps an int as a quiz card identifier whose Equals, == and hash code all compare only the
 * wrapped number, with explicit casts to and from int.
 */
namespace Model.Quiz
{
	public class QuizcardId
	{
		public QuizcardId (int value)
		{
			Value = value;
		}

		private int Value
		{
			get;
			set;
		}

		public override bool Equals (object other)
		{
			var otherId = other as QuizcardId;
			// The as cast yields null for objects of any other type, so those compare unequal.
			return !object.ReferenceEquals (otherId, null) && Value == otherId.Value;
		}

		public override int GetHashCode ()
		{
			return Value;
		}

		public override string ToString ()
		{
			return string.Format ("[card id: {0}]", Value);
		}

		public static bool operator == (QuizcardId a, QuizcardId b)
		{
			// ReferenceEquals is used so the null checks don't call this operator recursively.
			var aIsNull = object.ReferenceEquals (a, null);
			var bIsNull = object.ReferenceEquals (b, null);

			if (aIsNull && bIsNull)
				return true;

			if (aIsNull || bIsNull)
				return false;
			
			return a.Value == b.Value;
		}

		public static bool operator != (QuizcardId a, QuizcardId b)
		{
			return !(a == b);
		}

		public static explicit operator QuizcardId (int value)
		{
			return new QuizcardId (value);
		}

		public static explicit operator int (QuizcardId value)
		{
			return value.Value;
		}
	}
}
