/*
 * Decodes a compact length-prefixed text format into a tree of name and value entries. Headers
 * containing '!' are followed by a child count and the children's encoded strings.
 */
using System;
using System.Text;

namespace App.Internal
{
	public class StateEntry
	{
		private string name;
		private string value;
		private StateEntry[] children;

		private static StateEntry[] emptyChildren = new StateEntry[0];

		private StateEntry(string name, string value, StateEntry[] children)
		{
			this.name = name;
			this.value = value;
			this.children = children;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Value
		{
			get
			{
				return value;
			}
		}

		public StateEntry[] Children
		{
			get
			{
				if (children == null)
					return emptyChildren;
				return children;
			}
		}

		public static StateEntry Parse(string text)
		{
			if (text == null || text.Length < 2)
				return null;

			StateReader reader = new StateReader(text);
			string header = reader.ReadString();
			StateEntry[] children = null;

			// The name ends at the first '!' for entries with children or at the first ':'
			// otherwise; "a:b" gives name "a" and value "b".
			int separator = header.IndexOf('!');
			if (separator >= 0)
			{
				int count = reader.ReadInt();
				children = new StateEntry[count];
				for (int i = 0; i < children.Length; i++)
					children[i] = Parse(reader.ReadString());
			}
			else
				separator = header.IndexOf(':');

			string name = header.Substring(0, separator);
			string value = header.Substring(separator + 1);

			// Characters are narrowed back to bytes and decoded as UTF-8, then the escape
			// sequences \col and \exc become ':' and '!'.
			byte[] bytes = new byte[value.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte)value[i];
			value = Encoding.UTF8.GetString(bytes);
			value = value.Replace("\\col", ":");
			value = value.Replace("\\exc", "!");

			return new StateEntry(name, value, children);
		}

		private class StateReader
		{
			private string text;
			private int position;

			public StateReader(string text)
			{
				this.text = text;
				position = 0;
			}

			public int ReadInt()
			{
				// A first byte below 128 is the value itself, so 5 reads as 5; otherwise that byte
				// is skipped and the next four form a big-endian number, so 0,0,1,0 reads as 256.
				byte first = (byte)text[position++];
				if (first < 128)
					return first;

				byte b1 = (byte)text[position++];
				byte b2 = (byte)text[position++];
				byte b3 = (byte)text[position++];
				byte b4 = (byte)text[position++];
				return (b1 << 24) + (b2 << 16) + (b3 << 8) + b4;
			}

			public string ReadString()
			{
				int length = ReadInt();
				string result = text.Substring(position, length);
				position += length;
				return result;
			}
		}
	}
}
