using System;
using Pdf.Internal;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Pdf.Internal {
	public class StringTokenizer {
		private string[] strings;
		private int index;
		public StringTokenizer(string s, params string[] seps) {
			this.strings = s.Split(seps, StringSplitOptions.RemoveEmptyEntries);
			this.index = 0;
		}
		public StringTokenizer(string s): this(s, new string[]{" "}) {
		}
		public bool HasMore() {
			return index < strings.Length;
		}
		public string Next() {
			string s = strings[index];
			index++;
			return s;
		}
	}
  
  
	public class MatrixHelper
	{
		/// <summary>
		/// Gets the matrix components value safely
		/// </summary>
		/// <param name="mat">matrix</param>
		/// <param name="i">row index</param>
		/// <param name="j">column index</param>
		/// <returns></returns>
		public static float GetMatrixElement(System.Drawing.Drawing2D.Matrix mat, int i, int j)
		{
			var elem = mat.Elements;
			if (j < 2)
				return elem[(i * 2) + j];
			else if (i == 2)
				return 1;
			else
				return 0;
		}
	}

	public class ArrayHelper
	{
		public static void FillRange(float[] array, int from, int to, float val) {
			for (int i = from; i < to; i++)
				array[i] = val;
		}

		/// <summary>
		/// Copies an array of one type into a generic array
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="ary"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification="Part of a generic workaround")]
		public static U[] ToBaseArray<T, U>(T[] ary) where T : U where U:class
		{
			var ret = new U[ary.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = ary[i];
			}
			return ret;
		}

		/// <summary>
		/// Converts an IList into an array
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static T[] ToTypedArray<T>(System.Collections.IList list) {
			if (list == null)
				return new T[0];

			T[] ret = new T[list.Count];
			for (int i = 0; i < ret.Length; i++) {
				ret[i] = (T)list[i];
			}
			return ret;
		}

		/// <summary>
		/// Converts a generic IList into an array
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="U"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static T[] ToTypedArray<T, U>(System.Collections.Generic.IList<U> list) where U:T {
			if (list == null)
				return new T[0];

			T[] ret = new T[list.Count];
			for (int i = 0; i < ret.Length; i++) {
				ret[i] = list[i];
			}
			return ret;
		}

		/// <summary>
		/// Combines two dictionaries
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="dic1"></param>
		/// <param name="dic2"></param>
		public static void MergeInto<T, U>(System.Collections.Generic.Dictionary<T, U> dic1, System.Collections.Generic.Dictionary<T, U> dic2) {
			foreach (var kvp in dic2) {
				dic1[kvp.Key] = kvp.Value;
			}
		}
  
		/// <summary>
		/// Parse an integer
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static int ParseInt(string s)
		{
			return int.Parse(s, CultureInfo.InvariantCulture);
		}
    
		/// <summary>
		/// Parse a hex integer
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static int ParseHex(string s)
		{
			return int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
    
		/// <summary>
		/// Parses a float
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static float ParseFloat(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}
    
		/// <summary>
		/// Converts a float value to int
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public static int FloatBitsToInt(float f)
		{
			byte[] v = BitConverter.GetBytes(f);
			int i = 0;
			for (int k = 0; k < v.Length; k++)
				i = (i << 8) + v[BitConverter.IsLittleEndian ? v.Length - 1 - k : k];
			return i;
		}

		/// <summary>
		/// Shallow clones a list
		/// </summary>
		/// <typeparam name="X"></typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static List<X> CopyList<X>(List<X> list) {
			List<X> l = new List<X>();
			l.AddRange(list);
			return l;
		}

		/// <summary>
		/// Pads a specified size, which is currently multiple of 4
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public static int AlignTo4(int size) {
			return (size + 3) & ~3;
		}

		/// <summary>
		/// Marks a managed exception with a flag to indicate that
		/// the exception was explicitly thrown by the managed code.
		/// </summary>
		/// <param name="ex"></param>
		/// <returns></returns>
		public static Exception MarkException(Exception ex) {
			ex.Data["eo_flag"] = 1;
			return ex;
		}

		/// <summary>
		/// Determines whether the exception is a managed exception explicitly
		/// thrown by the managed code.
		/// </summary>
		/// <param name="ex"></param>
		/// <returns></returns>
		public static bool IsMarked(Exception ex) {
			return (((ex.Data != null) && ex.Data.Contains("eo_flag")) && (((int) ex.Data["eo_flag"]) == 1)); 
		}
  
		/// <summary>
		/// Determines whether an array is empty or null
		/// </summary>
		/// <param name="array"></param>
		/// <returns></returns>
		public static bool IsNullOrEmpty(Array array) {
			return array == null || array.Length == 0;
		}
    
		public static readonly byte[] EmptyBytes = new byte[0];
	}

	class RewindableStream
	{
		Stream stream;
		bool reachedEnd;
		MemoryStream cache;
		int position;
		bool likelyEOS = true;

		byte[] tempArray = new byte[1];


		public RewindableStream(Stream stream) {
			this.stream = stream;
			this.position = (int)stream.Position;
		}

		public bool AtEnd {
			get {
				return reachedEnd;
			}
		}

		public int Position {
			get {
				return position;
			}
			set {
				position = value;
                this.stream.Seek(value, SeekOrigin.Begin);
                if (cache != null)
                    this.cache.Seek(0, SeekOrigin.End);
				likelyEOS = true;
				reachedEnd = position == (int)this.stream.Length;
            }
		}

		private void adjustPosition(bool seek, int offset) {
			if (seek) {
				if (!reachedEnd) {
					reachedEnd = true;
					position += offset;
				}
			}
			else
				position += offset;
		}

		private void revertPosition(int offset) {
			position -= offset;
			if (position < 0)
				throw new Exception();
			reachedEnd = false;
		}

		public int ReadByte() {
			int i = -1;
			if (!likelyEOS) 
			{
				i = cache.ReadByte();
				if (i < 0)
					likelyEOS = true;
			}
			if (i < 0)
				i = stream.ReadByte();
			adjustPosition(i < 0, 1);
			return i;
		}

		public int PeekByte() {
			int u = ReadByte();
			if (u >= 0)
				WriteByte(u);
			return u;
		}

		public int ReadBytes(byte[] buffer, int offset, int count) {
			int r = 0;
			if (cache != null) {
				r = cache.Read(buffer, offset, count);
				if (r < count)
					likelyEOS = true;
			}
			if (r < count)
				r += stream.Read(buffer, offset + r, count - r);
			adjustPosition(r < count, r);
			return r;
		}
    
		public int ReadBytes(byte[] buffer) {
			return ReadBytes(buffer, 0, buffer.Length);
		}

		public string ReadString(int length) {
			byte[] buf = new byte[length];
			this.ReadBytes(buf);
			return Encoding.UTF8.GetString(buf);
		}

		public void WriteByte(int i) {
			this.tempArray[0] = (byte)i;
			this.WriteBytes(this.tempArray, 0, 1);
		}

		public void WriteBytes(byte[] buffer, int offset, int count) {
			if (cache != null && cache.Position > count) {
				cache.Seek(-count, SeekOrigin.Current);
				cache.Write(buffer, offset, count);
				cache.Seek(-count, SeekOrigin.Current);
			}
			else {
				MemoryStream newCache = new MemoryStream();
				for (int i = 0; i < 1000; i++)
					newCache.WriteByte(0);
				newCache.Write(buffer, offset, count);
				if (cache != null && cache.Length > cache.Position) {
					byte[] sub = new byte[cache.Length - cache.Position];
					cache.Read(sub, 0, sub.Length);
					newCache.Write(sub, 0, sub.Length);
				}
				cache = newCache;
				cache.Seek(1000L, SeekOrigin.Begin);
			}
			this.likelyEOS = false;
			
			revertPosition(count);
		}
    
		public void WriteBytes(byte[] buffer) {
			WriteBytes(buffer, 0, buffer.Length);
		}

		public void WriteBytes(string s) {
			byte[] buf = Encoding.UTF8.GetBytes(s); 
			this.WriteBytes(buf);
		}

		public byte[] ReadTail(int preserveCount) {
			int len = (int)stream.Length;
			int readLen = len - preserveCount;
			if (readLen < 0)
				readLen = 0;
			byte[] buffer = new byte[len - readLen];
			Position = readLen;
			this.ReadBytes(buffer);
			return buffer;
		}
    
		public byte[] ReadAt(int startOffset, int length) {
			if (!this.stream.CanSeek) return null;
			long length_sav = this.stream.Position;
			this.stream.Seek(startOffset, SeekOrigin.Begin);
			byte[] buf = new byte[length];
			this.stream.Read(buf, 0, length);
			this.stream.Seek(length_sav, SeekOrigin.Begin);
			return buf;
		}
  }
}
