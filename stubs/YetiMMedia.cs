// Stand-in for the outside audio-writer libraries that Yeti/WMFSdk/WmaWriterConfig.cs builds on: the
// WaveLib wave format, the Yeti.MMedia writer-config base and the Windows Media Format SDK profile
// interfaces (IWMProfile, its manager and wrapper). The SDK's COM profile objects do not exist here; a
// profile is kept as the profile description text that the SDK exchanges, so a config round-trips.
using System;
using System.Runtime.Serialization;

namespace WaveLib
{
    /// <summary>Stand-in: PCM wave format (sample rate, bits per sample, channels).</summary>
    [Serializable]
    public class WaveFormat
    {
        public int nSamplesPerSec;
        public short wBitsPerSample;
        public short nChannels;

        public WaveFormat(int rate, int bits, int channels)
        {
            nSamplesPerSec = rate;
            wBitsPerSample = (short)bits;
            nChannels = (short)channels;
        }
    }
}

namespace Yeti.MMedia
{
    /// <summary>Stand-in: serializable base of the audio writer configurations; holds the wave format.</summary>
    [Serializable]
    public class AudioWriterConfig : ISerializable
    {
        protected WaveLib.WaveFormat m_Format;

        public AudioWriterConfig(WaveLib.WaveFormat format)
        {
            m_Format = format;
        }

        protected AudioWriterConfig(SerializationInfo info, StreamingContext context)
        {
            m_Format = new WaveLib.WaveFormat(info.GetInt32("Format.Rate"), info.GetInt16("Format.Bits"), info.GetInt16("Format.Channels"));
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Format.Rate", m_Format.nSamplesPerSec);
            info.AddValue("Format.Bits", m_Format.wBitsPerSample);
            info.AddValue("Format.Channels", m_Format.nChannels);
        }
    }
}

namespace Yeti.WMFSdk
{
    /// <summary>Stand-in: a Windows Media profile, known here by its description text.</summary>
    public interface IWMProfile
    {
        string ProfileData { get; }
    }

    /// <summary>Stand-in: wrapper that exposes a profile's description text.</summary>
    public class WMProfile
    {
        private readonly IWMProfile m_Profile;

        public WMProfile(IWMProfile profile)
        {
            m_Profile = profile;
        }

        public string ProfileData
        {
            get { return m_Profile.ProfileData; }
        }
    }

    /// <summary>Stand-in: the SDK entry points; the profile manager loads a profile from its text.</summary>
    public static class WM
    {
        public static readonly ProfileManagerStandIn ProfileManager = new ProfileManagerStandIn();

        public class ProfileManagerStandIn
        {
            public void LoadProfileByData(string profileData, out IWMProfile profile)
            {
                profile = new TextProfile(profileData);
            }
        }

        private class TextProfile : IWMProfile
        {
            private readonly string m_Data;

            public TextProfile(string data)
            {
                m_Data = data;
            }

            public string ProfileData
            {
                get { return m_Data; }
            }
        }
    }
}
