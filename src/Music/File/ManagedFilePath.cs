namespace Zalnodor.Music.File
{
    /// <summary>
    /// 保存用の形式 (ToString) から戻した管理パス。
    /// </summary>
    public class ManagedFilePath : IManagedFilePath
    {
        private readonly string _managedPath;

        public ManagedFilePath(string managedPath)
        {
            this._managedPath = managedPath;
        }

        /// <summary>先頭の 16 進 8 桁 (ボリュームシリアル)。なければ 0。</summary>
        public uint VolumeSerial
        {
            get
            {
                uint serial;
                if (this._managedPath != null && 8 <= this._managedPath.Length &&
                    uint.TryParse(this._managedPath.Substring(0, 8), System.Globalization.NumberStyles.HexNumber, null, out serial))
                    return serial;
                return 0;
            }
        }

        public override string ToString()
        {
            return this._managedPath;
        }
    }
}
