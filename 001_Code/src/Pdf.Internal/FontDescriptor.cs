/*
 * Sequential, serializable font record for interop: integer height, width, escapement, orientation
 * and weight, six reserved ints, four chars, then bytes for italic, underline, strike-out, char
 * set and output precision.
 */
using System;
using System.Runtime.InteropServices;

namespace Pdf.Internal
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public struct FontDescriptor
	{
		public int Height;
		public int Width;
		public int Escapement;
		public int Orientation;
		public int Weight;
		public int Reserved1;
		public int Reserved2;
		public int Reserved3;
		public int Reserved4;
		public int Reserved5;
		public int Reserved6;
		/// <summary>
		/// CharSet.Auto on the struct decides whether these chars marshal as one or two bytes.
		/// </summary>
		public char Char1;
		public char Char2;
		public char Char3;
		public char Char4;
		public byte Italic;
		public byte Underline;
		public byte StrikeOut;
		public byte CharSet;
		public byte OutputPrecision;
	}
}
