// Part of the Android stand-in: bitmaps and their decoding, handed on to System.Drawing (Mono's libgdiplus).
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal readonly System.Drawing.Bitmap Image;

        internal Bitmap(System.Drawing.Bitmap image)
        {
            Image = image;
        }

        public int Width => Image.Width;
        public int Height => Image.Height;

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly ImageFormat Format;

            private CompressFormat(ImageFormat format)
            {
                Format = format;
            }

            public static CompressFormat Png { get; } = new CompressFormat(ImageFormat.Png);
            public static CompressFormat Jpeg { get; } = new CompressFormat(ImageFormat.Jpeg);
        }

        /// <summary>Writes the image as PNG or JPEG (quality 0-100) into the stream.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (format.Format.Equals(ImageFormat.Jpeg))
            {
                var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                var parameters = new EncoderParameters(1);
                // A quality outside 0-100 is clamped here, for example 150 becomes 100, while
                // Android's Compress throws an IllegalArgumentException for it.
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(0, Math.Min(100, quality)));
                Image.Save(stream, codec, parameters);
            }
            else
            {
                Image.Save(stream, format.Format);
            }
            return true;
        }

        /// <summary>
        /// The filter flag is ignored, and a width or height below 1 becomes 1, while Android
        /// throws an IllegalArgumentException for a size of 0 or less.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(new System.Drawing.Bitmap(src.Image, Math.Max(1, dstWidth), Math.Max(1, dstHeight)));

        public override string ToString() => "bitmap " + Width + "x" + Height;
    }

    public static class BitmapFactory
    {
        /// <summary>The image in the file, or null when there is none.</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            try
            {
                using (var file = File.OpenRead(pathName))
                    return DecodeStream(file);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeStream(new MemoryStream(data, offset, length));

        /// <summary>The image in the stream, or null when it is no image.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            System.Drawing.Bitmap image;
            try
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                using (var decoded = new System.Drawing.Bitmap(copy))
                    image = new System.Drawing.Bitmap(decoded);
            }
            catch (Exception)
            {
                return null;
            }
            return new Bitmap(image);
        }
    }
}
