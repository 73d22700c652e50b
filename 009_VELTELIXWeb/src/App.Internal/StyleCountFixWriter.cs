/*
 * HtmlTextWriter that handles an IndexOutOfRangeException from adding a style attribute. It raises
 * the base writer's private _styleCount field by one through reflection and retries the call once;
 * a second failure propagates.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Reflection;
using System.Security.Permissions;

namespace App.Internal
{
	/// <summary>HtmlTextWriter that retries a style attribute after bumping the internal style count.</summary>
	internal class StyleCountFixWriter : System.Web.UI.HtmlTextWriter
	{ 
		public StyleCountFixWriter( TextWriter writer ) : base( writer )
		{ 
		}

		protected override void AddStyleAttribute( 
			string name , string value , HtmlTextWriterStyle key )
		{ 
			try
			{
				base.AddStyleAttribute( name , value , key );
			}
			catch ( IndexOutOfRangeException )
			{ 
				IncrementStyleCount( this );
				base.AddStyleAttribute( name , value , key );
			}
		}

		private static System.Reflection.FieldInfo styleCountField;

		private static object syncRoot = new object();

		private static void IncrementStyleCount( HtmlTextWriter writer )
		{ 
			// The field lookup is cached in a static and done under a lock; the repeated null
			// check keeps concurrent first callers from looking it up twice.
			if ( styleCountField == null ) 
			{ 
				lock ( syncRoot )
				{ 
					if ( styleCountField == null )
					{ 
						styleCountField = typeof( HtmlTextWriter ).GetField( 
							"_styleCount" , 
							BindingFlags.NonPublic | 
							BindingFlags.Instance );
					}
				}
			}
			int so = (int)styleCountField.GetValue( writer );
			styleCountField.SetValue( writer , so + 1 );
		}
	}
}
