/*
 * Holds a drive-independent path as one string: an eight-hex-digit volume serial followed by the
 * path on that volume, split once at construction. The whole string serves as both ToString and
 * UniqueID, so two paths are the same song only when their text matches exactly.
 */
using System.Globalization;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// 保存用の形式のパス: ボリュームシリアル(16 進 8 桁)とそのボリューム上のパス。
    /// 例: "1A2B3C4D\Music\Artist\"。フォルダは区切り文字で終わり、ファイル名をそのまま続けられます。
    /// </summary>
    public class ManagedFilePath : IManagedFilePath
    {
        private readonly string _managedPath;
        private readonly uint _volumeSerial;
        private readonly string _pathOnVolume;

        /// <summary>
        /// 保存用の形式から作ります。形式に合わなければ VolumeSerial は 0(使えないパス)です。
        /// </summary>
        public ManagedFilePath(string managedPath)
        {
            _managedPath = managedPath;
            _pathOnVolume = managedPath;
            // Parses the first eight characters as hex; if that fails, _volumeSerial stays 0 and
            // the whole string is the path on the volume. For example, "1A2B3C4D\Music\a.mp3"
            // gives serial 0x1A2B3C4D and path "\Music\a.mp3".
            if (managedPath.Length >= 8 &&
                uint.TryParse(managedPath.Substring(0, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _volumeSerial))
            {
                _pathOnVolume = managedPath.Substring(8);
            }
        }

        /// <summary>
        /// The serial is formatted as eight upper-case hex digits so the public constructor parses
        /// it back, and serial 0 becomes "00000000" followed by the path.
        /// </summary>
        internal ManagedFilePath(uint volumeSerial, string pathOnVolume)
            : this(volumeSerial.ToString("X8") + pathOnVolume)
        {
        }

        public uint VolumeSerial
        {
            get { return _volumeSerial; }
        }

        /// <summary>
        /// ボリュームのルートからのパス
        /// </summary>
        internal string PathOnVolume
        {
            get { return _pathOnVolume; }
        }

        /// <summary>
        /// ドライブ文字によらない一意な ID(曲の SONG_ID)
        /// </summary>
        public string UniqueID
        {
            get { return _managedPath; }
        }

        public override string ToString()
        {
            return _managedPath;
        }
    }
}
