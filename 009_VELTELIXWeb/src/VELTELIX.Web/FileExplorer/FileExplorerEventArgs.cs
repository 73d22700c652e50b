using System;
namespace VELTELIX.Web
{
	/// <summary>
	/// Represents the event argument of FileExplorer.FileExplorerCommand event.
	/// </summary>
	public class FileExplorerEventArgs : EventArgs
	{
		private string fileName;
		private string newFileName;

		internal FileExplorerEventArgs(string fileName, string newFileName)
		{
			this.fileName = fileName;
			this.newFileName = newFileName;
		}

		#region Public Properties

		/// <summary>
		/// Gets the name of the selected file.
		/// </summary>
		/// <remarks>
		/// For FileExplorer.FileCommand event, this represents the file that the user initiated the command, such as Rename, 
		/// Delete, and Download. 
		/// For FileExplorer.Command event, this represents the file where the user clicked on. 
		/// It can either be empty, if the user clicked in the empty space in the file content area; 
		/// or be the name of a file, if the user clicked on a file.
		/// </remarks>
		public string FileName
		{
			get { return this.fileName; }
		}

		/// <summary>
		/// Gets the new file name.
		/// </summary>
		/// <remarks>
		/// For FileExplorer.FileCommand event, when FileExplorer.Command is Rename, this will represent the new name of the 
		/// file.
		/// </remarks>
		public string NewFileName
		{
			get { return this.newFileName; }
		}

		#endregion
	}
}
