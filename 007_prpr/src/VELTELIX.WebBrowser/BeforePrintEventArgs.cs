/*
 * Carries the settings for one print request between the host and event handlers and decides
 * whether printing goes ahead. Initialize stores the page limit and the script origin, then calls
 * UpdateSettings. UpdateSettings takes a resolution from the page settings, or from the default
 * printer through the native print dialog, copies the printer settings and sets the action.
 * Handlers may then call UpdateSettings, Cancel or Continue. Serialize writes the action and,
 * unless it is Cancel, the printer and page values converted to device units at that resolution
 * and to micrometres.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using App.Internal;

namespace VELTELIX.WebBrowser
{
	/// <summary>
	/// Represents the event arguments passed to BeforePrint event.
	/// </summary>
	public class BeforePrintEventArgs : EventArgs
	{
		private bool isFromScript;

		private PrinterSettings currentPrinterSettings;

		private PageSettings currentPageSettings;

		private int maxPageCount;

		private int resolution;

		/// <summary>
		/// Starts as ShowDialog; UpdateSettings, Cancel and Continue overwrite it, and Serialize
		/// writes it first.
		/// </summary>
		private CertificateMode action = CertificateMode.ShowDialog;

		/// <summary>
		/// The two PrintDlg bindings differ only in structure layout, and ReadDefaultResolution
		/// picks one by pointer size.
		/// </summary>
		[DllImport("comdlg32.dll", EntryPoint = "PrintDlg", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool PrintDlg32(ref BeforePrintEventArgs.PrintDialog32 dialog);

		[DllImport("comdlg32.dll", EntryPoint = "PrintDlg", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool PrintDlg64(ref BeforePrintEventArgs.PrintDialog64 dialog);

		[DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
		private static extern int GetDeviceCaps(IntPtr hdc, int index);

		[DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
		private static extern bool DeleteDC(IntPtr hdc);

		internal void Initialize(int maxPages, bool fromScript, PrinterSettings printerSettings, PageSettings pageSettings)
		{
			this.maxPageCount = maxPages;
			this.isFromScript = fromScript;
			this.UpdateSettings(printerSettings, pageSettings);
		}

		/// <summary>
		/// PrintDlg returns a device context for the default printer, GetDeviceCaps reads the
		/// resolution from it, and DeleteDC releases it; if PrintDlg fails, resolution keeps its
		/// previous value.
		/// </summary>
		private void ReadDefaultResolution()
		{
			IntPtr intPtr = IntPtr.Zero;
			if (IntPtr.Size == 4)
			{
				BeforePrintEventArgs.PrintDialog32 structure = default(BeforePrintEventArgs.PrintDialog32);
				// PrintDlg requires the size field to hold the marshaled structure size before the
				// call.
				structure.structSize = Marshal.SizeOf<BeforePrintEventArgs.PrintDialog32>(structure);
				structure.flags = 1280;
				if (!BeforePrintEventArgs.PrintDlg32(ref structure))
				{
					int lastWin32Error = Marshal.GetLastWin32Error();
					return;
				}
				intPtr = structure.deviceContext;
			}
			else
			{
				BeforePrintEventArgs.PrintDialog64 structure2 = default(BeforePrintEventArgs.PrintDialog64);
				structure2.structSize = Marshal.SizeOf<BeforePrintEventArgs.PrintDialog64>(structure2);
				structure2.flags = 1280;
				if (!BeforePrintEventArgs.PrintDlg64(ref structure2))
				{
					int lastWin32Error2 = Marshal.GetLastWin32Error();
					return;
				}
				intPtr = structure2.deviceContext;
			}
			this.resolution = BeforePrintEventArgs.GetDeviceCaps(intPtr, 88);
			BeforePrintEventArgs.DeleteDC(intPtr);
		}

		/// <summary>
		/// Updates the PrinterSettings and PageSettings object passed with this event.
		/// </summary>
		public void UpdateSettings(PrinterSettings printerSettings, PageSettings pageSettings)
		{
			try
			{
				// A page settings resolution that is missing or not positive makes the method
				// query the default printer instead.
				if (pageSettings != null)
				{
					this.resolution = pageSettings.PrinterResolution.X;
				}
				if (this.resolution <= 0)
				{
					this.ReadDefaultResolution();
				}
				this.currentPrinterSettings = printerSettings;
				if (printerSettings != null)
				{
					// The clone keeps handler edits made through PrinterSettings away from the
					// caller's object; a null argument yields a new PrinterSettings.
					this.currentPrinterSettings = (PrinterSettings)printerSettings.Clone();
				}
				else if (printerSettings == null)
				{
					this.currentPrinterSettings = new PrinterSettings();
				}
				// Without page settings, a clone of the printer's default page settings is used;
				// page settings that were passed in are kept and then pointed at the cloned
				// printer settings.
				if (pageSettings == null)
				{
					this.currentPageSettings = (PageSettings)this.currentPrinterSettings.DefaultPageSettings.Clone();
				}
				else
				{
					this.currentPageSettings = pageSettings;
				}
				this.currentPageSettings.PrinterSettings = this.currentPrinterSettings;
				// Explicit printer settings let printing start directly, and otherwise the dialog
				// is shown; any exception in this method sets the action to Cancel.
				if (printerSettings != null)
				{
					this.action = CertificateMode.Print;
				}
				else
				{
					this.action = CertificateMode.ShowDialog;
				}
			}
			catch
			{
				this.action = CertificateMode.Cancel;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this event is triggered by PrintRequested event fired by window.print()/Ctrl+P.
		/// </summary>
		public bool IsFromScript
		{
			get
			{
				return this.isFromScript;
			}
		}

		/// <summary>
		/// Gets the maximum number of the pages that can be printed.
		/// </summary>
		public int MaxPageCount
		{
			get
			{
				return this.maxPageCount;
			}
		}

		/// <summary>
		/// The PrinterSettings object passed to Browser.Print method or to window.print() API..
		/// </summary>
		public PrinterSettings PrinterSettings
		{
			get
			{
				return this.currentPrinterSettings;
			}
		}

		/// <summary>
		/// The PageSettings object passed to Browser.Print method or to window.print() API.
		/// </summary>
		public PageSettings PageSettings
		{
			get
			{
				return this.currentPageSettings;
			}
		}

		/// <summary>
		/// Cancel the print job.
		/// </summary>
		public void Cancel()
		{
			this.action = CertificateMode.Cancel;
		}

		/// <summary>
		/// Proceeds to the next stage of the print process.
		/// </summary>
		/// <param name="showPrintOptionDialog">Indicates whether to show the print option dialog.</param>
		public void Continue(bool showPrintOptionDialog)
		{
			// Without the dialog, printing needs printer settings, and the job is cancelled when
			// there are none.
			if (showPrintOptionDialog)
			{
				this.action = CertificateMode.ShowDialog;
				return;
			}
			if (this.currentPrinterSettings != null)
			{
				this.action = CertificateMode.Print;
				return;
			}
			this.action = CertificateMode.Cancel;
		}

		internal void Serialize(Host.Internal.TypedRecordHandle writer)
		{
			// The reader must follow this order: the action, then the settings block only when the
			// action is not Cancel.
			writer.WriteInt((int)this.action);
			if (this.action != CertificateMode.Cancel)
			{
				writer.WriteString(this.currentPrinterSettings.PrinterName, false);
				writer.WriteBool(this.currentPrinterSettings.Collate);
				writer.WriteInt((int)this.currentPrinterSettings.Copies);
				writer.WriteInt((int)this.currentPrinterSettings.Duplex);
				// The print range is reduced to one flag that tells whether it is Selection.
				writer.WriteBool(this.currentPrinterSettings.PrintRange == PrintRange.Selection);
				writer.WriteInt(this.currentPrinterSettings.FromPage);
				writer.WriteInt(this.currentPrinterSettings.ToPage);
				PageSettings pageSettings = this.currentPageSettings;
				writer.WriteBool(pageSettings.Color);
				writer.WriteBool(pageSettings.Landscape);
				int num = this.resolution;
				writer.WriteInt(num);
				PaperSize paperSize = pageSettings.PaperSize;
				writer.WriteInt(paperSize.RawKind);
				// Paper size is in hundredths of an inch, so a width of 850 at 600 dpi becomes 850
				// * 600 / 100 = 5100 device units.
				int num2 = this.ToDeviceUnits(paperSize.Width, num);
				int num3 = this.ToDeviceUnits(paperSize.Height, num);
				writer.WriteInt(num2);
				writer.WriteInt(num3);
				System.Drawing.RectangleF printableArea = pageSettings.PrintableArea;
				int num4 = this.ToDeviceUnits(printableArea.Left, num);
				int num5 = this.ToDeviceUnits(printableArea.Top, num);
				int num6 = this.ToDeviceUnits(printableArea.Width, num);
				int num7 = this.ToDeviceUnits(printableArea.Height, num);
				// The printable area is clipped to the paper: left is kept between 0 and the paper
				// width, top is kept at most the paper height, and width and height are shortened
				// to end inside the paper. For example, a paper width of 5100, left 100 and width
				// 5050 give a width of 5000.
				if (num4 < 0)
				{
					num4 = 0;
				}
				if (num4 > num2)
				{
					num4 = num2;
				}
				if (num5 > num3)
				{
					num5 = num3;
				}
				if (num4 + num6 > num2)
				{
					num6 = num2 - num4;
				}
				if (num5 + num7 > num3)
				{
					num7 = num3 - num5;
				}
				writer.WriteInt(num4);
				writer.WriteInt(num5);
				writer.WriteInt(num6);
				writer.WriteInt(num7);
				Margins margins = pageSettings.Margins;
				// Margins are in hundredths of an inch and are written as micrometres.
				writer.WriteInt(this.ToMicrometers(margins.Left));
				writer.WriteInt(this.ToMicrometers(margins.Top));
				writer.WriteInt(this.ToMicrometers(margins.Right));
				writer.WriteInt(this.ToMicrometers(margins.Bottom));
				writer.WriteString(this.currentPrinterSettings.PrintFileName, false);
			}
		}

		/// <summary>
		/// One inch is 25400 micrometres, so 100 hundredths become 100 * 25400 / 100 = 25400, and 1
		/// hundredth becomes 254.
		/// </summary>
		private int ToMicrometers(int hundredths)
		{
			return hundredths * 25400 / 100;
		}

		/// <summary>
		/// A negative dpi falls back to the stored resolution, and integer division truncates, so 1
		/// hundredth at 72 dpi gives 0.
		/// </summary>
		private int ToDeviceUnits(int hundredths, int dpi)
		{
			if (dpi < 0)
			{
				dpi = this.resolution;
			}
			return hundredths * dpi / 100;
		}

		/// <summary>
		/// The float overload serves the printable-area values and truncates the product to an int.
		/// </summary>
		private int ToDeviceUnits(float hundredths, int dpi)
		{
			if (dpi < 0)
			{
				dpi = this.resolution;
			}
			return (int)(hundredths * (float)dpi / 100f);
		}

		/// <summary>
		/// The native print dialog layout for 32-bit processes uses no padding, while PrintDialog64
		/// repeats the same fields with 8-byte packing.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
		private struct PrintDialog32
		{
			public int structSize;

			public IntPtr owner;

			public IntPtr devMode;

			public IntPtr devNames;

			public IntPtr deviceContext;

			public int flags;

			public short fromPage;

			public short toPage;

			public short minPage;

			public short maxPage;

			public short copies;

			public IntPtr instance;

			public IntPtr customData;

			public IntPtr printHook;

			public IntPtr setupHook;

			public IntPtr printTemplateName;

			public IntPtr setupTemplateName;

			public IntPtr printTemplate;

			public IntPtr setupTemplate;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Auto)]
		private struct PrintDialog64
		{
			public int structSize;

			public IntPtr owner;

			public IntPtr devMode;

			public IntPtr devNames;

			public IntPtr deviceContext;

			public int flags;

			public short fromPage;

			public short toPage;

			public short minPage;

			public short maxPage;

			public short copies;

			public IntPtr instance;

			public IntPtr customData;

			public IntPtr printHook;

			public IntPtr setupHook;

			public IntPtr printTemplateName;

			public IntPtr setupTemplateName;

			public IntPtr printTemplate;

			public IntPtr setupTemplate;
		}
	}
}
