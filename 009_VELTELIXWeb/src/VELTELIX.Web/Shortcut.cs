using System;
using System.Web;
using System.Drawing.Design;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using System.Resources;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Globalization;

namespace VELTELIX.Web
{
	/// <summary>
	/// Structure defines a shortcut.
	/// </summary>
	[TypeConverter(typeof(ShortcutConverter))]
	public struct Shortcut
	{
			internal class ShortcutConverter : TypeConverter
			{
					public override bool CanConvertFrom(ITypeDescriptorContext context,
							System.Type sourceType)
					{
							if (sourceType == typeof(string))
									return true;
							return base.CanConvertFrom(context, sourceType);
					}

					public override Object ConvertFrom(ITypeDescriptorContext context,
							CultureInfo culture, Object value)
					{
							if (value is string)
									return Shortcut.Parse((string)value);
							return base.ConvertFrom(context, culture, value);
					}

			}

			private const int CtrlMask = 0x00010000;
			private const int ShiftMask = 0x00020000;
			private const int AltMask = 0x00040000;


			private int keys;
			private static Hashtable keyNames;

			/// <summary>
			/// Represents a shortcut with no key assigned.
			/// </summary>
			public static Shortcut Empty;

			static Shortcut()
			{
					Empty = new Shortcut((String)null);
					keyNames = new Hashtable();
					keyNames["ENTER"] = (short)13;
					keyNames["BACKSPACE"] = (short)8;
					keyNames["TAB"] = (short)9;
					keyNames["ESC"] = (short)27;
					keyNames["INSERT"] = (short)45;
					keyNames["DELETE"] = (short)46;
					keyNames["HOME"] = (short)36;
					keyNames["END"] = (short)35;
					keyNames["F1"] = (short)112;
					keyNames["F2"] = (short)113;
					keyNames["F3"] = (short)114;
					keyNames["F4"] = (short)115;
					keyNames["F5"] = (short)116;
					keyNames["F6"] = (short)117;
					keyNames["F7"] = (short)118;
					keyNames["F8"] = (short)119;
					keyNames["F9"] = (short)120;
					keyNames["F10"] = (short)121;
					keyNames["F11"] = (short)122;
					keyNames["F12"] = (short)123;
			}


			/// <summary>
			/// Initialize the shortcut with the specified text
			/// </summary>
			/// <param name="shortcut">Specified shortcuts' display text</param>
		public Shortcut(string shortcut)
		{
			keys = 0;
			if (shortcut != null) {
				ParseText(shortcut);
			}
		}

			internal Shortcut(int shortcut)
			{
					keys = shortcut;
			}

		internal int RawValue
		{
			get {
				return keys;
			}
			set {
				keys = value;
			}
		}

			/// <summary>
			/// If the 'Ctrl' is keydown
			/// </summary>
			public bool Ctrl
			{
					get
					{
						return (keys & CtrlMask) != 0;
					}
			set {
				keys &= ~CtrlMask;
				if (value)
				{
					keys |= CtrlMask;
				}
			}
			}

			/// <summary>
			/// If the 'Shift' is keydown
			/// </summary>
			public bool Shift
			{
					get
					{
						return (keys & ShiftMask) != 0;
					}
			set {
				keys &= ~ShiftMask;
				if (value)
				{
					keys |= ShiftMask;
				}
			}
			}

			/// <summary>
			/// If the 'Alt' is keydown
			/// </summary>
			public bool Alt
			{
					get
					{
						return (keys & AltMask) != 0;
					}
			set {
				keys &= ~AltMask;
				if (value)
				{
					keys |= AltMask;
				}
			}
			}

			/// <summary>
			/// A key which is specified as key code
			/// </summary>
			public short KeyCode
			{
					get
					{
							return (short)(keys & 0xffff);
					}
					set
					{
							keys &= ~0xffff;
							keys |= value & 0xffff;
					}
			}

			/// <summary>
			/// Display the shortcut as text;
			/// </summary>
			/// <returns></returns>
			public override string ToString()
			{
					if (KeyCode == 0)
							return string.Empty;

					string ret = string.Empty;
					if (Ctrl) ret = "Ctrl+";
					if (Shift) ret += "Shift+";
					if (Alt) ret += "Alt+";

					bool found = false;
					short keycode = KeyCode;
					foreach (DictionaryEntry entry in keyNames)
					{
							if ((short)entry.Value == keycode)
							{
								ret += "" + entry.Key;
								found = true;
								break;
							}
					}
					if (!found)
					{
							ret += ((char)keycode).ToString();
					}
					return ret;
			}

			private void ParseText(string txt)
			{
					string[] parts = txt.Split(new char[] { '+' });
					for (int i = 0; i < parts.Length; i++)
					{
							string key = parts[i].Trim();
							if (key != string.Empty)
							{
									if (string.Compare(key, "Ctrl", true) == 0)
											Ctrl = true;
									else if (string.Compare(key, "Alt", true) == 0)
											Alt = true;
									else if (string.Compare(key, "Shift", true) == 0)
											Shift = true;
									else
									{
											key = key.ToUpper();
											object namedCode = keyNames[key];
											if (namedCode != null)
													KeyCode = (short)namedCode;
											else
											{
													char firstChar = key[0];
													if (char.IsLetter(firstChar))
															firstChar = char.ToUpper(firstChar);
													KeyCode = (short)firstChar;
											}
									}
							}
					}
			}


			// Summary:
			//     Converts the specified string to its Shortcut equivalent.
			//
			// Parameters:
			//   s:
			//     The string to convert. This is a combination of "Alt", "Ctrl",
			//     "Shift" and a key, concatenated with a "+".
			//
			// Returns:
			//     A Shortcut that represents the converted s.
			public static Shortcut Parse(string s)
			{
					Shortcut short_cut = new Shortcut();
					short_cut.ParseText(s);
					return short_cut;
			}

			/// <summary>
			/// Return whether the two specified shortcut are equal
			/// </summary>
			/// <param name="left"></param>
			/// <param name="right"></param>
			/// <returns></returns>
			public static bool operator == (Shortcut left, Shortcut right)
			{
						return left.keys == right.keys;
			}

			/// <summary>
			/// Return whether the two specified shortcut are not equal
			/// </summary>
			/// <param name="left"></param>
			/// <param name="right"></param>
			/// <returns></returns>
			public static bool operator != (Shortcut left, Shortcut right)
			{
					return left.keys != right.keys;
			}

			/// <summary>
			/// Determines whether the specified object is a Shortcut equal to this one.
			/// </summary>
			/// <param name="obj">The object to compare with the current Shortcut.</param>
			/// <returns>
			/// true if the objects are the same; otherwise, false.
			/// </returns>
			[EditorBrowsable(EditorBrowsableState.Never)]
			public override bool Equals(object obj)
			{
					return (obj is Shortcut) && keys == ((Shortcut)obj).keys;
			}


			/// <summary>
			/// Returns the hash code for the Shortcut.
			/// </summary>
			/// <returns>
			/// An integer value that specifies the hash code for this Shortcut.
			/// </returns>
			public override int GetHashCode()
			{
					return keys;
			}
}
}
