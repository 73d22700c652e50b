/*
 * Loads bitmaps packed as resources under the Images folder of a fixed assembly, and computes the
 * color that, laid at a given opacity over white, shows as a given opaque color. Unpremultiply
 * calls GetGrayshade once for each of the red, green and blue channels.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Controls.Internal
{
    /// <summary>
    /// Resources of this library
    /// </summary>
    [Obfuscation(Exclude=false, Feature="rename", ApplyToMembers=true)]
    class ImageHelper
    {

    
        public static BitmapImage LoadPackImage( string filename )
        {
            // BeginInit and EndInit must bracket the UriSource assignment; Freeze then makes the
            // image immutable, so it can be shared and used from other threads.
            BitmapImage image = new BitmapImage();
            image.BeginInit() ;
            string uri = string.Format( "pack://application:,,,/LorlaNor;component/Images/{0}",filename);
            image.UriSource = new Uri(uri ) ;
            image.EndInit() ;
            image.Freeze() ;

            return image ;

        }


        /// <summary>
        /// Returns the color that, drawn with the given alpha over white, yields the input color.
        /// </summary>
        public static Color Unpremultiply(Color color, byte alpha)
        {
            return Color.FromArgb(alpha, GetGrayshade(color.R, alpha), GetGrayshade(color.G, alpha), GetGrayshade(color.B, alpha));
        }

        /// <summary>
        /// Solves color = c·alpha/255 + 255·(255−alpha)/255 for c, using integer division. For
        /// example, color 128 with alpha 128 gives (128+128−255)·255/128 = 1. The alpha must be
        /// nonzero, or the division throws DivideByZeroException.
        /// </summary>
        private static byte GetGrayshade(int color, byte alpha)
        {
            color = (color + alpha - 255) * 255 / alpha;
            return (byte)color;
        }

        
    }

    
}
