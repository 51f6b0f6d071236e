/*
 * Supplies the program's images and its icon as static properties. Each bitmap is a transparent
 * blank from Blank, sized as its use expects, and desktop_icon builds a transparent 32x32 icon in
 * memory. Each property read creates a new object, so the caller owns what it gets and two reads
 * never return the same instance.
 */
using System.Drawing;
using System.IO;

namespace Zalnodor
{
    /// <summary>
    /// 共通の画像リソース。絵の無いものは、使われる大きさの透明な空画像を返す。
    /// 生成されたリソースクラスと同じく、取得のたびに新しいインスタンスを返す。
    /// </summary>
    internal static class CommonImageResource
    {
        /// <summary>
        /// new Bitmap(width, height) uses 32-bit ARGB with every pixel zero, which is fully
        /// transparent. A width or height of zero or less makes the constructor throw
        /// ArgumentException.
        /// </summary>
        internal static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        /// <summary>
        /// アプリケーションのアイコン (32x32, 32bit の透明な ICO)
        /// </summary>
        internal static Icon desktop_icon
        {
            get
            {
                // size drives every header field and buffer length below. The directory entry
                // stores it as a single byte, so it has to fit in a byte.
                const int size = 32;
                // The AND mask has one bit per pixel. For size 32 that is 32 * 4 * 32 / 32 = 128
                // bytes: 4 bytes per row over 32 rows.
                int maskBytes = size * 4 * size / 32;
                // BinaryWriter writes little-endian, which is the byte order the ICO and BMP
                // headers use.
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                // ICONDIR + ICONDIRENTRY
                writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
                writer.Write((byte)size); writer.Write((byte)size); writer.Write((byte)0); writer.Write((byte)0);
                writer.Write((short)1); writer.Write((short)32);
                // The image data is 40 + 32*32*4 + 128 = 4264 bytes long and starts at offset 22,
                // which is the 6-byte directory plus one 16-byte entry.
                writer.Write(40 + size * size * 4 + maskBytes); writer.Write(22);
                // BITMAPINFOHEADER (高さは XOR と AND の 2 枚分)
                writer.Write(40); writer.Write(size); writer.Write(size * 2);
                writer.Write((short)1); writer.Write((short)32);
                // Compression 0 means uncompressed RGB. The pixel data size is 4096, and the
                // resolution and colour-count fields stay 0.
                writer.Write(0); writer.Write(size * size * 4); writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
                // All 4096 colour bytes are zero, so every pixel has alpha 0.
                writer.Write(new byte[size * size * 4]);
                byte[] mask = new byte[maskBytes];
                // Every mask bit is set to 1, which marks every pixel transparent for readers that
                // use the mask instead of alpha.
                for (int i = 0; i < mask.Length; i++)
                {
                    mask[i] = 0xFF;
                }
                writer.Write(mask);
                writer.Flush();
                // Rewinds so the Icon constructor starts reading at the first header byte.
                stream.Position = 0;
                return new Icon(stream);
            }
        }

