/*
 * Draws a dotted, one-pixel line on a GDI+ Graphics by going to its native device context. The
 * line uses the XOR raster operation, so drawing the same line twice with the same color restores
 * the pixels beneath it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Borders.Internal
{
	internal class NativeGdi
	{

		#region internal definitions

		private enum PenStyle 
		{ 
			Solid          = 0,
			Dash           = 1,
			Dot            = 2,
			DashDot        = 3,
			DashDotDot     = 4
		} ;

        private const int NULL_BRUSH = 5;
		private const int R2_XORPEN = 7;
		#endregion

		#region draw methods

		/// <summary>
		/// The pen and the previous selections are restored and the pen deleted before the HDC is
		/// released.
		/// </summary>
		public static void DrawNativeLine(Graphics graphics, int x1, int y1, int x2, int y2, Color color)
		{
			IntPtr dc = graphics.GetHdc();
			IntPtr pen = CreatePen( PenStyle.Dot , 1 , ColorToWin32(color));
			SetROP2( dc, R2_XORPEN );

			IntPtr oldObj = SelectObject( dc , pen );
			// nullBrush holds the brush that was selected before, not the stock one, so it can be
			// put back.
			IntPtr nullBrush = SelectObject( dc , GetStockObject(NULL_BRUSH) );
			MoveToEx( dc , x1 , y1 , 0 );
			LineTo( dc , x2 , y2 );
			SelectObject( dc , nullBrush );
			// The previous objects go back first because GDI must not delete a pen still selected
			// into a DC.
			SelectObject( dc , oldObj );
			DeleteObject( pen );
			graphics.ReleaseHdc( dc );
		}

		#endregion

		#region utils

		private static int ColorToWin32( Color color)
		{
			// Packs into COLORREF order 0x00BBGGRR and drops alpha; pure red (255,0,0) becomes
			// 0x0000FF.
			return color.R | (color.G << 8 ) | (color.B<<16);
		}

		#endregion

		#region dlls



		[DllImport("gdi32.dll")]
		private static extern int SetROP2(
			IntPtr hdc,           // handle to DC
			int fnDrawMode   // drawing mode
			);

		[DllImport("gdi32.dll")]
		private static extern IntPtr CreatePen(PenStyle fnPenStyle , int nWidth , int crColor);

		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		private static extern IntPtr SelectObject(IntPtr hdc , IntPtr hgdiobj);

		[DllImport("gdi32.dll")]
		private static extern void Rectangle( 
			IntPtr hdc,         // handle to DC
			int nLeftRect,      // x-coord of bounding rectangle's left corner
			int nTopRect,       // y-coord of bounding rectangle's upper corner
			int nRightRect,     // x-coord of bounding rectangle's lower corner
			int nBottomRect     // y-coord of bounding rectangle's lower corner
			);

		[DllImport("gdi32.dll")]
		private static extern IntPtr GetStockObject(int nIndex);

		/// <summary>
		/// Passing 0 as the last argument asks GDI not to return the previous position.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern void MoveToEx(IntPtr hdc , int x , int y , int pOldPoint);

		[DllImport("gdi32.dll")]
		private static extern void LineTo(IntPtr hdc , int x , int y);
		#endregion
	}
}
