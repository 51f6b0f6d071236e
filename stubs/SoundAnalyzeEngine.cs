// Stand-in for the outside song analysis engine that SongAnalyze calls (the mood category and climax
// ("sabi") analysis). No served package does this work. This plain stand-in decodes the file's PCM
// (WAV read directly, FLAC through libFLAC by way of SounDecoder.NativeFlacDecoder, MP3 through the
// NLayer package) and measures it: the loudest stretch is the climax, and the category comes from the
// overall loudness and a tempo estimate. Files it cannot decode (other formats, broken files) give a
// failure result.
using System;
using System.IO;
using NLayer;
using SounDecoder;
using Zalnodor.Utility;

namespace SoundAnalyzeEngine
{
    public static class SoundAnalyzer
    {
        /// <summary>Envelope block length (ms).</summary>
        private const int BlockMs = 10;

        /// <summary>
        /// Analyses one file. progress gets (percent, 100) and returns false to cancel.
        /// Returns false when the file cannot be decoded or the caller cancelled.
        /// </summary>
        public static bool Analyze(string path, FunctionDelegate<bool, int, int> progress, out int category, out int climaxSeconds)
        {
            category = 0;
            climaxSeconds = 0;
            float[] envelope;
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] magic = new byte[4];
                if (stream.Read(magic, 0, 4) == 4 && magic[0] == 'f' && magic[1] == 'L' && magic[2] == 'a' && magic[3] == 'C')
                {
                    stream.Position = 0;
                    using (NativeFlacDecoder decoder = new NativeFlacDecoder(stream))
                    {
                        decoder.Open();
                        SoundFormat format = decoder.Format;
                        if (format.Channels == 0 || format.BitsPerSample % 8 != 0 || format.BitsPerSample == 0 || format.SampleRate == 0)
                        {
                            return false;
                        }
                        envelope = ReadEnvelope(decoder.Read, decoder.Length, format.Channels, format.SampleRate, format.BitsPerSample / 8, false, progress);
                    }
                }
                else if ((magic[0] == 'I' && magic[1] == 'D' && magic[2] == '3') || (magic[0] == 0xFF && (magic[1] & 0xE0) == 0xE0))
                {
                    stream.Position = 0;
                    using (MpegFile decoder = new MpegFile(stream))
                    {
                        // ReadSamples(byte[]) gives 32-bit float samples; Length counts their bytes.
                        envelope = ReadEnvelope(decoder.ReadSamples, decoder.Length / (decoder.Channels * 4), decoder.Channels, decoder.SampleRate, 4, true, progress);
                    }
                }
                else
                {
                    stream.Position = 0;
                    envelope = ReadWaveEnvelope(stream, progress);
                }
            }
            if (envelope == null || envelope.Length == 0)
            {
                return false;
            }

            // Climax: the start of the loudest stretch (a quarter of the song, 15 s at most).
            int window = Math.Max(1, Math.Min(envelope.Length / 4, 15000 / BlockMs));
            double sum = 0, best = -1, total = 0;
            int bestStart = 0;
            for (int i = 0; i < envelope.Length; i++)
            {
                double power = envelope[i] * envelope[i];
                total += power;
                sum += power;
                if (i >= window)
                {
                    sum -= envelope[i - window] * envelope[i - window];
                }
                if (i >= window - 1 && sum > best)
                {
                    best = sum;
                    bestStart = i - window + 1;
                }
            }
            climaxSeconds = bestStart * BlockMs / 1000;

            // Loudness: RMS in dBFS mapped from -50..-6 dB to 0..1.
            double db = 10 * Math.Log10(Math.Max(total / envelope.Length, 1e-12));
            double loudness = Math.Max(0, Math.Min(1, (db + 50) / 44));

            // Tempo: the strongest autocorrelation lag of the onsets (rises above a tenth of the mean
            // level) between 180 and 60 BPM, mapped to 0..1. No onsets give 0.
            double mean = 0;
            foreach (float level in envelope)
            {
                mean += level;
            }
            mean /= envelope.Length;
            double[] onset = new double[envelope.Length];
            for (int i = 1; i < envelope.Length; i++)
            {
                double rise = envelope[i] - envelope[i - 1];
                onset[i] = (rise > mean / 10) ? rise : 0;
            }
            double tempo = 0;
            double bestCorr = 0;
            for (int lag = 60000 / 180 / BlockMs; lag <= 60000 / 60 / BlockMs; lag++)
            {
                double corr = 0;
                for (int i = lag; i < envelope.Length; i++)
                {
                    corr += onset[i] * onset[i - lag];
                }
                if (corr > bestCorr)
                {
                    bestCorr = corr;
                    tempo = (60000.0 / (lag * BlockMs) - 60) / 120;
                }
            }