        /// <summary>
        /// Several button image groups follow a 01, 02, 03, 05 numbering at 32x32. Images swapped
        /// on one control share a size: play_01 to play_04 and pouse_01 to pouse_04 are all 32x32,
        /// so the play button's image size does not change with its checked state.
        /// </summary>
        internal static Bitmap automaking01 { get { return Blank(32, 32); } }
        internal static Bitmap automaking02 { get { return Blank(32, 32); } }
        internal static Bitmap automaking03 { get { return Blank(32, 32); } }
        internal static Bitmap automaking05 { get { return Blank(32, 32); } }
        internal static Bitmap ButtonMinus { get { return Blank(9, 9); } }
        internal static Bitmap ButtonPlus { get { return Blank(9, 9); } }
        internal static Bitmap DarkStar { get { return Blank(16, 16); } }
        internal static Bitmap favorite { get { return Blank(16, 16); } }
        internal static Bitmap favorite_clear { get { return Blank(16, 16); } }
        internal static Bitmap favorite_clear_disable { get { return Blank(16, 16); } }
        internal static Bitmap ff_01 { get { return Blank(32, 32); } }
        internal static Bitmap ff_02 { get { return Blank(32, 32); } }
        internal static Bitmap ff_03 { get { return Blank(32, 32); } }
        internal static Bitmap ff_04 { get { return Blank(32, 32); } }
        internal static Bitmap fileopen01 { get { return Blank(32, 32); } }
        internal static Bitmap fileopen02 { get { return Blank(32, 32); } }
        internal static Bitmap fileopen03 { get { return Blank(32, 32); } }
        internal static Bitmap fileopen05 { get { return Blank(32, 32); } }
        internal static Bitmap FlashUpdateDevice { get { return Blank(32, 32); } }
        internal static Bitmap folderopen01 { get { return Blank(32, 32); } }
        internal static Bitmap folderopen02 { get { return Blank(32, 32); } }
        internal static Bitmap folderopen03 { get { return Blank(32, 32); } }
        internal static Bitmap folderopen05 { get { return Blank(32, 32); } }
        internal static Bitmap help01 { get { return Blank(32, 32); } }
        internal static Bitmap help02 { get { return Blank(32, 32); } }
        internal static Bitmap help03 { get { return Blank(32, 32); } }
        internal static Bitmap help05 { get { return Blank(32, 32); } }
        internal static Bitmap icon_album { get { return Blank(16, 16); } }
        internal static Bitmap icon_artist { get { return Blank(16, 16); } }
        /// <summary>
        /// icon_jacket is 96x96, the only image of that size here.
        /// </summary>
        internal static Bitmap icon_jacket { get { return Blank(96, 96); } }
        internal static Bitmap icon_sort_ascending { get { return Blank(16, 16); } }
        internal static Bitmap icon_sort_descending { get { return Blank(16, 16); } }
        internal static Bitmap icon_track { get { return Blank(16, 16); } }
        /// <summary>
        /// kaiseki_finish, kaiseki_no and kyoku_mis are 16x16, the same as the Blank(16, 16) state
        /// icons the song grid receives.
        /// </summary>
        internal static Bitmap kaiseki_finish { get { return Blank(16, 16); } }
        internal static Bitmap kaiseki_no { get { return Blank(16, 16); } }
        internal static Bitmap kyoku_mis { get { return Blank(16, 16); } }
        internal static Bitmap kyoku_no { get { return Blank(16, 16); } }
        internal static Bitmap library_yajirushi { get { return Blank(16, 16); } }
        internal static Bitmap listmaking01 { get { return Blank(32, 32); } }
        internal static Bitmap listmaking02 { get { return Blank(32, 32); } }
        internal static Bitmap listmaking03 { get { return Blank(32, 32); } }
        internal static Bitmap listmaking05 { get { return Blank(32, 32); } }
        /// <summary>
        /// no_0 through no_9 and no_hyphen are 8x12, while no_colon and no_period are 4x12, half as
        /// wide.
        /// </summary>
        internal static Bitmap no_0 { get { return Blank(8, 12); } }
        internal static Bitmap no_1 { get { return Blank(8, 12); } }
        internal static Bitmap no_2 { get { return Blank(8, 12); } }
        internal static Bitmap no_3 { get { return Blank(8, 12); } }
        internal static Bitmap no_4 { get { return Blank(8, 12); } }
        internal static Bitmap no_5 { get { return Blank(8, 12); } }
        internal static Bitmap no_6 { get { return Blank(8, 12); } }
        internal static Bitmap no_7 { get { return Blank(8, 12); } }
        internal static Bitmap no_8 { get { return Blank(8, 12); } }
        internal static Bitmap no_9 { get { return Blank(8, 12); } }
        internal static Bitmap no_colon { get { return Blank(4, 12); } }
        internal static Bitmap no_hyphen { get { return Blank(8, 12); } }
        internal static Bitmap no_period { get { return Blank(4, 12); } }
        internal static Bitmap option01 { get { return Blank(32, 32); } }
        internal static Bitmap option02 { get { return Blank(32, 32); } }
        internal static Bitmap option03 { get { return Blank(32, 32); } }
        internal static Bitmap option05 { get { return Blank(32, 32); } }
        internal static Bitmap play_01 { get { return Blank(32, 32); } }
        internal static Bitmap play_02 { get { return Blank(32, 32); } }
        internal static Bitmap play_03 { get { return Blank(32, 32); } }
        internal static Bitmap play_04 { get { return Blank(32, 32); } }
        /// <summary>
        /// playbar_left and playbar_right are 4x8 and playbar_middle is 1x8, so all three share a
        /// height of 8.
        /// </summary>
        internal static Bitmap playbar_left { get { return Blank(4, 8); } }
        internal static Bitmap playbar_middle { get { return Blank(1, 8); } }
        internal static Bitmap playbar_right { get { return Blank(4, 8); } }
        internal static Bitmap pouse_01 { get { return Blank(32, 32); } }
        internal static Bitmap pouse_02 { get { return Blank(32, 32); } }
        internal static Bitmap pouse_03 { get { return Blank(32, 32); } }
        internal static Bitmap pouse_04 { get { return Blank(32, 32); } }
        /// <summary>
        /// progress_ani01 to progress_ani10 are ten 48x48 frames; transmit_ani_01 to
        /// transmit_ani_12 further down are twelve more of the same size.
        /// </summary>
        internal static Bitmap progress_ani01 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani02 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani03 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani04 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani05 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani06 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani07 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani08 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani09 { get { return Blank(48, 48); } }
        internal static Bitmap progress_ani10 { get { return Blank(48, 48); } }
        internal static Bitmap progressbtn01 { get { return Blank(10, 10); } }
        internal static Bitmap progressbtn02 { get { return Blank(10, 10); } }
        internal static Bitmap progressbtn03 { get { return Blank(10, 10); } }
        internal static Bitmap progressbtn05 { get { return Blank(10, 10); } }
        internal static Bitmap propaty01 { get { return Blank(32, 32); } }
        internal static Bitmap propaty02 { get { return Blank(32, 32); } }
        internal static Bitmap propaty03 { get { return Blank(32, 32); } }
        internal static Bitmap propaty05 { get { return Blank(32, 32); } }
        internal static Bitmap relib_01 { get { return Blank(32, 32); } }
        internal static Bitmap relib_02 { get { return Blank(32, 32); } }
        internal static Bitmap relib_03 { get { return Blank(32, 32); } }
        internal static Bitmap relib_05 { get { return Blank(32, 32); } }
        internal static Bitmap rew_01 { get { return Blank(32, 32); } }
        internal static Bitmap rew_02 { get { return Blank(32, 32); } }
        internal static Bitmap rew_04 { get { return Blank(32, 32); } }
        /// <summary>
        /// sabi_start is 8x8. AppPlayerControlPanel uses it as the icon of a 28x28 button.
        /// </summary>
        internal static Bitmap sabi_plogles { get { return Blank(8, 8); } }
        internal static Bitmap sabi_start { get { return Blank(8, 8); } }
        internal static Bitmap sar_album { get { return Blank(16, 16); } }
        internal static Bitmap sar_all { get { return Blank(16, 16); } }
        internal static Bitmap sar_artist { get { return Blank(16, 16); } }
        internal static Bitmap sar_favorite { get { return Blank(16, 16); } }
        internal static Bitmap sar_genre { get { return Blank(16, 16); } }
        internal static Bitmap sar_title { get { return Blank(16, 16); } }
        internal static Bitmap sar_year { get { return Blank(16, 16); } }
        /// <summary>
        /// send_backg01 is the icon AppFileListBrowsePanel gives its 22-pixel-wide background
        /// analysis settings button.
        /// </summary>
        internal static Bitmap send_backg01 { get { return Blank(16, 16); } }
        internal static Bitmap send_backg02 { get { return Blank(16, 16); } }
        internal static Bitmap send_backg03 { get { return Blank(16, 16); } }
        internal static Bitmap Shadow_bottom { get { return Blank(16, 4); } }
        internal static Bitmap Shadow_Left { get { return Blank(1, 16); } }
        internal static Bitmap Shadow_Right { get { return Blank(3, 16); } }
        internal static Bitmap TargetIcon_SD1 { get { return Blank(32, 32); } }
        internal static Bitmap transmit01 { get { return Blank(48, 48); } }
        internal static Bitmap transmit02 { get { return Blank(48, 48); } }
        internal static Bitmap transmit03 { get { return Blank(48, 48); } }
        internal static Bitmap transmit05 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_01 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_02 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_03 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_04 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_05 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_06 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_07 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_08 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_09 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_10 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_11 { get { return Blank(48, 48); } }
        internal static Bitmap transmit_ani_12 { get { return Blank(48, 48); } }
        internal static Bitmap unknown_device { get { return Blank(32, 32); } }
        internal static Bitmap VictorLogo { get { return Blank(120, 40); } }
        /// <summary>
        /// The volbtn images are 10x10, the same height as the 80x10 volume bar images below.
        /// AppPlayerControlPanel assigns volbtn01, 02, 03 and 05 and both bar images to its volume
        /// control.
        /// </summary>
        internal static Bitmap volbtn01 { get { return Blank(10, 10); } }
        internal static Bitmap volbtn02 { get { return Blank(10, 10); } }
        internal static Bitmap volbtn03 { get { return Blank(10, 10); } }
        internal static Bitmap volbtn05 { get { return Blank(10, 10); } }
        internal static Bitmap VolumeBarImage { get { return Blank(80, 10); } }
        internal static Bitmap VolumeBarMuteImage { get { return Blank(80, 10); } }
        internal static Bitmap zalnodor_rogo { get { return Blank(120, 40); } }
    }
}
