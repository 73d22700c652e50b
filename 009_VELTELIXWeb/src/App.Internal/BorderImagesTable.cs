/*
 * Renders, in the constructor, an HTML table that frames a content cell with border images: corner
 * cells, repeated top, bottom and side edges and an optional tiled body background. All markup
 * goes through one HtmlTextWriter over a string buffer, with a marker text in the body cell. The
 * result is then split at that marker into Before and After, so content can be placed between
 * them. Every image path is mapped by the owning adapter through ResolveUrl.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using VELTELIX;
using App.Internal;
using VELTELIX.Web;

namespace App.Internal
{
	/// <summary>
	/// Builds border images table.
	/// </summary>
	internal class BorderImagesTable
	{
		// This is the place holder of where the body should be inserted.
		const string PlaceHolder = "BORDER_IMAGES_CONTROL_PLACE_HOLDER";

		private WebControlAdapter adapter;
		private VELTELIX.Web.BorderImages images;
		private string before;
		private string after;
		/// <summary>
		/// Used only while the constructor runs; the helpers append to it in call order, so call
		/// order is cell order.
		/// </summary>
		private System.Web.UI.HtmlTextWriter writer;

		public BorderImagesTable( WebControlAdapter ownerAdapter , VELTELIX.Web.BorderImages borderImages , bool hide , bool reserved )
		{
			adapter = ownerAdapter;
			images = borderImages;

			System.Text.StringBuilder _out = new System.Text.StringBuilder();
			System.IO.StringWriter _w = new System.IO.StringWriter( _out );
			writer = new System.Web.UI.HtmlTextWriter( _w );

			// The table id is the host control's client id plus "_bdt"; the edge divs get
			// "_bdt_d1" and "_bdt_d2".
			writer.Write( "<table id=\"{0}_bdt\" " , adapter.HostControl.ClientID );
			writer.Write( "cellspacing=\"0\" cellpadding=\"0\" " );
			writer.Write( "border=\"0\"" );
			if ( hide ) 
			{ 
				writer.Write( " style=\"display:none\"" );
			}
			writer.Write( ">" );


			// Top row.
			writer.Write( "<tr>" );

			WriteCornerCell( images.TopLeftCorner );

			WriteHorizontalBorder( 
				images.TopLeftCornerRight , images.TopRightCornerLeft , 
				images.TopBorder , adapter.HostControl.ClientID + "_bdt_d1" );

			WriteCornerCell( images.TopRightCorner );

			writer.Write( "</tr>" );

			// An extra row for bottom corner caps is written only when at least one
			// bottom-corner-top image is set; otherwise the table has three rows.
			bool bHasBottomCorner = true;
			if ( !StringHelpers.IsNonEmpty( images.BottomLeftCornerTop ) 
				&& !StringHelpers.IsNonEmpty( images.BottomRightCornerTop ) ) 
			{ 
				bHasBottomCorner = false; 
			}

			// Middle row.
			writer.Write( "<tr>" );
			WriteVerticalBorder( images.TopLeftCornerBottom , images.LeftBorder , true );
			
			writer.Write( "<td" );
			// When that extra row exists, the body cell spans it and the middle row, so each side
			// column can hold a cap at top and at bottom.
			if ( bHasBottomCorner ) 
			{ 
				writer.Write( " rowspan=\"2\"" );
			}
			if ( StringHelpers.IsNonEmpty( images.Body ) ) 
			{ 
				WriteBackground( 
					images.Body , 
					"background-repeat:repeat;" );
			}
			writer.Write( ">" );
			writer.Write( PlaceHolder );
			writer.Write( "</td>" );
			
			WriteVerticalBorder( images.TopRightCornerBottom , images.RightBorder , true );
			
			writer.Write( "</tr>" );

			// Corners.
			if ( bHasBottomCorner ) 
			{ 
				writer.Write( "<tr>" );
				WriteVerticalBorder( images.BottomLeftCornerTop , images.LeftBorder , false );
				WriteVerticalBorder( images.BottomRightCornerTop , images.RightBorder , false );
				writer.Write( "</tr>" );
			}


			// Bottom row.
			writer.Write( "<tr>" );

			WriteCornerCell( images.BottomLeftCorner );

			WriteHorizontalBorder( 
				images.BottomLeftCornerRight , images.BottomRightCornerLeft , 
				images.BottomBorder , adapter.HostControl.ClientID + "_bdt_d2" );

			WriteCornerCell( images.BottomRightCorner );
			writer.Write( "</tr>" );

			writer.Write( "</table>" );
			writer.Flush();
			_w.Flush();
			string bo = _w.ToString();
			// The split uses the first occurrence of the marker; e.g. for output "<t>M</t>" with
			// marker "M", offset is 3, Before is "<t>" and After is "</t>".
			int offset = bo.IndexOf( PlaceHolder );
			before = bo.Substring( 0 , offset );
			after = bo.Substring( offset + PlaceHolder.Length );
		}

		public string Before
		{
			get { return before; }
		}

		public string After 
		{ 
			get { return after; }
		}

		/// <summary>
		/// In design mode the path is passed to the adapter's GetClientScript, otherwise to
		/// GetStyleName.
		/// </summary>
		private string ResolveUrl( string url ) 
		{ 
			if ( adapter.IsDesignMode() )
			{ 
				url = adapter.GetClientScript( url );
			}
			else
			{ 
				url = adapter.GetStyleName( url );
			}
			return url;
		}

		/// <summary>
		/// A null or empty path leaves the corner cell without an image.
		/// </summary>
		private void WriteCornerCell( string image ) 
		{ 
			writer.Write( "<td style=\"font-size:1px\">" );
			if ( StringHelpers.IsNonEmpty( image ) ) 
			{ 
				image = ResolveUrl( image );
				writer.Write( 
					"<img src=\"{0}\" alt=\"\" tabindex=\"-1\" />" , image );
			}
			writer.Write( "</td>" );
		}

		private void WriteImage( string image , string floatSide ) 
		{ 
			if ( StringHelpers.IsNonEmpty( image ) )
			{ 
				image = ResolveUrl( image );
				// A side such as "left" yields style="float:left;"; with null the second format
				// slot is written as empty text and the image is not floated.
				if ( floatSide != null ) 
				{ 
					floatSide = string.Format( " style=\"float:{0};\"" , floatSide );
				}
				writer.Write( 
					"<img src=\"{0}\" {1} alt=\"\" tabindex=\"-1\" />" , image , floatSide );
			}
		}

		private void WriteBackground( string image , string extraStyle ) 
		{ 
			image = ResolveUrl( image );
			writer.Write( 
				" style=\"background-image:url('{0}');{1}\"" , 
				HttpUtility.HtmlEncode( image ) , extraStyle );
		}

		/// <summary>
		/// With end caps, they float to each side and the edge repeats as the background of an
		/// inner div that also holds one copy of the edge image; without caps the edge is just the
		/// cell's repeat-x background.
		/// </summary>
		private void WriteHorizontalBorder( string leftImage , string rightImage , string borderImage , string divId ) 
		{ 
			writer.Write( "<td" );
			if ( StringHelpers.IsNonEmpty( leftImage ) || StringHelpers.IsNonEmpty( rightImage ) ) 
			{ 
				writer.Write( " style=\"font-size:1px\">" );
				WriteImage( leftImage , "left" );
				WriteImage( rightImage , "right" );
				if ( StringHelpers.IsNonEmpty( borderImage ) ) 
				{ 
					writer.Write( "<div id=\"{0}\" " , divId );
					WriteBackground( borderImage , "background-repeat:repeat-x;" );
					writer.Write( ">" );
					WriteImage( borderImage , null );
					writer.Write( "</div>" );
				}
			}
			else
			{ 
				if ( StringHelpers.IsNonEmpty( borderImage ) ) 
				{ 
					WriteBackground( borderImage , 
						"background-repeat:repeat-x;font-size:1px;" );
				}
				writer.Write( ">" );
			}
			writer.Write( "</td>" );
		}

		/// <summary>
		/// The side image repeats down the cell; alignTop puts the corner cap at the top of the
		/// middle-row cell or the bottom of the extra-row cell.
		/// </summary>
		private void WriteVerticalBorder( string cornerImage , string borderImage , bool alignTop ) 
		{ 
			writer.Write( "<td" );
			if ( StringHelpers.IsNonEmpty( borderImage ) ) 
			{ 
				WriteBackground( borderImage , "background-repeat:repeat-y;font-size:1px;" );
			}
			else
			{ 
				writer.Write( " style=\"font-size:1px\"" );
			}
			writer.Write( " valign=\"{0}\"" , alignTop ? "top" : "bottom" );
			writer.Write( ">" );
			if ( StringHelpers.IsNonEmpty( cornerImage ) ) 
			{ 
				cornerImage = ResolveUrl( cornerImage );
				writer.Write(
					"<img src=\"{0}\" alt=\"\" tabindex=\"-1\" />" , cornerImage );
			}
			writer.Write( "</td>" );
		}
	}
}
