/*
 * Lets a user pick the pieces of a border image set on a live preview: a 6 by 6 grid of x and y
 * positions, rebuilt on each paint from the current bitmap sizes and the preview size, places
 * corner, end and tiled middle pieces around a central "Control" rectangle. A left click maps the
 * clicked grid cell to a slot index, opens a string editor beside that cell and reloads the bitmap
 * for that slot. m_xArray and m_yArray are shared by painting and hit testing, so hit testing
 * relies on a paint having run first. Slot names and bitmaps live in two parallel arrays indexed
 * the same way, and choosing a built-in set clears both before refilling them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Borders.Internal
{
	internal partial class BorderImageEditor : System.Windows.Forms.Form
	{
		/// <summary>
		/// Outer margin of the preview, and the default width and height given to a corner whose
		/// size cannot be taken from any image.
		/// </summary>
		private const int _M_BUTTON_SIZE = 8;
		private const int _M_LINE_OFFSET = 8;

		#region fields

		private string[] m_borderImages;
		private DesignContext m_designer;
		private EditorServices m_designerHost;
		private IWindowsFormsEditorService m_editorService;
		private int m_leftWidth;
		private int m_rightWidth;
		private int m_topHeight;
		private int m_bottomHeight;
		private int[] m_xArray;
		private int[] m_yArray;
		private bool m_bButtonDown;
		/// <summary>
		/// One bitmap per slot, indexed like m_borderImages: corners 0, 4, 11 and 15, top run 1 to
		/// 3, bottom run 12 to 14, left side 5, 7, 9 and right side 6, 8, 10.
		/// </summary>
		private Image[] m_bitmaps = new Bitmap[17];
		/// <summary>
		/// Grid cell outlined while its slot is being edited; -1 on either axis means nothing is
		/// selected.
		/// </summary>
		private int m_selectedX = -1;
		private int m_selectedY = -1;
		private bool m_bGridLine = true;

		#endregion

		#region internal properties

		/// <summary>
		/// Returns the live name array, not a copy, so it reflects every edit and built-in set
		/// applied so far.
		/// </summary>
		public string[] ImageNames
		{
			get
			{
				return m_borderImages;
			}
		}

		#endregion

		#region ctor and dtor

		public BorderImageEditor(DesignContext designer , EditorServices dh , IWindowsFormsEditorService editorService , string[] currentBIs)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_designer = designer;
			m_designerHost = dh;
			m_editorService = editorService;
			// Loads bitmaps into the still empty slot array; the designer references must be set
			// first because loading uses them.
			SetImages(currentBIs);
		}

		#endregion

		#region paint

		/// <summary>
		/// Band sizes and the grid are recomputed on every paint, so a resize or a changed image
		/// takes effect on the next repaint. Pieces are drawn first, then edge runs, grid lines and
		/// the selection outline on top.
		/// </summary>
		private void m_pbWindow_Paint(object sender , System.Windows.Forms.PaintEventArgs e)
		{
			int leftWidth , rightWidth , topHeight , bottomHeight;

			// A missing corner borrows from its neighbours: top-left 0 uses slots 5 and 1,
			// top-right 4 uses 6 and 3, bottom-left 11 uses 9 and 12, bottom-right 15 uses 10 and
			// 14.
			Size size0 = GetImageSize( 0 , 1 , 5);
			Size size1 = GetImageSize( 4 , 3 , 6);
			Size size2 = GetImageSize( 11 , 12 , 9);
			Size size3 = GetImageSize( 15 , 14 , 10);
			
			// Each side band takes the larger of its two corners; with no images at all every band
			// is 8 pixels.
			leftWidth = Math.Max( size0.Width, size2.Width);
			rightWidth = Math.Max( size1.Width, size3.Width);

			topHeight = Math.Max( size0.Height , size1.Height);
			bottomHeight = Math.Max( size2.Height , size3.Height);

			m_leftWidth = leftWidth;
			m_rightWidth =rightWidth;
			m_topHeight = topHeight;
			m_bottomHeight = bottomHeight;

			m_xArray = GetXArray(true);
			m_yArray = GetXArray(false);

			// Grid positions 1 to 4 on both axes bound the inner area that stands for the bordered
			// control.
			Rectangle rcIn = GetRectByIndex( 1 , 1 , 4 , 4);

			e.Graphics.FillRectangle( new SolidBrush(SystemColors.Control) , rcIn);
			StringFormat sfmt = new StringFormat();
			sfmt.Alignment = StringAlignment.Center;
			sfmt.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString( "Control" , Font , Brushes.Black , rcIn , sfmt);

			if( m_bitmaps[5] != null)
				DrawImageByIndex( e.Graphics , 5 , 0 , 1);

			// A missing corner image is shown as a blue quarter arc, so the corner shape stays
			// visible.
			if( m_bitmaps[0] != null)
				DrawImageByIndex( e.Graphics , 0 , 0 , 0);
			else if( leftWidth > 0 && topHeight > 0)
				DrawArcByIndex( e.Graphics , 0 , 0 , 180 , 90 , ContentAlignment.TopLeft);

			if( m_bitmaps[1] != null)
				DrawImageByIndex( e.Graphics , 1 , 1 , 0);

			// Pieces beside the right or bottom edge are aligned by their own right or bottom
			// side, so they end on the grid point rather than start there.
			if( m_bitmaps[3] != null)
				DrawImageByIndex( e.Graphics , 3 , 4 , 0 , ContentAlignment.TopRight);

			if( m_bitmaps[4] != null)
				DrawImageByIndex( e.Graphics , 4 , 4 , 0);
			else if( rightWidth > 0 && topHeight > 0)
				DrawArcByIndex( e.Graphics , 5 , 0 , 270 , 90 , ContentAlignment.TopRight);

			if( m_bitmaps[6] != null)
				DrawImageByIndex( e.Graphics , 6 , 5 , 1 , ContentAlignment.TopRight);

			if( m_bitmaps[9] != null)
				DrawImageByIndex( e.Graphics , 9 , 0 , 4 , ContentAlignment.BottomLeft);

			if( m_bitmaps[11] != null)
				DrawImageByIndex( e.Graphics , 11 , 0 , 4);
			else if( leftWidth > 0 && bottomHeight > 0)
				DrawArcByIndex( e.Graphics , 0 , 5 , 90 , 90 , ContentAlignment.BottomLeft);

			if( m_bitmaps[12] != null)
				DrawImageByIndex( e.Graphics , 12 , 1 , 5 , ContentAlignment.BottomLeft);

			if( m_bitmaps[10] != null)
				DrawImageByIndex( e.Graphics , 10 , 5 , 4 , ContentAlignment.BottomRight);

			if( m_bitmaps[15] != null)
				DrawImageByIndex( e.Graphics , 15 , 4 , 4);
			else if( rightWidth > 0 && bottomHeight > 0)
				DrawArcByIndex( e.Graphics , 5 , 5 , 0 , 90 , ContentAlignment.BottomRight);

			if( m_bitmaps[14] != null)
				DrawImageByIndex( e.Graphics , 14 , 4 , 5 , ContentAlignment.BottomRight);

			//Draws all the anchor lines.
			DrawAnchor( e.Graphics , 1 , 3 , AnchorStyles.Top);
			// Each pair flanks an edge's middle piece: 1 and 3 surround 2, 12 and 14 surround 13,
			// 5 and 9 surround 7, 6 and 10 surround 8.
			DrawAnchor( e.Graphics , 12 , 14 , AnchorStyles.Bottom);
			DrawAnchor( e.Graphics , 5 , 9 , AnchorStyles.Left);
			DrawAnchor( e.Graphics , 6 , 10 , AnchorStyles.Right);

			//Draws the grid line(if appropriate)
			if( m_bGridLine)
			{
				// Grid positions 0, 1, 4 and 5 outline the bands; the short segments at 2 and 3
				// mark the cell boundaries inside the top, bottom, left and right bands only.
				DrawGridLine( e.Graphics , 0 , 0 , 5 , 0);
				DrawGridLine( e.Graphics , 0 , 1 , 5 , 1);
				DrawGridLine( e.Graphics , 0 , 4 , 5 , 4);
				DrawGridLine( e.Graphics , 0 , 5 , 5 , 5);
				DrawGridLine( e.Graphics , 0 , 0 , 0 , 5);
				DrawGridLine( e.Graphics , 1 , 0 , 1 , 5);
				DrawGridLine( e.Graphics , 4 , 0 , 4 , 5);
				DrawGridLine( e.Graphics , 5 , 0 , 5 , 5);
				DrawGridLine( e.Graphics , 2 , 0 , 2 , 1);
				DrawGridLine( e.Graphics , 3 , 0 , 3 , 1);
				DrawGridLine( e.Graphics , 2 , 4 , 2 , 5);
				DrawGridLine( e.Graphics , 3 , 4 , 3 , 5);
				DrawGridLine( e.Graphics , 0 , 2 , 1 , 2);
				DrawGridLine( e.Graphics , 0 , 3 , 1 , 3);
				DrawGridLine( e.Graphics , 4 , 2 , 5 , 2);
				DrawGridLine( e.Graphics , 4 , 3 , 5 , 3);
			}

			//If the mouse button is pressed, draws a dark blue selected region.
			if( m_selectedX >= 0 && m_selectedY >= 0)
			{
				Rectangle rc = GetRectByIndex( m_selectedX , m_selectedY , m_selectedX + 1 , m_selectedY + 1);
                e.Graphics.DrawRectangle(Pens.DarkBlue, rc);
			}
		}

		/// <summary>
		/// Returns the corner's own size, or else takes width from the vertical neighbour and
		/// height from the horizontal one, using 8 for whichever is missing. Example: no corner
		/// image, a 6 pixel wide slot below it and nothing beside it give 6 by 8.
		/// </summary>
		private Size GetImageSize( int nImageIndex , int nHorzReplaceBy , int nVtlReplaceBy)
		{
			if( m_bitmaps[nImageIndex] != null)
				return m_bitmaps[nImageIndex].Size;
			else
			{
				int nWidth = _M_BUTTON_SIZE;
				if( m_bitmaps[nVtlReplaceBy] != null)
					nWidth = m_bitmaps[nVtlReplaceBy].Width;

				int nHeight = _M_BUTTON_SIZE;
				if( m_bitmaps[nHorzReplaceBy] != null)
					nHeight = m_bitmaps[nHorzReplaceBy].Height;

				return new Size( nWidth , nHeight);
			}
		}

		/// <summary>
		/// Builds six positions along one axis, true for x and false for y: margin, end of the near
		/// band, 30 pixels in, 30 pixels before the far band, start of the far band, far edge.
		/// Example: width 300 with both side bands 10 gives 8, 18, 48, 252, 282, 292.
		/// </summary>
		private int[] GetXArray( bool bFlag)
		{
			int[] nArray = new int[6];
			nArray[0] = _M_BUTTON_SIZE;
			if( bFlag)
			{
				nArray[1] = _M_BUTTON_SIZE + m_leftWidth;
				nArray[2] = nArray[1] + 30;
				nArray[3] = m_pbWindow.ClientSize.Width - _M_BUTTON_SIZE - m_rightWidth - 30;
				nArray[4] = nArray[3] + 30;
				nArray[5] = nArray[4] + m_rightWidth;
			}
			else
			{
				nArray[1] = _M_BUTTON_SIZE + m_topHeight;
				nArray[2] = nArray[1] + 30;
				nArray[3] = m_pbWindow.ClientSize.Height - _M_BUTTON_SIZE - m_bottomHeight - 30;
				nArray[4] = nArray[3] + 30;
				nArray[5] = nArray[4] + m_bottomHeight;
			}

			return nArray;
		}

		private void DrawGridLine( Graphics g , int x1 , int y1 , int x2 , int y2)
		{
			Point pt1 = GetPointByIndex( x1 , y1);
			Point pt2 = GetPointByIndex( x2 , y2);

			NativeGdi.DrawNativeLine( g , pt1.X , pt1.Y , pt2.X , pt2.Y , Color.Black);
		}

		/// <summary>
		/// Indices are grid positions 0 to 5 into the arrays built by GetXArray.
		/// </summary>
		private Point GetPointByIndex( int xIndex , int yIndex)
		{
			return new Point( m_xArray[xIndex] , m_yArray[yIndex]);
		}

		private Rectangle GetRectByIndex( int xIndex1 , int yIndex1 , int xIndex2 , int yIndex2)
		{
			Point pt1 = GetPointByIndex( xIndex1 , yIndex1);
			Point pt2 = GetPointByIndex( xIndex2 , yIndex2);

			return new Rectangle( pt1.X , pt1.Y , pt2.X - pt1.X , pt2.Y - pt1.Y);
		}

		private void DrawImageByIndex( Graphics g , int nImageIndex , int nXIndex , int nYIndex)
		{
			DrawImageByIndex( g , nImageIndex , nXIndex , nYIndex , ContentAlignment.TopLeft);
		}

		/// <summary>
		/// TopRight, BottomLeft and BottomRight place that corner of the image on the grid point;
		/// any other alignment uses the point as the image's top-left.
		/// </summary>
		private void DrawImageByIndex( Graphics g , int nImageIndex , int nXIndex , int nYIndex , ContentAlignment align)
		{
			Image image = m_bitmaps[nImageIndex];

			if( image == null)
				return;

			int nX = m_xArray[nXIndex];
			int nY = m_yArray[nYIndex];

			switch( align)
			{
				case ContentAlignment.TopRight:
					nX -= image.Width;
					break;

				case ContentAlignment.BottomLeft:
					nY -= image.Height;
					break;

				case ContentAlignment.BottomRight:
					nX -= image.Width;
					nY -= image.Height;
					break;
			}

			g.DrawImage( m_bitmaps[nImageIndex] , nX , nY);
		}

		/// <summary>
		/// The 16 by 16 box is shifted left or up so it stays inside the corner, and the start
		/// angle picks the quarter that matches that corner.
		/// </summary>
		private void DrawArcByIndex( Graphics g , int nXIndex , int nYIndex , int nStartAngle , int nSweepAngle , ContentAlignment align)
		{
			Point pt = GetPointByIndex( nXIndex , nYIndex);
			switch( align)
			{
				case ContentAlignment.TopRight:
					pt.X -= 16;
					break;

				case ContentAlignment.BottomLeft:
					pt.Y -= 16;
					break;

				case ContentAlignment.BottomRight:
					pt.X -= 16;
					pt.Y -= 16;
					break;
			}

			g.DrawArc( Pens.Blue , pt.X , pt.Y , 16 , 16 , nStartAngle , nSweepAngle);
		}

		/// <summary>
		/// Turns the two flanking slot numbers into grid positions by subtracting a per-edge
		/// offset, so every edge spans grid positions 1 to 4. The span is shortened by any end
		/// piece sizes and the middle slot, their integer average, is tiled across it; without a
		/// middle image a blue line marks the outer edge instead.
		/// </summary>
		private void DrawAnchor( Graphics g , int nImage1 , int nImage2 , AnchorStyles anchor)
		{
			int nOriX = nImage1;
			int nOriY = nImage2;

			if( anchor == AnchorStyles.Left)
			{
				nOriX -= 4;
				nOriY -= 6;
			}
			else if( anchor == AnchorStyles.Right)
			{
				nOriX -= 5;
				nOriY -= 7;
			}
			else if( anchor == AnchorStyles.Bottom)
			{
				nOriX -= 11;
				nOriY -= 11;
			}

			int nImage = (nImage1 + nImage2) / 2;
			
			if( anchor == AnchorStyles.Top || anchor == AnchorStyles.Bottom)
			{
				int nIndex = anchor == AnchorStyles.Top ? 0 : 5;
				int nTop = m_yArray[nIndex];
				int nLeft = m_xArray[nOriX];
				if( m_bitmaps[nImage1] != null)
					nLeft += m_bitmaps[nImage1].Width;

				int nRight = m_xArray[nOriY + 1];
				if( m_bitmaps[nImage2] != null)
					nRight -= m_bitmaps[nImage2].Width;

				if( m_bitmaps[nImage] == null)
				{
					g.DrawLine( Pens.Blue , nLeft , nTop , nRight , nTop);
				}
				else
				{
					// Bottom and right runs are moved inward by the middle image's size so the
					// tiles sit inside the outer edge at grid position 5.
					if( anchor == AnchorStyles.Bottom)
					{
						if( m_bitmaps[nImage] != null)
							nTop -= m_bitmaps[nImage].Height;
					}

					DrawBorderImage( g , nImage , nLeft , nTop , nRight - nLeft , anchor == AnchorStyles.Top ? m_topHeight : m_bottomHeight , true);
				}
			}		
			else
			{
				int nIndex = anchor == AnchorStyles.Left ? 0 : 5;
				int nLeft = m_xArray[nIndex];
				int nTop = m_yArray[nOriX];
				if( m_bitmaps[nImage1] != null)
					nTop += m_bitmaps[nImage1].Height;

				int nBottom = m_yArray[nOriY + 1];
				if( m_bitmaps[nImage2] != null)
					nBottom -= m_bitmaps[nImage2].Height;

				if( m_bitmaps[nImage] == null)
				{
					g.DrawLine( Pens.Blue , nLeft , nTop , nLeft , nBottom);
				}
				else
				{
					if( anchor == AnchorStyles.Right)
					{
						if( m_bitmaps[nImage] != null)
							nLeft -= m_bitmaps[nImage].Width;
					}

					DrawBorderImage( g , nImage , nLeft , nTop , anchor == AnchorStyles.Left ? m_leftWidth : m_rightWidth  , nBottom - nTop , false );
				}
			}
		}

		/// <summary>
		/// Tiles the image from its top-left corner along one axis, clipping the last tile to the
		/// remaining length and capping the cross size at the image's own size. Example: a 20 pixel
		/// wide image over a 50 pixel run draws tiles of 20, 20 and 10; a zero or negative run
		/// draws nothing.
		/// </summary>
		private void DrawBorderImage( Graphics g , int nImageIndex , int nDstX , int nDstY , int nWidth , int nHeight , bool bHorz)
		{
			Image image = m_bitmaps[nImageIndex];

			if( image == null)
				return;

			Size szImage = image.Size;

			if( bHorz)
			{
				int xIndex = 0;
				nHeight = Math.Min( nHeight , szImage.Height);
				while( xIndex < nWidth)
				{
					Size szSrc = new Size( Math.Min( szImage.Width , nWidth - xIndex) , nHeight);
					g.DrawImage( image , new Rectangle( nDstX + xIndex , nDstY , szSrc.Width , szSrc.Height) , new Rectangle( 0 , 0 , szSrc.Width , szSrc.Height) , GraphicsUnit.Pixel);
					xIndex += szSrc.Width;
				}
			}
			else
			{
				int yIndex = 0;
				nWidth = Math.Min( nWidth , szImage.Width);
				while( yIndex < nHeight)
				{
					Size szSrc = new Size( nWidth, Math.Min( szImage.Height, nHeight - yIndex));
					g.DrawImage( image , new Rectangle( nDstX , nDstY + yIndex , szSrc.Width , szSrc.Height) , new Rectangle(0 , 0 , szSrc.Width , szSrc.Height) , GraphicsUnit.Pixel);
					yIndex += szSrc.Height;
				}
			}
		}

		#endregion

		#region message

		/// <summary>
		/// Returns the band i where pArray[i] &lt;= pos &lt; pArray[i + 1], 0 to 4, or -1 before
		/// the margin or at or past the far edge.
		/// </summary>
		private int GetXYIndex( int nMousePos , int[] pArray)
		{
			for( int i = 0 ; i < pArray.Length - 1 ; i++)
			{
				if( nMousePos >= pArray[i] && nMousePos < pArray[i + 1])
					return i;
			}

			return -1;
		}

		private void m_pbWindow_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Left)
				return;

			int clickedArea = -1;

			Point clickPt = new Point( e.X , e.Y);

			int nXIndex = GetXYIndex( clickPt.X , m_xArray);
			int nYIndex = GetXYIndex( clickPt.Y , m_yArray);

			// Top row gives slots 0 to 4, rows 1 to 3 give 5, 7, 9 on the left and 6, 8, 10 on the
			// right, bottom row gives 11 to 15; inner cells stay -1 and are ignored. Example: row
			// 2, column 4 gives 2 * 2 + 4 = 8.
			if( nXIndex >= 0 && nYIndex >= 0)
			{
				if( nYIndex == 0)
				{
					clickedArea = nXIndex;
				}
				else
				{
					if( nYIndex < 4)
					{
						if( nXIndex == 0)
							clickedArea = nYIndex * 2 + 3;
						else if( nXIndex == 4)
							clickedArea = nYIndex * 2 + 4;
					}
					else
						clickedArea = 11 + nXIndex;
				}
			}

			if( clickedArea >= 0)
			{
				try
				{
					// The selection is set and a repaint queued so the cell is outlined; the
					// finally block clears it even if editing or loading throws.
					m_selectedX = nXIndex;
					m_selectedY = nYIndex;

					m_pbWindow.Invalidate();

					// The editor is anchored at the cell's bottom-right grid point, converted to
					// screen coordinates.
					Point screenPt = GetPointByIndex( m_selectedX + 1 , m_selectedY + 1);
					screenPt = m_pbWindow.PointToScreen( screenPt);

					TreeLineImagesForm.DropDownEditorService services = new TreeLineImagesForm.DropDownEditorService( this , screenPt);
					string strFileName = m_borderImages[clickedArea];
					// Only an accepted edit changes the slot: a null name empties it, any other
					// name is loaded as the new bitmap.
					if( App.Internal.DesignerServices.StringResolver.EditText( m_designer , services , ref strFileName))
					{
						m_borderImages[clickedArea] = strFileName;

						if( strFileName != null)
							m_bitmaps[clickedArea] = TreeLineImagesForm.LoadImage( strFileName , m_designerHost , m_designer);
						else
							m_bitmaps[clickedArea] = null;
					}
				}
				finally
				{
					m_selectedX = -1;
					m_selectedY = -1;
					m_pbWindow.Invalidate();
				}
			}
		}

		#endregion

		#region general messages

		/// <summary>
		/// After clearing, the repaint shows arcs and blue lines in place of the emptied pieces.
		/// </summary>
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			m_pbWindow.Invalidate();
		}

		private void pbBuiltIn_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			// The pressed look shifts the text area down and right and draws the drop arrow one
			// pixel lower than the raised look.
			if( m_bButtonDown)
			{
				ControlPaint.DrawButton( e.Graphics , 0 , 0 , pbBuiltIn.Width , pbBuiltIn.Height , ButtonState.Flat);
				
				e.Graphics.DrawString( "Built-in border image set" , Font , new SolidBrush(SystemColors.ControlText) , new Rectangle( 1 , 1 , pbBuiltIn.Width - 19 , pbBuiltIn.Height + 1) , format);
				e.Graphics.FillPolygon( Brushes.Black , 
                    new Point[] { 
                        new Point(pbBuiltIn.Width - 20, pbBuiltIn.Height/2 - 2),
						new Point( pbBuiltIn.Width - 15 , pbBuiltIn.Height/2 + 3),
						new Point( pbBuiltIn.Width - 10 , pbBuiltIn.Height/2 - 2)});
			}
			else
			{
				ControlPaint.DrawButton( e.Graphics , 0 , 0 , pbBuiltIn.Width , pbBuiltIn.Height , ButtonState.Normal);
				
				e.Graphics.DrawString( "Built-in border image set" , Font , new SolidBrush(SystemColors.ControlText) , new Rectangle( 0 , 0 , pbBuiltIn.Width - 20 , pbBuiltIn.Height) , format);
				e.Graphics.FillPolygon( Brushes.Black , new Point[]{
					new Point(pbBuiltIn.Width - 20, pbBuiltIn.Height/2 - 3),
					new Point( pbBuiltIn.Width - 15 , pbBuiltIn.Height/2 + 2),
					new Point( pbBuiltIn.Width - 10 , pbBuiltIn.Height/2 - 3)});
			}
		}

		private void cbGridLine_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only hides or shows the overlay; the grid is still computed and used for hit
			// testing.
			m_bGridLine = cbGridLine.Checked;
			m_pbWindow.Invalidate();
		}

		private void pbBuiltIn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The pressed flag is set around the menu call so the button paints flat, then cleared
			// with a second repaint.
			m_bButtonDown = true;
			pbBuiltIn.Invalidate();

			// Places the menu just below the button, in form coordinates.
			Point pt = pbBuiltIn.Location;
			pt.Y += pbBuiltIn.Height;

			contextMenu1.Show( this , pt);

			m_bButtonDown = false;
			pbBuiltIn.Invalidate();
		}

		/// <summary>
		/// Each built-in handler clears first, because SetImages only fills slots that have names
		/// and would otherwise leave old bitmaps in place.
		/// </summary>
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			SetBuiltInImages( "WinXP");
		}

		/// <summary>
		/// Nulls names in place, which also changes the array ImageNames returns, and disposes each
		/// loaded bitmap before dropping it.
		/// </summary>
		private void ClearBorderImages()
		{
			for( int i = 0 ; i < m_borderImages.Length ; i++)
				m_borderImages[i] = null;

			for( int i = 0 ; i < m_bitmaps.Length ; i++)
			{
				if( m_bitmaps[i] != null)
				{
					m_bitmaps[i].Dispose();
					m_bitmaps[i] = null;
				}
			}
		}

		/// <summary>
		/// Adopts the given array itself rather than a copy, turns empty names into null and loads
		/// a bitmap for each remaining name into the slot with the same index. Slots with a null
		/// name keep whatever bitmap they held.
		/// </summary>
		private void SetImages( string[] images)
		{
			m_borderImages = images;
			for( int i = 0 ; i < m_borderImages.Length ; i++)
			{
				if( m_borderImages[i] != null)
				{
					if( m_borderImages[i] == String.Empty)
						m_borderImages[i] = null;
					else
						m_bitmaps[i] = TreeLineImagesForm.LoadImage( m_borderImages[i] , m_designerHost , m_designer);
				}
			}
		}

		private void SetBuiltInImages( string imageName)
		{
			// The resulting array replaces the name array, so ImageNames no longer returns the one
			// passed to the constructor.
			string[] strs = App.Internal.DesignerServices.StringResolver.SplitText( imageName);
			SetImages( strs);
			m_pbWindow.Invalidate();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			HelpLauncher.ShowHelpTopic( this , "VELTELIX.Web.WebControl.BorderImages.html" , Text);
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			SetBuiltInImages( "WinMCE");
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			SetBuiltInImages( "Style1");
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			SetBuiltInImages( "Style2");
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			ClearBorderImages();
			SetBuiltInImages( "WinVista");
		}

		#endregion
	}
}