            category = 1 + (int)Math.Round(12 * (0.7 * loudness + 0.3 * tempo));
            return true;
        }

        /// <summary>
        /// Reads a RIFF/WAVE PCM stream (8/16/24/32-bit integer or 32-bit float) into an RMS envelope
        /// of BlockMs blocks, channels mixed. Null when the stream is not such a file or on cancel.
        /// </summary>
        private static float[] ReadWaveEnvelope(Stream stream, FunctionDelegate<bool, int, int> progress)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (stream.Length < 12 || new string(reader.ReadChars(4)) != "RIFF")
            {
                return null;
            }
            reader.ReadInt32();
            if (new string(reader.ReadChars(4)) != "WAVE")
            {
                return null;
            }

            int format = 0, channels = 0, rate = 0, bits = 0;
            while (stream.Position + 8 <= stream.Length)
            {
                string id = new string(reader.ReadChars(4));
                long size = reader.ReadUInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "fmt ")
                {
                    format = reader.ReadUInt16();
                    channels = reader.ReadUInt16();
                    rate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadUInt16();
                    bits = reader.ReadUInt16();
                    if (format == 0xFFFE && size >= 26)
                    {
                        reader.ReadInt32();
                        reader.ReadInt32();
                        format = reader.ReadUInt16();
                    }
                }
                else if (id == "data")
                {
                    bool isFloat = format == 3 && bits == 32;
                    if (!(format == 1 || isFloat) || channels == 0 || rate == 0 || bits % 8 != 0 || bits == 0 || bits > 32)
                    {
                        return null;
                    }
                    long frames = Math.Min(size, stream.Length - stream.Position) / (channels * bits / 8);
                    return ReadEnvelope(stream.Read, frames, channels, rate, bits / 8, isFloat, progress);
                }
                stream.Position = next;
            }
            return null;
        }

        /// <summary>
        /// Reads frames of interleaved little-endian PCM through read into an RMS envelope of BlockMs blocks.
        /// </summary>
        private static float[] ReadEnvelope(Func<byte[], int, int, int> read, long frames, int channels, int rate, int bytes, bool isFloat, FunctionDelegate<bool, int, int> progress)
        {
            int frameSize = channels * bytes;
            int blockFrames = Math.Max(1, rate * BlockMs / 1000);
            float[] envelope = new float[frames / blockFrames];
            byte[] buffer = new byte[blockFrames * frameSize];
            int lastPercent = -1;
            for (int block = 0; block < envelope.Length; block++)
            {
                int filled = 0;
                for (int n = 1; filled < buffer.Length && n > 0; filled += n)
                {
                    n = read(buffer, filled, buffer.Length - filled);
                }
                if (filled < buffer.Length)
                {
                    Array.Resize(ref envelope, block);
                    break;
                }
                double power = 0;
                for (int f = 0; f < blockFrames; f++)
                {
                    double mono = 0;
                    for (int c = 0; c < channels; c++)
                    {
                        mono += Sample(buffer, (f * channels + c) * bytes, bytes, isFloat);
                    }
                    mono /= channels;
                    power += mono * mono;
                }
                envelope[block] = (float)Math.Sqrt(power / blockFrames);

                int percent = (int)((block + 1) * 100L / envelope.Length);
                if (percent != lastPercent)
                {
                    lastPercent = percent;
                    if (progress != null && !progress(percent, 100))
                    {
                        return null;
                    }
                }
            }
            return envelope;
        }

        /// <summary>One sample scaled to -1..1.</summary>
        private static double Sample(byte[] buffer, int offset, int bytes, bool isFloat)
        {
            if (isFloat)
            {
                return BitConverter.ToSingle(buffer, offset);
            }
            if (bytes == 1)
            {
                return (buffer[offset] - 128) / 128.0;
            }
            int value = 0;
            for (int i = 0; i < bytes; i++)
            {
                value |= buffer[offset + i] << (8 * (4 - bytes + i));
            }
            return value / 2147483648.0;
        }
    }
}
