using System;
using App.Internal;

namespace VELTELIX.WebBrowser
{
	/// <summary>
	/// Represents the event arguments passed to AfterPrint event.
	/// </summary>
	public class AfterPrintEventArgs : EventArgs
	{
		internal AfterPrintEventArgs(PrintStatus status, string errorMessage)
		{
			if (status == PrintStatus.Success)
			{
				this.result = PrintResult.OK;
				return;
			}
			if (status == PrintStatus.Canceled)
			{
				this.result = PrintResult.Canceled;
				return;
			}
			this.errorMessage = errorMessage;
			this.result = PrintResult.Failed;
		}

		/// <summary>
		/// Gets the printing result.
		/// </summary>
		public PrintResult Result
		{
			get
			{
				return this.result;
			}
		}

		/// <summary>
		/// Gets the error message.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return this.errorMessage;
			}
			set
			{
				if (this.result == PrintResult.Failed)
				{
					this.errorMessage = value;
				}
			}
		}

		private PrintResult result;

		private string errorMessage;
	}
}
