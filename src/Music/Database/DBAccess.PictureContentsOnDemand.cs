/*
 * Holds picture metadata from the start but loads the image bytes only when Bytes is first read,
 * through the supplied delegate, and keeps them for later reads. CreateBitmap decodes those bytes.
 * The sized overload scales a decoded bitmap to the bounds and disposes the full-size one.
 */
using System.IO;
using System.Drawing;
using Zalnodor;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database {
    internal class PictureContentsOnDemand : IPictureContents {
        private byte[] _Bytes;
        private readonly FunctionDelegate<byte[]> _ReadBytesFunction;

        public PictureContentsOnDemand(string pictID,  string contentType, string description, int pictureType, FunctionDelegate<byte[]> readBytesFunction) {
            this.UniqueID = pictID;
            this.ContentType = contentType;
            this.Description = description;
            this.PictureType = pictureType;
            this._ReadBytesFunction = readBytesFunction;
        }

        public string UniqueID { get; private set; }
        public string ContentType { get; private set; }
        public string Description { get; private set; }
        public int PictureType { get; private set; }

        public byte[] Bytes { get { 
            // A null result is not stored, so the delegate runs again on the next read.
            if (this._Bytes == null) { this._Bytes = this._ReadBytesFunction.Invoke(); }
            return _Bytes; 
        } }

        public Bitmap CreateBitmap() {
            // The stream is not disposed here because a Bitmap built from a stream needs that
            // stream for the bitmap's whole lifetime.
            var bin = new MemoryStream(this.Bytes);
            return new Bitmap(bin);
        }

        public Bitmap CreateBitmap(Size bounds) {
            using (var original = this.CreateBitmap()) {
                return new Bitmap(original, bounds);
            }
        }
    }
}
