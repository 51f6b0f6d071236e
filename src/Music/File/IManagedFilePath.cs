namespace Zalnodor.Music.File
{
    /// <summary>
    /// ドライブ文字によらないパス(ボリュームシリアルとそのボリューム上のパス)。
    /// ToString は保存用の形式を返します。実際のパスは ManagedPathContext.GetRealPath で得ます。
    /// </summary>
    public interface IManagedFilePath
    {
        /// <summary>
        /// パスのあるボリュームのシリアル番号
        /// </summary>
        uint VolumeSerial { get; }
    }
}
