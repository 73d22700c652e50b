/*
 * Reads and writes blittable values between managed code and unmanaged memory. Pointer reads
 * resolve enums to their underlying type, read int and uint with Marshal.ReadInt32, and send other
 * structs through Marshal.PtrToStructure. Byte conversions go through a temporary HGlobal block
 * sized by Marshal.SizeOf. Pointer arithmetic and parsing follow IntPtr.Size, so they work in both
 * 32-bit and 64-bit processes.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;

namespace Host.Internal
{
	internal class MarshalHelper
	{
		public static T ReadStructAt<T>(IntPtr pointer) where T : struct
		{
			Type type = typeof(T);
			if (typeof(Enum).IsAssignableFrom(type))
			{
				type = Enum.GetUnderlyingType(type);
			}
			if (type == typeof(int))
			{
				object intValue = Marshal.ReadInt32(pointer);
				// A boxed int unboxes both to int and to an enum whose underlying type is int.
				return (T)intValue;
			}
			if (type == typeof(uint))
			{
				uint uintValue = (uint)Marshal.ReadInt32(pointer);
				return (T)((object)uintValue);
			}
			return (T)Marshal.PtrToStructure(pointer, typeof(T));
		}

		public static int SizeOfType(Type type)
		{
			if (typeof(Enum).IsAssignableFrom(type))
			{
				type = Enum.GetUnderlyingType(type);
			}
			return Marshal.SizeOf(type);
		}

		public static T ReadStructAndAdvance<T>(ref IntPtr pointer) where T : struct
		{
			T result = ReadStructAt<T>(pointer);
			// Advances by the marshaled size, for example 4 bytes after reading an int, so
			// repeated calls walk an array of T.
			pointer = OffsetPointer(pointer, SizeOfType(typeof(T)));
			return result;
		}

		public static IntPtr OffsetPointer(IntPtr pointer, int offset)
		{
			if (IntPtr.Size == 4)
			{
				pointer = new IntPtr(pointer.ToInt32() + offset);
			}
			else
			{
				pointer = new IntPtr(pointer.ToInt64() + (long)offset);
			}
			return pointer;
		}

		public static T ReadStructAtOffset<T>(IntPtr ptr, int offset) where T : struct
		{
			ptr = OffsetPointer(ptr, offset);
			return ReadStructAt<T>(ptr);
		}

		// Converts a structure to bytes.
		public static byte[] StructToBytes<T>(T value) where T : struct
		{
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			// false, because the block is fresh and holds no old content to destroy first.
			Marshal.StructureToPtr(value, intPtr, false);
			Marshal.Copy(intPtr, array, 0, num);
			Marshal.FreeHGlobal(intPtr);
			return array;
		}

		// Converts bytes to a structure.
		public static T BytesToStruct<T>(byte[] data, int offset = 0) where T : struct
		{
			int num = Marshal.SizeOf(typeof(T));
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			// Copies exactly SizeOf(T) bytes starting at offset, so data must hold at least offset
			// plus that size.
			Marshal.Copy(data, offset, intPtr, num);
			T result = (T)((object)Marshal.PtrToStructure(intPtr, typeof(T)));
			Marshal.FreeHGlobal(intPtr);
			return result;
		}

		// Copy struct from stream
		public static T ReadStructFromStream<T>(Stream stream) where T : struct
		{
			int num = Marshal.SizeOf(typeof(T));
			byte[] array = new byte[num];
			stream.Read(array, 0, array.Length);
			return BytesToStruct<T>(array);
		}

		public static IntPtr ParsePointer(string text)
		{
			if (IntPtr.Size == 4)
			{
				// The text is a decimal number in the invariant culture.
				int value = int.Parse(text, CultureInfo.InvariantCulture);
				return new IntPtr(value);
			}
			long value2 = long.Parse(text, CultureInfo.InvariantCulture);
			return new IntPtr(value2);
		}

		public static string ReadBstrAndFree(IntPtr bstr)
		{
			if (bstr == IntPtr.Zero)
			{
				return null;
			}
			string text = Marshal.PtrToStringBSTR(bstr);
			Marshal.FreeBSTR(bstr);
			// Both a null pointer and an empty BSTR give null; any non-null BSTR is freed here, so
			// the caller must not free it again.
			if (text == string.Empty)
			{
				text = null;
			}
			return text;
		}

		public static void ReleaseComObject(object comObject)
		{
			if (comObject != null)
			{
				Marshal.ReleaseComObject(comObject);
			}
		}

		public static int PointerToInt(IntPtr pointer)
		{
			if (IntPtr.Size == 4)
			{
				return pointer.ToInt32();
			}
			// Keeps only the low 32 bits, so 0x100000005 becomes 5.
			long num = (long)((ulong)uint.MaxValue);
			long num2 = pointer.ToInt64();
			num2 &= num;
			return (int)num2;
		}
	}
}
