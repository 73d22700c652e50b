/*
 * Generates a captcha challenge: the constructor copies drawing settings from a Captcha control,
 * draws random answer text from a cryptographic generator and stores the instance itself in the
 * ASP.NET cache or session under a key built from a new Guid, which Find later rebuilds to look it
 * up. RenderImage turns the text into a path, optionally warps it, scales it into the image, adds
 * ellipse noise and a random curve, and returns GIF bytes. GetAudioBytes joins decoded
 * per-character clips, kept in a static cache shared by all instances under a lock, behind a WAV
 * header. Both the constructor and Find use HttpContext.Current, so they must run inside a
 * request.
 */
using VELTELIX.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace App.Internal
{
    /// <summary>
    /// Holds the settings captured when it was built plus the generated answer; the stored object
    /// is this instance, so later renders use these copies, not the control's current values.
    /// </summary>
    internal class CaptchaChallenge
    {
        Guid id;
        TimeSpan lifeSpan;
        DateTime expires;
        Color backColor;
        CaptchaNoiseLevel imageNoiseLevel;
        int width;
        int height;
        string fontFamily;
        CaptchaNoiseLevel textNoiseLevel;
        Color textColor;
        string text;
        CaptchaNoiseLevel lineNoiseLevel;
        Color lineColor;
        /// <summary>
        /// 44 bytes is the sum of the fields written: "RIFF" 4, size 4, "WAVEfmt " 8, fmt size 4,
        /// fmt body 16, "data" 4, data size 4.
        /// </summary>
        const int WaveHeaderSize = 44;
        public CaptchaChallenge(Captcha captcha1)
        {
            id = Guid.NewGuid();
            // ImageLifeSpan is taken as seconds, so 300 gives five minutes.
            lifeSpan = new TimeSpan(0, 0, captcha1.ImageLifeSpan);
            // Only the session path in Find checks this; cache entries expire through the cache's
            // own sliding expiration.
            expires = DateTime.Now.Add(lifeSpan);
            backColor = captcha1.ImageBackColor;
            // An empty color falls back to white background, and below to black text and lines.
            if (backColor.IsEmpty)
            {
                backColor = Color.White;
            }
            imageNoiseLevel = captcha1.ImageNoiseLevel;
            width = captcha1.ImageWidth;
            height = captcha1.ImageHeight;
            fontFamily = captcha1.TextFontFamily;
            textNoiseLevel = captcha1.TextNoiseLevel;
            textColor = captcha1.TextColor;
            if (textColor.IsEmpty)
            {
                textColor = Color.Black;
            }
            lineNoiseLevel = captcha1.LineNoiseLevel;
            lineColor = captcha1.LineColor;
            if (lineColor.IsEmpty)
            {
                lineColor = Color.Black;
            }

            RandomNumberGenerator random = RandomNumberGenerator.Create();
            int length = captcha1.TextLength;
            CaptchaCharSet charSet = captcha1.TextCharSet;
            StringBuilder sb = new StringBuilder();

            // A length of zero gives an empty answer, and a char set outside the three cases
            // appends nothing for that position.
            for (int i = 0; i < length; i++)
            {
                int value;
                switch (charSet)
                {
                    case CaptchaCharSet.LettersOnly:
                        // 52 outcomes: 0–25 map to 'a'–'z' and 26–51 to 'A'–'Z', so 30 gives 'E'.
                        value = NextSecure(random, 26 * 2);
                        if (value < 26)
                            sb.Append((char)('a' + value));
                        else
                            sb.Append((char)('A' + value - 26));
                        break;
                    case CaptchaCharSet.NumbersOnly:
                        value = NextSecure(random, 10);
                        sb.Append((char)('0' + value));
                        break;
                    case CaptchaCharSet.NumbersAndLetters:
                        // 62 outcomes: 0–25 lowercase, 26–51 uppercase, 52–61 digits, so 55 gives
                        // '3'.
                        value = NextSecure(random, 10 + 26 * 2);
                        if (value < 26)
                            sb.Append((char)('a' + value));
                        else if (value < 26 + 26)
                            sb.Append((char)('A' + value - 26));
                        else
                            sb.Append((char)('0' + value - 52));
                        break;
                }
            }
            random.Dispose();

            text = sb.ToString();
            // Find builds the same key, so the prefix and Guid format must stay in step between
            // the two.
            string key = "eo_captcha_" + id.ToString();
            if (captcha1.ImageStorage == CaptchaImageStorage.Cache)
            {
                // Sliding expiration renews the entry on each access; the Guid is fresh, so the
                // key does not collide with an existing item.
                HttpContext.Current.Cache.Add(key, this, null,
                        Cache.NoAbsoluteExpiration, lifeSpan, CacheItemPriority.Normal, null);
            }
            else
            {
                // The session entry carries no expiry of its own, which is why expires is checked
                // by hand in Find.
                HttpContext.Current.Session[key] = this;
            }
        }

        /// <summary>
        /// Rejection sampling keeps the result uniform: limit is the largest multiple of maxValue
        /// not above uint.MaxValue; for maxValue 10, uint.MaxValue % 10 is 5, so draws of
        /// 4294967290 or more are retried and the rest split evenly into ten residues. maxValue
        /// must be positive.
        /// </summary>
        private static int NextSecure(RandomNumberGenerator random, int maxValue)
        {
            byte[] buffer = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
            uint value;
            do
            {
                random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);
            return (int)(value % (uint)maxValue);
        }

        /// <summary>
        /// Returns null when the entry is missing, of another type, or, for session storage, past
        /// its expiry time.
        /// </summary>
        public static CaptchaChallenge Find(CaptchaImageStorage storage1, Guid id1)
        {
            string key = "eo_captcha_" + id1.ToString();
            CaptchaChallenge item;
            if (storage1 == CaptchaImageStorage.Cache)
            {
                item = HttpContext.Current.Cache.Get(key) as CaptchaChallenge;
            }
            else
            {
                item = HttpContext.Current.Session[key] as CaptchaChallenge;
                if (item == null || item.expires < DateTime.Now)
                {
                    item = null;
                }
                else
                {
                    // A successful session lookup pushes expiry forward by the full life span,
                    // matching the sliding behaviour of the cache path.
                    item.expires = DateTime.Now.Add(item.lifeSpan);
                }
            }
            return item;
        }

        #region Public Properties
        /// <summary>
        /// Gets the image identifier.
        /// </summary>
        public System.Guid ChallengeId
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Gets the text in the image.
        /// </summary>
        public string Answer
        {
            get
            {
                return text;
            }
        }
        #endregion

        #region Voice
        /// <summary>
        /// The clips are treated as 16-bit mono PCM at 22050 Hz, so the header's byte rate is 22050
        /// × 2 = 44100 and block align is 2.
        /// </summary>
        public byte[] GetAudioBytes()
        {
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < text.Length; i++)
            {
                byte[] bytes = GetVoiceBytes(text[i]);
                ms.Write(bytes, 0, bytes.Length);
            }
            byte[] newBytes = ms.ToArray();

            MemoryStream ms2 = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms2);
            // Writing char arrays rather than strings avoids BinaryWriter's length prefix, so only
            // the four ASCII tag bytes land in the stream.
            bw.Write("RIFF".ToCharArray());
            // The RIFF size counts everything after the first 8 bytes, that is data plus 36 header
            // bytes.
            bw.Write(newBytes.Length + WaveHeaderSize - 8);

            bw.Write("WAVEfmt ".ToCharArray());
            bw.Write(16);//Write size of FMT chunk
            bw.Write((short)1); //Write format tag
            bw.Write((short)1); //Write number of channels
            bw.Write(22050);//Write sample rate
            bw.Write(44100); //Write bytes per second
            bw.Write((short)2); //Write block align
            bw.Write((short)16); //Write bits per Sample

            bw.Write("data".ToCharArray());
            bw.Write(newBytes.Length);

            ms2.Write(newBytes, 0, newBytes.Length);
            return ms2.ToArray();
        }

        /// <summary>
        /// Uppercasing lets 'a' and 'A' share one clip; the lock on the CaptchaService type object
        /// serialises both lookup and decoding, because the cache is static and shared.
        /// </summary>
        private byte[] GetVoiceBytes(char c)
        {
            c = char.ToUpper(c);
            lock (typeof(CaptchaService))
            {
                byte[] ret = null;
                if (voiceCache.TryGetValue((int)c, out ret))
                {
                    return ret;
                }

                ret = DecodeVoice(c);
                voiceCache[(int)c] = ret;
                return ret;
            }
        }

        /// <summary>
        /// Each character has its own embedded MP3 resource; the decoded stream is read as 4-byte
        /// frames of which only the first two bytes are kept, halving the size, so 8000 decoded
        /// bytes become 4000 and a trailing partial frame is dropped.
        /// </summary>
        private byte[] DecodeVoice(char c)
        {
            //Get file name
            string value = string.Format("Captcha\\Voices.{0}.mp3", c);
            Stream file1 = DesignerServices.OpenResourceStream(value);

            //Load and decode
            try
            {
                Mp3Reader decoder1 = new Mp3Reader(file1);
                MemoryStream ms = new MemoryStream();
                CopyStream(decoder1, ms);
                byte[] bytes = ms.ToArray();
                byte[] newBytes = new byte[bytes.Length / 4 * 2];

                //Omit odd channel (because there is channel 0 only)
                for (int i = 0; i < newBytes.Length / 2; i++)
                {
                    newBytes[i * 2] = bytes[i * 4];
                    newBytes[i * 2 + 1] = bytes[i * 4 + 1];
                }
                return newBytes;
            }
            finally
            {
                // The resource stream is disposed here even when decoding throws.
                if (file1 != null)
                {
                    file1.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies in 4096-byte blocks until Read returns zero.
        /// </summary>
        private static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[4096];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) != 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        #endregion

        #region Image
        /// <summary>
        /// Create the captcha image.
        /// </summary>
        /// <returns>The captcha image.</returns>
        public byte[] RenderImage()
        {
            // Drawing order matters: background, then text, then noise and lines on top so they
            // overlap the glyphs; the Graphics is disposed before Save, so all drawing is finished
            // when the GIF is encoded.
            using (Bitmap memoryImage = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
            using (Graphics g = Graphics.FromImage(memoryImage))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                // Draw background
                Rectangle imageSize = new Rectangle(0, 0, width, height);

                g.FillRectangle(new SolidBrush(backColor), imageSize);

                // Draw text

                this.DrawText(g);

                // Draw noise
                this.DrawNoise(g, imageSize);
                this.DrawLines(g);
            }
            var ms = new MemoryStream();
            memoryImage.Save(ms, ImageFormat.Gif);
            return ms.ToArray();
            }
        }

        /// <summary>
        /// Moves the path's bounds to the origin, stretches them to 80% of the image on each axis
        /// independently, then shifts by a 10% margin; with width 200 and a path 1000 wide, x
        /// scales by 0.16 and is offset by 20.
        /// </summary>
        private void FitToImage(GraphicsPath path1)
        {
            RectangleF realSize = path1.GetBounds();
            Matrix offset = new Matrix();
            offset.Translate(-realSize.X, -realSize.Y);
            path1.Transform(offset);
            offset = new Matrix();
            offset.Scale((float)(width * 0.8 / realSize.Width), (float)(height * 0.8 / realSize.Height));
            path1.Transform(offset);
            offset = new Matrix();
            offset.Translate((float)(width * 0.1), (float)(height * 0.1));
            path1.Transform(offset);
        }

        private void DrawText(Graphics g)
        {
            // The large font and 5000×1000 layout box only set path detail, since FitToImage later
            // scales the result to the image.
            Font font1 = new Font(fontFamily, 200);
            //Use native-rendering.
            StringFormat format1 = new StringFormat();
            format1.Alignment = StringAlignment.Center;
            format1.LineAlignment = StringAlignment.Center;
            GraphicsPath path1 = new GraphicsPath();
            Rectangle rect = new Rectangle(0, 0, 5000, 1000);
            path1.AddString(text, font1.FontFamily, (int)font1.Style, font1.Size, rect, format1);
            //Noise
            if (textNoiseLevel != CaptchaNoiseLevel.None)
            {
                // The random corner offsets are divided by step, so a smaller step moves corners
                // further inward; with High (2.5) an x offset can reach about 2000 of the 5000
                // width, with the default 5 about 1000.
                float step = 5;
                switch (textNoiseLevel)
                {
                    case CaptchaNoiseLevel.Medium:
                        step = 3.5f;
                        break;
                    case CaptchaNoiseLevel.High:
                        step = 2.5f;
                        break;
                }

                // Corner order is top-left, top-right, bottom-left, bottom-right, the same order
                // WarpPath expects.
                Random random = new Random();
                PointF[] pts = new PointF[]{
                    new PointF(random.Next(rect.Width) / step, random.Next(rect.Height) / step),
                    new PointF(rect.Width - random.Next(rect.Width) / step, random.Next(rect.Height) / step),
                    new PointF(random.Next(rect.Width) / step, rect.Height - random.Next(rect.Height) / step),
                    new PointF(rect.Width - random.Next(rect.Width) / step, rect.Height - random.Next(rect.Height) / step)
                };
                Matrix m1 = new Matrix();
                m1.Translate(0, 0);
                // Points and types are captured before Warp so the fallback can rebuild from the
                // unwarped shape.
                PointF[] unwarped = path1.PathPoints;
                byte[] unwarpedTypes = path1.PathTypes;
                path1.Warp(pts, rect, m1, WarpMode.Perspective, 0);
                if (path1.PointCount != unwarped.Length) // Mono's libgdiplus does not implement GdipWarpPath
                    path1 = WarpPath(unwarped, unwarpedTypes, pts, rect);
            }
            // Fitting runs after any warp, so the distorted text still fills the image.
            this.FitToImage(path1);
            using (SolidBrush brush = new SolidBrush(textColor))
            {
                g.FillPath(brush, path1);
            }
        }

        /// <summary>Maps the path's points from rect onto the quadrilateral pts (top-left, top-right, bottom-left, bottom-right).</summary>
        private static GraphicsPath WarpPath(PointF[] points, byte[] types, PointF[] pts, Rectangle rect)
        {
            // Bilinear blend: u and v are the point's fraction across rect, so a point at the
            // centre (u = v = 0.5) lands at the average of the four corners; the original types
            // are reused, keeping the path's segment structure.
            PointF[] warped = new PointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                float u = (points[i].X - rect.X) / rect.Width;
                float v = (points[i].Y - rect.Y) / rect.Height;
                warped[i] = new PointF(
                    (1 - u) * (1 - v) * pts[0].X + u * (1 - v) * pts[1].X + (1 - u) * v * pts[2].X + u * v * pts[3].X,
                    (1 - u) * (1 - v) * pts[0].Y + u * (1 - v) * pts[1].Y + (1 - u) * v * pts[2].Y + u * v * pts[3].Y);
            }
            return new GraphicsPath(warped, types);
        }

        /// <summary>
        /// xFactor limits ellipse size to the larger side divided by it, and yFactor sets the count
        /// to area divided by it, plus one from the inclusive loop; a 200×50 image at Low gives
        /// sizes 0–4 and 201 ellipses.
        /// </summary>
        private void DrawNoise(Graphics g, Rectangle rect)
        {
            int xFactor = 0;
            int yFactor = 0;

            Random r = new Random();
            switch (imageNoiseLevel)
            {
                case CaptchaNoiseLevel.None:
                    return;
                case CaptchaNoiseLevel.Low:
                    xFactor = 40;
                    yFactor = 50;
                    break;
                case CaptchaNoiseLevel.Medium:
                    xFactor = 30;
                    yFactor = 40;
                    break;
                case CaptchaNoiseLevel.High:
                    xFactor = 20;
                    yFactor = 30;
                    break;
            }

            // Three alphas of the text color (opaque, 140, 70) make the noise blend with the
            // glyphs.
            SolidBrush[] brush1 = new SolidBrush[3] { 
                new SolidBrush(textColor), 
                new SolidBrush(Color.FromArgb(140,textColor)), 
                new SolidBrush(Color.FromArgb(70,textColor))
            };

            // Create tiny ellipses
            int maxEllipeSize1 = Convert.ToInt32(Math.Max(rect.Width, rect.Height) / xFactor);
            for (int l = 0; l <= Convert.ToInt32(rect.Width * rect.Height / yFactor); l++)
            {
                g.FillEllipse(
                    brush1[r.Next(3)],
                    r.Next(rect.Width),
                    r.Next(rect.Height),
                    r.Next(maxEllipeSize1),
                    r.Next(maxEllipeSize1));
            }


            // Each brush is released once the ellipses are drawn.
            brush1[0].Dispose();
            brush1[1].Dispose();
            brush1[2].Dispose();
        }

        /// <summary>
        /// Picks cpl random points in a 200×200 space, joins them with a smooth curve and stretches
        /// it over the same 80% area as the text, so the line crosses the glyphs.
        /// </summary>
        private void DrawLines(Graphics g)
        {
            int cpl = 0;
            float penWidth = 0;

            Random r = new Random();

            switch (lineNoiseLevel)
            {
                case CaptchaNoiseLevel.None:
                    return;
                case CaptchaNoiseLevel.Low:
                    cpl = 4;
                    penWidth = 1.0f;
                    break;
                case CaptchaNoiseLevel.Medium:
                    cpl = 8;
                    penWidth = 1.75f;
                    break;
                case CaptchaNoiseLevel.High:
                    cpl = 10;
                    penWidth = 2.5f;
                    break;
            }

            PointF[] randomPoints1 = new PointF[cpl];
            // r.Next(128) + 127 gives an alpha from 127 to 254, keeping the line at least half
            // opaque.
            using (Pen pen1 = new Pen(Color.FromArgb(r.Next(128) + 127, lineColor), penWidth))
            {
                GraphicsPath path1 = new GraphicsPath();

                for (int l = 0; l < cpl; l++)
                {
                    randomPoints1[l].X = r.Next(200);
                    randomPoints1[l].Y = r.Next(200);
                }
                path1.AddCurve(randomPoints1);
                this.FitToImage(path1);
                g.DrawPath(pen1, path1);
            }
        }

        #endregion

        /// <summary>
        /// Shared by all instances and keyed by uppercase character code; it is read and written
        /// only inside the lock in GetVoiceBytes and entries are never removed.
        /// </summary>
        static Dictionary<int, byte[]> voiceCache = new Dictionary<int, byte[]>();
    }
}
