using System.Drawing;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ライブラリに保存された画像
    /// </summary>
    public interface IPictureContents
    {
        /// <summary>画像の ID</summary>
        string UniqueID { get; }

        /// <summary>MIME タイプ</summary>
        string ContentType { get; }

        /// <summary>説明</summary>
        string Description { get; }

        /// <summary>画像の種類</summary>
        int PictureType { get; }

        /// <summary>画像データ</summary>
        byte[] Bytes { get; }

        /// <summary>
        /// 画像からビットマップを作ります。画像が空のときは null を返します。
        /// </summary>
        Bitmap CreateBitmap();

        /// <summary>
        /// 縦横比を保って bounds に収まるビットマップを作ります。画像が空のときは null を返します。
        /// </summary>
        Bitmap CreateBitmap(Size bounds);
    }
}
