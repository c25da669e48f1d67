// Stand-in for the Small Basic runtime: the value type that every variable of a Small Basic program holds.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.SmallBasic.Library
{
	public delegate void SmallBasicCallback();

	public struct Primitive
	{
		private readonly string text;

		private readonly Dictionary<string, Primitive> items;

		private Primitive(string text, Dictionary<string, Primitive> items)
		{
			this.text = text;
			this.items = items;
		}

		internal bool IsNumber => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

		internal double Number => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0;

		/// <summary>
		/// An array gives an empty string in this stub, while Small Basic writes out its
		/// index=value pairs, such as 1=a;2=b;.
		/// </summary>
		public override string ToString() => text ?? "";

		public override bool Equals(object other) => other is Primitive primitive && this == primitive;

		public override int GetHashCode() => ToString().ToLowerInvariant().GetHashCode();

		public static implicit operator Primitive(string text) => new Primitive(text, null);

		public static implicit operator Primitive(int number) => (double)number;

		public static implicit operator Primitive(double number) => new Primitive(number.ToString(CultureInfo.InvariantCulture), null);

		public static implicit operator bool(Primitive value) => string.Equals(value.text, "True", StringComparison.OrdinalIgnoreCase);

		public static Primitive operator +(Primitive left, Primitive right) => left.IsNumber && right.IsNumber ? left.Number + right.Number : (Primitive)(left.ToString() + right.ToString());

		public static Primitive operator -(Primitive left, Primitive right) => left.Number - right.Number;

		public static Primitive operator *(Primitive left, Primitive right) => left.Number * right.Number;

		public static bool operator <(Primitive left, Primitive right) => left.Number < right.Number;

		public static bool operator >(Primitive left, Primitive right) => left.Number > right.Number;

		public static bool operator <=(Primitive left, Primitive right) => left.Number <= right.Number;

		public static bool operator >=(Primitive left, Primitive right) => left.Number >= right.Number;

		public static bool operator ==(Primitive left, Primitive right) => string.Equals(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);

		public static bool operator !=(Primitive left, Primitive right) => !(left == right);

		public static Primitive GetArrayValue(Primitive array, Primitive index) => array.items != null && array.items.TryGetValue(index.ToString(), out Primitive value) ? value : default(Primitive);

		public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
		{
			var items = array.items == null ? new Dictionary<string, Primitive>() : new Dictionary<string, Primitive>(array.items);
			items[index.ToString()] = value;
			return new Primitive(null, items);
		}
	}
}
