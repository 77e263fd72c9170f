/*
 * Wraps a string as both an identifier and a display name, converting implicitly to and from
 * string.
 */
using System;

[Serializable]
public class MyString : IIdentifiable, IDisplayName
{
		private readonly string _value;

		public MyString (string value)
		{
				this._value = value;
		}

		public string Id {
				// Returning this triggers the implicit string conversion, so both properties give
				// the wrapped value.
				get { return this;}
		}

		public string DisplayName {
				get { return this; }
		}

		public static implicit operator string(MyString d)
		{
				return d._value;
		}

		public static implicit operator MyString(string d)
		{
				return new MyString(d);
		}

}
