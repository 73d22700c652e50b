using System;
using System.IO;

namespace App.Internal
{
    /// <summary>
    /// An MP3 stream decoded to PCM: 16-bit little-endian samples, two interleaved channels (a mono MP3 has its channel
    /// twice), as the Captcha's voice builder reads it (CaptchaChallenge.DecodeVoice keeps the first channel).
    /// The decoding is NLayer's (MPEG 1/2 layers 1-3: NLayer.MpegFile), loaded at run time from the site's bin.
    /// </summary>
    internal class Mp3Reader : Stream
    {
        private readonly object file;
        private readonly System.Reflection.MethodInfo readSamples;
        private readonly int channels;
        private readonly float[] samples = new float[4096];
        private readonly byte[] pending = new byte[4096 * 4];
        private int pendingOffset;
        private int pendingCount;

        public Mp3Reader(Stream mp3)
        {
            Type type = System.Reflection.Assembly.Load("NLayer").GetType("NLayer.MpegFile", true);
            file = Activator.CreateInstance(type, new object[] { mp3 });
            channels = (int)type.GetProperty("Channels").GetValue(file, null);
            readSamples = type.GetMethod("ReadSamples", new Type[] { typeof(float[]), typeof(int), typeof(int) });
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (pendingOffset >= pendingCount && !Fill())
                return 0;
            int n = Math.Min(count, pendingCount - pendingOffset);
            Buffer.BlockCopy(pending, pendingOffset, buffer, offset, n);
            pendingOffset += n;
            return n;
        }

        private bool Fill()
        {
            int read = (int)readSamples.Invoke(file, new object[] { samples, 0, channels == 1 ? samples.Length / 2 : samples.Length });
            if (read <= 0)
                return false;
            int frames = read / channels;
            pendingCount = 0;
            for (int i = 0; i < frames; i++)
            {
                short left = ToPcm(samples[i * channels]);
                short right = channels == 1 ? left : ToPcm(samples[i * channels + 1]);
                Put(left);
                Put(right);
            }
            pendingOffset = 0;
            return pendingCount > 0;
        }

        private static short ToPcm(float sample)
        {
            return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, (int)(sample * 32767f)));
        }

        private void Put(short value)
        {
            pending[pendingCount++] = (byte)value;
            pending[pendingCount++] = (byte)(value >> 8);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ((IDisposable)file).Dispose();
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
