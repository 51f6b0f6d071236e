/*
 * Provides WMA profile GUIDs and a serializable writer configuration that stores the encoder
 * profile as its ProfileData string. Profile rebuilds an IWMProfile from that string through the
 * profile manager on each read.
 */
using System;
using System.Runtime.Serialization;

using WaveLib;

namespace Yeti.WMFSdk
{
	/// <summary>
	/// WindowsMedia Audio Profile
	/// </summary>
	public class WMProfileIds
	{
		/// <summary>
		/// Each getter builds a new Guid from a fixed string.
		/// </summary>
		public static Guid WMProfile_V70_64Audio
		{
			get
			{
				return new Guid( "B29CFFC6-F131-41db-B5E8-99D8B0B945F4" );
			}
		}

		public static Guid WMProfile_V70_96Audio
		{
			get
			{
				return new Guid( "A9D4B819-16CC-4a59-9F37-693DBB0302D6" );
			}
		}

		public static Guid WMProfile_V70_128Audio
		{
			get
			{
				return new Guid( "C64CF5DA-DF45-40d3-8027-DE698D68DC66" );
			}
		}

		public static Guid WMProfile_V80_32StereoAudio
		{
			get
			{
				return new Guid( "60907F9F-B352-47e5-B210-0EF1F47E9F9D" );
			}
		}

		public static Guid WMProfile_V80_48StereoAudio
		{
			get
			{
				return new Guid( "5EE06BE5-492B-480a-8A8F-12F373ECF9D4" );
			}
		}

		public static Guid WMProfile_V80_96StereoAudio
		{
			get
			{
				return new Guid( "1FC81930-61F2-436f-9D33-349F2A1C0F10" );
			}
		}

		public static Guid WMProfile_V80_128StereoAudio
		{
			get
			{
				return new Guid( "407B9450-8BDC-4ee5-88B8-6F527BD941F2" );
			}
		}
	}

	/// <summary>
	/// WmaWriter 初期化情報
	/// </summary>
	[Serializable]
	public class WmaWriterConfig : Yeti.MMedia.AudioWriterConfig
	{
		/// <summary>
		/// Deserialization reads the string under the same VALUE_NAME key that GetObjectData
		/// writes.
		/// </summary>
		protected WmaWriterConfig( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			m_ProfileData = info.GetString( VALUE_NAME );
		}

		public WmaWriterConfig( WaveFormat format, IWMProfile profile )
			: base( format )
		{
			// The profile is converted to its data string once, so later changes to the passed
			// profile object do not affect this configuration.
			WMProfile wmp = new WMProfile( profile );
			m_ProfileData = wmp.ProfileData;
		}

		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData( info, context );
			info.AddValue( VALUE_NAME, m_ProfileData );
		}

		[System.ComponentModel.Browsable( false )]
		public IWMProfile Profile
		{
			get
			{
				IWMProfile profile;
				// Each read loads a new profile object from the stored string rather than
				// returning a cached one.
				WM.ProfileManager.LoadProfileByData( m_ProfileData, out profile );
				return profile;
			}
		}

		protected const string VALUE_NAME = "ProfileData";
		protected string m_ProfileData;
	}
}
