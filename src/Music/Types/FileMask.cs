/*
 * Flag bits for file types, which can be combined with OR; All sets all eight type bits.
 */
using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 対象とするファイルの種類のマスクビット
    /// </summary>
    [Flags]
    public enum FileMask
    {
        None = 0,
        MP3 = 0x01,
        WMA = 0x02,
        WAV = 0x04,
        M4A = 0x08,
        MP4 = 0x10,
        WMV = 0x20,
        AVI = 0x40,
        FLAC = 0x80,
        All = MP3 | WMA | WAV | M4A | MP4 | WMV | AVI | FLAC
    }
}
