// Stand-in for XAudio2 (the IXAudio2 COM engine created through XAudio2Importer, and its source
// voice). No sound: a source voice consumes the PCM buffers submitted to it at the real sample rate
// (a clock), so SamplesPlayed and BuffersQueued move as on a device; the volume is ignored.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Zalnodor.Music.Player.XAudio2
{
    public interface IXAudio2
    {
        IXAudio2SourceVoice CreateSourceVoice(int sampleRate, int channels, int bitsPerSample);
    }

    public interface IXAudio2SourceVoice
    {
        void Start();
        void Stop();
        void SetVolume(float volume);
        void SubmitSourceBuffer(byte[] audioData, int audioBytes);
        void FlushSourceBuffers();
        /// Samples played and buffers not yet played.
        void GetState(out ulong samplesPlayed, out int buffersQueued);
        void DestroyVoice();
    }

    public class XAudio2Importer : IXAudio2
    {
        public IXAudio2SourceVoice CreateSourceVoice(int sampleRate, int channels, int bitsPerSample)
        {
            return new SourceVoice(sampleRate, channels * bitsPerSample / 8);
        }

        class SourceVoice : IXAudio2SourceVoice
        {
            readonly int _rate, _blockAlign;
            readonly Stopwatch _watch = new Stopwatch();
            readonly Queue<ulong> _bufferEnds = new Queue<ulong>();
            ulong _played, _queuedEnd;

            public SourceVoice(int rate, int blockAlign) { _rate = rate; _blockAlign = blockAlign; }

            ulong played()
            {
                lock (this)
                {
                    ulong p = _played + (ulong)(_watch.Elapsed.TotalSeconds * _rate);
                    return p < _queuedEnd ? p : _queuedEnd;
                }
            }

            public void Start() { _watch.Start(); }
            public void Stop() { lock (this) { _played = played(); _watch.Reset(); } }
            public void SetVolume(float volume) { }

            public void SubmitSourceBuffer(byte[] audioData, int audioBytes)
            {
                lock (this)
                {
                    // A buffer added after all were played starts the clock from there.
                    if (played() >= _queuedEnd && _watch.IsRunning) { _played = _queuedEnd; _watch.Restart(); }
                    _queuedEnd += (ulong)(audioBytes / _blockAlign);
                    _bufferEnds.Enqueue(_queuedEnd);
                }
            }

            public void FlushSourceBuffers()
            {
                lock (this)
                {
                    _played = _queuedEnd = played();
                    if (_watch.IsRunning) _watch.Restart(); else _watch.Reset();
                    _bufferEnds.Clear();
                }
            }

            public void GetState(out ulong samplesPlayed, out int buffersQueued)
            {
                lock (this)
                {
                    samplesPlayed = played();
                    while (_bufferEnds.Count > 0 && _bufferEnds.Peek() <= samplesPlayed) _bufferEnds.Dequeue();
                    buffersQueued = _bufferEnds.Count;
                }
            }

            public void DestroyVoice() { Stop(); }
        }
    }
}
