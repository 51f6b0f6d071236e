// Stand-in for the SounDecoder library (SoundDecoder / NativeFlacDecoder) that NativeFlacStream reads:
// it hands the decoding on to libFLAC's stream decoder (Debian libflac12) and gives interleaved
// little-endian PCM; Length and Position are in sample frames.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SounDecoder
{
    public class SoundFormat
    {
        public int SampleRate;
        public int Channels;
        public int BitsPerSample;
    }

    public abstract class SoundDecoder : IDisposable
    {
        public SoundFormat Format = new SoundFormat();
        public abstract void Open();
        public abstract long Length { get; }
        public abstract long Position { get; set; }
        public abstract int Read(byte[] buffer, int offset, int count);
        public abstract void Dispose();
    }

    public class NativeFlacDecoder : SoundDecoder
    {
        const string DLL = "libFLAC.so.12";
        delegate int ReadCb(IntPtr d, IntPtr buffer, ref UIntPtr bytes, IntPtr c);
        delegate int SeekCb(IntPtr d, ulong offset, IntPtr c);
        delegate int TellCb(IntPtr d, out ulong offset, IntPtr c);
        delegate int EofCb(IntPtr d, IntPtr c);
        delegate int WriteCb(IntPtr d, IntPtr frame, IntPtr buffer, IntPtr c);
        delegate void MetaCb(IntPtr d, IntPtr metadata, IntPtr c);
        delegate void ErrorCb(IntPtr d, int status, IntPtr c);

        [DllImport(DLL)] static extern IntPtr FLAC__stream_decoder_new();
        [DllImport(DLL)] static extern void FLAC__stream_decoder_delete(IntPtr d);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_init_stream(IntPtr d, ReadCb read, SeekCb seek, TellCb tell, TellCb length, EofCb eof, WriteCb write, MetaCb meta, ErrorCb error, IntPtr c);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_finish(IntPtr d);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_process_until_end_of_metadata(IntPtr d);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_process_single(IntPtr d);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_get_state(IntPtr d);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_seek_absolute(IntPtr d, ulong sample);
        [DllImport(DLL)] static extern int FLAC__stream_decoder_flush(IntPtr d);

        const int STATE_END_OF_STREAM = 4;
        const int STATE_SEEK_ERROR = 6;

        readonly Stream _stream;
        readonly ReadCb _read;
        readonly SeekCb _seek;
        readonly TellCb _tell, _length;
        readonly EofCb _eof;
        readonly WriteCb _write;
        readonly MetaCb _meta;
        readonly ErrorCb _error;
        IntPtr _decoder;
        long _totalFrames;
        long _position;
        byte[] _pcm = new byte[0];
        int _pcmOffset;

        public NativeFlacDecoder(Stream stream)
        {
            _stream = stream;
            _read = onRead;
            _seek = (d, o, c) => { _stream.Position = (long)o; return 0; };
            _tell = (IntPtr d, out ulong o, IntPtr c) => { o = (ulong)_stream.Position; return 0; };
            _length = (IntPtr d, out ulong o, IntPtr c) => { o = (ulong)_stream.Length; return 0; };
            _eof = (d, c) => _stream.Position >= _stream.Length ? 1 : 0;
            _write = onWrite;
            _meta = onMetadata;
            _error = (d, s, c) => { };
        }

        public override void Open()
        {
            _decoder = FLAC__stream_decoder_new();
            if (_decoder == IntPtr.Zero) throw new OutOfMemoryException("FLAC__stream_decoder_new");
            if (FLAC__stream_decoder_init_stream(_decoder, _read, _seek, _tell, _length, _eof, _write, _meta, _error, IntPtr.Zero) != 0
                || FLAC__stream_decoder_process_until_end_of_metadata(_decoder) == 0)
            {
                throw new InvalidDataException("FLAC__stream_decoder_init_stream");
            }
        }

        public override long Length { get { return _totalFrames; } }

        public override long Position
        {
            get { return _position; }
            set
            {
                _pcm = new byte[0];
                _pcmOffset = 0;
                if (FLAC__stream_decoder_seek_absolute(_decoder, (ulong)value) == 0)
                {
                    if (FLAC__stream_decoder_get_state(_decoder) == STATE_SEEK_ERROR) FLAC__stream_decoder_flush(_decoder);
                    throw new IOException("FLAC__stream_decoder_seek_absolute");
                }
                _position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int frameBytes = Format.Channels * Format.BitsPerSample / 8;
            int done = 0;
            while (done < count)
            {
                if (_pcmOffset >= _pcm.Length)
                {
                    if (FLAC__stream_decoder_get_state(_decoder) == STATE_END_OF_STREAM
                        || FLAC__stream_decoder_process_single(_decoder) == 0) break;
                    continue;
                }
                int n = Math.Min(count - done, _pcm.Length - _pcmOffset);
                Buffer.BlockCopy(_pcm, _pcmOffset, buffer, offset + done, n);
                _pcmOffset += n;
                done += n;
            }
            _position += done / frameBytes;
            return done;
        }

        public override void Dispose()
        {
            if (_decoder != IntPtr.Zero)
            {
                FLAC__stream_decoder_finish(_decoder);
                FLAC__stream_decoder_delete(_decoder);
                _decoder = IntPtr.Zero;
            }
            _stream.Dispose();
        }

        int onRead(IntPtr d, IntPtr buffer, ref UIntPtr bytes, IntPtr c)
        {
            byte[] tmp = new byte[(int)bytes.ToUInt64()];
            int n = _stream.Read(tmp, 0, tmp.Length);
            Marshal.Copy(tmp, 0, buffer, n);
            bytes = (UIntPtr)(uint)n;
            return n == 0 ? 1 : 0;
        }

        void onMetadata(IntPtr d, IntPtr metadata, IntPtr c)
        {
            // STREAMINFO: sample_rate, channels, bits_per_sample, total_samples (64bit layout)
            if (Marshal.ReadInt32(metadata) != 0) return;
            Format.SampleRate = Marshal.ReadInt32(metadata, 32);
            Format.Channels = Marshal.ReadInt32(metadata, 36);
            Format.BitsPerSample = Marshal.ReadInt32(metadata, 40);
            _totalFrames = Marshal.ReadInt64(metadata, 48);
        }

        int onWrite(IntPtr d, IntPtr frame, IntPtr buffer, IntPtr c)
        {
            // FLAC__FrameHeader: blocksize, sample_rate, channels, channel_assignment, bits_per_sample
            int blocksize = Marshal.ReadInt32(frame, 0);
            int channels = Marshal.ReadInt32(frame, 8);
            int bytesPerSample = Format.BitsPerSample / 8;
            byte[] pcm = new byte[blocksize * channels * bytesPerSample];
            int[] samples = new int[blocksize];
            for (int ch = 0; ch < channels; ch++)
            {
                Marshal.Copy(Marshal.ReadIntPtr(buffer, ch * IntPtr.Size), samples, 0, blocksize);
                for (int i = 0; i < blocksize; i++)
                {
                    int p = (i * channels + ch) * bytesPerSample;
                    for (int b = 0; b < bytesPerSample; b++) pcm[p + b] = (byte)(samples[i] >> (8 * b));
                }
            }
            _pcm = pcm;
            _pcmOffset = 0;
            return 0;
        }
    }
}
