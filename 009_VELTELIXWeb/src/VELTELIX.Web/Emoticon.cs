#region Using Directive

using System.ComponentModel;
using System.IO;

#endregion

namespace VELTELIX.Web
{

    /// <summary>
    /// Represents an Emoticon icon.
    /// </summary>
    public class Emoticon {
		#region Constructor

		/// <summary>
		/// Creates an emoticon object, specifying its path, ID, and tooltip text.
		/// </summary>
		/// <param name="path">The full path of the image used by the emoticon.</param>
		/// <param name="id">The unique ID of the emoticon.</param>
		/// <param name="toolTip">The tooltip text.</param>
		public Emoticon( string path, string id, string toolTip )
		{
		  this.path = path;
		  this.iD = id;
		  if( id.IndexOf( ",") >= 0 )
		  {
			throw new System.ArgumentException( "Emoticon ID can not contain ','." );
		  }
		  this.toolTip = toolTip;
		}

		/// <summary>
		/// Creates an emoticon object, specifying its path and tooltip text. The file name of the icon will be
        /// used as the emoticon's unique ID.
		/// </summary>
		/// <param name="path">The full path of the image used by the emoticon.</param>
		/// <param name="toolTip">The tooltip text.</param>
		public Emoticon( string path, string toolTip ) : this( path, System.IO.Path.GetFileNameWithoutExtension( path ).ToLower(), toolTip )
		{
		}

		/// <summary>
        /// Creates an emoticon object, specifying its path. The file name of the icon will be
        /// used as the emoticon's unique ID and tooltip.
        /// </summary>
        /// <param name="path">The full path of the image used by the emoticon.</param>
		public Emoticon( string path ) : this( path, System.IO.Path.GetFileNameWithoutExtension( path ) )
		{
		}
		#endregion
		#region Members
		string path;
		
		/// <summary>
		/// Gets or sets the full path of the icon. 
		/// </summary>
		[
		Description( "Gets or sets the full path of the icon. " )
		]
		public string Path
		{
		  get { return path; }
		}

		string iD;
		/// <summary>
		/// Gets or sets the ID of the icon.
		/// </summary>
		[
		Description( "Gets or sets the ID of the icon." )
		]
		public string ID
		{
		  get { return iD; }
		}

		string toolTip;
		/// <summary>
		/// Gets or sets the tooltip text for the icon.
		/// </summary>
		[
		Description( "Gets or sets the tooltip text for the icon." )
		]
		public string ToolTip
		{
		  get { return toolTip; }
		}
		#endregion
    }
}
