/*
 * An in-memory picture: MIME type, raw bytes, picture type and description. Its UniqueID is
 * derived from the data. It is built from a caller's byte array, an Image saved as PNG, or a file
 * read whole. It is turned back into a Bitmap, either full size or scaled down to fit given
 * bounds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// メモリ上の画像。UniqueID はデータの MD5 (同じ画像は T_PICT で 1 行になる)。
    /// </summary>
    public class PictureContents : IPictureContents
    {
        private readonly byte[] _bytes;

        public PictureContents(string contentType, byte[] data, int pictType, string description)
        {
            this.ContentType = contentType;
            // The array is kept as passed, and Bytes returns that same array.
            this._bytes = data;
            this.PictureType = pictType;
            this.Description = description;
            // MD5 bytes are joined as hex and the hyphens removed, giving 32 uppercase hex
            // characters. Null or empty data gives an empty string.
            this.UniqueID = (data == null || data.Length == 0)
                ? string.Empty
                : BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", string.Empty);
        }

        public string UniqueID { get; private set; }
        public string ContentType { get; private set; }
        public string Description { get; private set; }
        public int PictureType { get; private set; }
        public byte[] Bytes { get { return this._bytes; } }

        /// <summary>
        /// 画像を PNG にして作ります。image が null のときは null。
        /// </summary>
        public static PictureContents FromImage(Image image)
        {
            if (image == null)
                return null;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return new PictureContents("image/png", ms.ToArray(), 0, string.Empty);
            }
        }

        /// <summary>
        /// 画像ファイルから作ります。MIME タイプは拡張子から決めます。
        /// </summary>
        public static PictureContents FromFile(string path)
        {
            // The extension is lowercased first, so ".JPG" and ".jpeg" both map to image/jpeg. Any
            // other extension is used as the subtype, for example ".png" gives image/png.
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string contentType = (ext == ".jpg" || ext == ".jpeg") ? "image/jpeg" : "image/" + ext.TrimStart('.');
            return new PictureContents(contentType, System.IO.File.ReadAllBytes(path), 0, string.Empty);
        }

        public Bitmap CreateBitmap()
        {
            if (this._bytes == null || this._bytes.Length == 0)
                return null;
            // GDI+ は Bitmap の寿命の間ストリームを必要とするので閉じない
            return new Bitmap(new MemoryStream(this._bytes));
        }

        public Bitmap CreateBitmap(Size bounds)
        {
            using (Bitmap original = this.CreateBitmap())
            {
                if (original == null)
                    return null;
                // The smaller ratio makes both sides fit. For example, 400×200 into 100×100 gives
                // scale 0.25 and a size of 100×50.
                double scale = Math.Min((double)bounds.Width / original.Width, (double)bounds.Height / original.Height);
                // Math.Max keeps very thin images at least one pixel on each side.
                Size size = new Size(Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale)));
                return new Bitmap(original, size);
            }
        }
    }
}
