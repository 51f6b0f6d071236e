// Stand-in for the QuickTime Media Layer native calls (QTMLClient: QTML/Movie Toolbox, CoreFoundation
// strings, movie audio extraction). QuickTime does not exist on this machine, so InitializeQTML
// reports failure and QTMLWrapper stays uninitialized (M4AWorking is then not available); the other
// calls report an error status.
using System;

namespace Zalnodor.Music.File.QTML
{
    public static class QTMLClient
    {
        const short ERR = -1;

        public enum CFStringBuiltInEncodings : uint { kCFStringEncodingUTF8 = 0x08000100 }
        public enum QTPathStyle { kQTNativeDefaultPathStyle = -1 }
        public enum QTMovieFlags { newMovieActive = 1 }

        public static class AudioFormatFlags
        {
            public const uint kLinearPCMFormatFlagIsSigned = 1 << 2;
            public const uint kLinearPCMFormatFlagIsPacked = 1 << 3;
        }

        public static class MovieAudioExtractionFillBufferFlags
        {
            public const uint kQTMovieAudioExtractionComplete = 1;
        }

        public static class Utility
        {
            public static uint FOUR_CHAR_CODE(string code)
            {
                return ((uint)code[0] << 24) | ((uint)code[1] << 16) | ((uint)code[2] << 8) | code[3];
            }
        }

        public struct AudioStreamBasicDescription
        {
            public double mSampleRate;
            public uint mFormatID;
            public uint mFormatFlags;
            public uint mBytesPerPacket;
            public uint mFramesPerPacket;
            public uint mBytesPerFrame;
            public uint mChannelsPerFrame;
            public uint mBitsPerChannel;
            public uint mReserved;
        }

        public struct wide { public uint lo; public int hi; }

        public struct TimeRecord
        {
            public wide mValue;
            public int mTimeScale;
            public IntPtr mTimeBase;
        }

        public struct AudioBuffer
        {
            public uint mNumberChannels;
            public uint mDataByteSize;
            public IntPtr mData;
        }

        public struct AudioBufferList
        {
            public uint mNumberBuffers;
            public AudioBuffer[] mBuffers;
        }

        public static short InitializeQTML(int flag) { return ERR; }
        public static short EnterMovies() { return ERR; }
        public static void ExitMovies() { }
        public static void TerminateQTML() { }
        public static short EnterMoviesOnThread(int flags) { return ERR; }
        public static void ExitMoviesOnThread() { }

        public static int QTGetCFConstant(string name) { return 0; }
        /// <summary>
        /// CFStringCreateWithCString gives a null handle for any input here, where CoreFoundation
        /// returns a new string that the caller later releases with CFRelease; CFRelease here
        /// ignores its argument.
        /// </summary>
        public static IntPtr CFStringCreateWithCString(int alloc, byte[] cStr, CFStringBuiltInEncodings encoding) { return IntPtr.Zero; }
        public static void CFRelease(IntPtr cf) { }
        public static int QTNewDataReferenceFromFullPathCFString(IntPtr path, QTPathStyle style, int flags, out IntPtr dataRef, out int dataRefType)
        {
            dataRef = IntPtr.Zero;
            dataRefType = 0;
            return ERR;
        }
        public static void DisposeHandle(IntPtr h) { }
        public static short NewMovieFromDataRef(out IntPtr movie, QTMovieFlags flags, out short id, IntPtr dataRef, int dataRefType)
        {
            movie = IntPtr.Zero;
            id = 0;
            return ERR;
        }
        public static int GetMovieTimeScale(IntPtr movie) { return 0; }
        public static void DisposeMovie(IntPtr movie) { }

        public static int MovieAudioExtractionBegin(IntPtr movie, int flags, out IntPtr session)
        {
            session = IntPtr.Zero;
            return ERR;
        }
        public static int MovieAudioExtractionGetProperty(IntPtr session, uint inPropClass, uint inPropID, uint inPropValueSize, ref AudioStreamBasicDescription outPropValueAddress, int outPropValueSizeUsed) { return ERR; }
        public static int MovieAudioExtractionSetProperty(IntPtr session, uint inPropClass, uint inPropID, uint inPropValueSize, ref AudioStreamBasicDescription inPropValueAddress) { return ERR; }
        public static int MovieAudioExtractionSetProperty(IntPtr session, uint inPropClass, uint inPropID, uint inPropValueSize, ref TimeRecord inPropValueAddress) { return ERR; }
        public static int MovieAudioExtractionFillBuffer(IntPtr session, ref uint ioNumFrames, ref AudioBufferList ioData, out uint outFlags)
        {
            // Here the extraction is reported complete in outFlags while no frames are written and
            // ioNumFrames and ioData are left as passed, whereas QuickTime fills the buffers and
            // sets this flag only once the movie's audio has run out.
            outFlags = MovieAudioExtractionFillBufferFlags.kQTMovieAudioExtractionComplete;
            return ERR;
        }
        public static int MovieAudioExtractionEnd(IntPtr session) { return 0; }
    }
}
