/*
 * Formats durations, sampling rates, bitrates and date strings for display; the unit labels come
 * from Initialize, so before it is called they format as empty.
 */
using System;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
	public static class MusicFileInfoUtility
	{
		static string _kHzString;
		static string _kbpsString;

		public static void Initialize( string kHz, string kpbps )
		{
			_kHzString = kHz;
			_kbpsString = kpbps;
		}

		public static string ToDurationDisplayString( int duration )
		{
			return StringFunctions.FormatLocalizedDuration( duration );
		}

		public static string ToSamplingRateDisplayString( int samplingRate )
		{
			// Example: 44100 gives "44.100" followed by the kHz label, with three decimals in the
			// current culture.
			return string.Format( "{0:f3} {1}", ( float )samplingRate / 1000f, _kHzString );
		}

		public static string ToBitrateDisplayString( int bitrate )
		{
			// Integer division truncates, so 128000 and 128999 both give "128" followed by the
			// kbps label.
			return string.Format( "{0} {1}", bitrate / 1000, _kbpsString );
		}

		public static string ToDateTimeDiplayString( string dateTime )
		{
			DateTime date = StringFunctions.ParseKMEDateTime( dateTime ).ToLocalTime();
			return date.ToShortDateString() + " " + date.ToShortTimeString();
		}
	}
}
