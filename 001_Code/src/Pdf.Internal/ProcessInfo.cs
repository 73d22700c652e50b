/*
 * Serializable process record; its IntPtr handle fields take the platform's pointer width.
 */
using System;

namespace Pdf.Internal
{
	[Serializable]
	public struct ProcessInfo
	{
		public IntPtr Handle;
		public int Id;
		public IntPtr ParentHandle;
		public IntPtr ModuleHandle;
		public int Flags;
		public int ExitCode;
		public int ThreadCount;
	}
}
