/*
 * Decodes an audio file into raw signed, packed PCM chunks through the QuickTime Media Layer. The
 * static initialize and terminate pair sets a shared flag that Extract checks, so
 * InitializeQuickTime must succeed before any extraction and TerminateQuickTime should follow the
 * last one. Extract opens the file as a movie and starts an extraction session. It reads the
 * source format, overrides the rate, bit depth and channel count, and sets the start time to zero.
 * It then yields buffers of up to one second each until QuickTime reports completion, and its
 * finally block releases the buffer, session and movie.
 */
namespace Zalnodor.Music.File.QTML
{
	public class QTMLWrapper
	{
		/// <summary>
		/// Shared by all instances; it becomes true only when both initialization calls return
		/// zero.
		/// </summary>
		private static bool _initialialized = false;

		public QTMLWrapper()
		{
		}

		/// <summary>
		/// Holds the output format Extract last applied; until Extract reaches that step it is a
		/// default-constructed struct.
		/// </summary>
		private QTMLClient.AudioStreamBasicDescription _asbd = new QTMLClient.AudioStreamBasicDescription();
		public QTMLClient.AudioStreamBasicDescription Asbd
		{ 
			get{ return _asbd;}
		}

		public static bool Initialized
		{
			get { return _initialialized;}
		}

		public delegate void QTProgressNotifyCallback(int now);

		#region QuickTime Initialize Methods.

		/// <summary>
		/// Returns false at the first nonzero status and leaves the flag false, so a later
		/// TerminateQuickTime call would then throw.
		/// </summary>
		public static bool InitializeQuickTime()
		{
			short osStatus;

			//	QuickTime initialization
			//		see "QTMLClient_and_QuickTime_For_Windows_Developer_Note.pdf"
			//		see kQTSDK260_Win.dmg
			//			/_Source/Figure7-21.cpp

			osStatus = QTMLClient.InitializeQTML(0);// Initialize the QuickTime Media Layer
			if (0 != osStatus) return false;
			osStatus = QTMLClient.EnterMovies();
			if (0 != osStatus) return false;
			_initialialized = true;
			return true;
		}

		public static void TerminateQuickTime()
		{
			// Tears down in the reverse order of InitializeQuickTime and clears the flag so
			// Extract refuses to run afterwards.
			if (!_initialialized) throw new System.Exception("QuickTime uninitialized.　[TerminateQuickTime]");

			QTMLClient.ExitMovies();
			QTMLClient.TerminateQTML();
			_initialialized = false;
		}

		/// <summary>
		/// Threads other than the one that initialized QuickTime use this pair around their own
		/// movie work.
		/// </summary>
		public static void InitializeThread()
		{
			QTMLClient.EnterMoviesOnThread(0);
		}

		public static void TerminateThread()
		{
			QTMLClient.ExitMoviesOnThread();
		}

		#endregion

		/// <summary>
		/// An iterator, so nothing here runs until the first MoveNext, including the initialization
		/// check. The finally block runs when enumeration ends or the enumerator is disposed, which
		/// foreach does for you.
		/// </summary>
		public System.Collections.Generic.IEnumerable<byte[]> Extract(string inFileName, int prm_fs, int prm_bits, int prm_ch)
		{
			System.IntPtr extractionSessionRef = System.IntPtr.Zero;
			QTMLClient.AudioBufferList abl = new QTMLClient.AudioBufferList();

			System.IntPtr theMovie = System.IntPtr.Zero;
			
			try
			{
				if (!_initialialized) throw new System.ApplicationException("QuickTime uninitialized. [Extractor]");

				int osStatus = 0;

				// Convert the Windows path to a QuickTime data reference handle.

				int cfAllocator = QTMLClient.QTGetCFConstant("kCFAllocatorDefault");

				// The trailing NUL terminates the C string that CFStringCreateWithCString reads.
				byte[] utf8String = System.Text.Encoding.UTF8.GetBytes(inFileName + "\0");

				System.IntPtr cfPath =
					QTMLClient.CFStringCreateWithCString(
					cfAllocator,
					utf8String,
					QTMLClient.CFStringBuiltInEncodings.kCFStringEncodingUTF8);

				if (System.IntPtr.Zero == cfPath)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = CFStringCreateWithCString" + " [cfPath={0}]", cfPath));
				}

				System.IntPtr dataRef;
				int dataRefType;
				osStatus = QTMLClient.QTNewDataReferenceFromFullPathCFString(
					cfPath,
					QTMLClient.QTPathStyle.kQTNativeDefaultPathStyle,
					0,
					out dataRef,
					out dataRefType);

				// CFRelease で cfPath を解放します。
				QTMLClient.CFRelease(cfPath);
				// Cleared right after release so the released handle cannot be used again.
				cfPath = System.IntPtr.Zero;
				if (0 != osStatus)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = QTNewDataReferenceFromFullPathCFString"
						+" [OSStatus={0}]",
						osStatus));
				}


				// QuickTime movie used as data source

				short osErr = 0;
				short resRefNum = -1; // No resource file data for this movie.

				osErr = QTMLClient.NewMovieFromDataRef(
					out theMovie,
					QTMLClient.QTMovieFlags.newMovieActive,
					out resRefNum,
					dataRef,
					dataRefType);
				// The data reference is released as soon as the movie exists, because later steps
				// use only the movie handle.
				if (dataRef != System.IntPtr.Zero) {
					QTMLClient.DisposeHandle(dataRef);
					dataRef = System.IntPtr.Zero;
					}

				osStatus = QTMLClient.MovieAudioExtractionBegin(theMovie, 0, out extractionSessionRef);
				if (0 != osStatus)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = MovieAudioExtractionBegin"
						+" [OSErr={0}]",
						osErr));
				}

				// FOUR_CHAR_CODE packs the four characters into one uint property selector.
				uint propertyClass = QTMLClient.Utility.FOUR_CHAR_CODE("xaud");
				uint PropertyID = QTMLClient.Utility.FOUR_CHAR_CODE("asbd");

				// Retrieve the source audio sample info.
				QTMLClient.AudioStreamBasicDescription asbd = new QTMLClient.AudioStreamBasicDescription();
				osStatus = QTMLClient.MovieAudioExtractionGetProperty(
					extractionSessionRef, 
					propertyClass,
					PropertyID,
					(uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(QTMLClient.AudioStreamBasicDescription)),
					ref asbd, 
					0);
				if (0 != osStatus)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = MovieAudioExtractionGetProperty"
						+" [OSStatus={0}]",
						osStatus));
				}
				// Fields not overwritten here, such as the format ID, keep the source values read
				// above. For example, prm_bits 16 and prm_ch 2 give 4 bytes per frame.
				asbd.mSampleRate = prm_fs;
				asbd.mFormatFlags = QTMLClient.AudioFormatFlags.kLinearPCMFormatFlagIsSigned
					| QTMLClient.AudioFormatFlags.kLinearPCMFormatFlagIsPacked;

				asbd.mBitsPerChannel = (uint)prm_bits;
				asbd.mChannelsPerFrame = (uint)prm_ch;

				int bytesPerFrame = prm_bits * prm_ch / 8;
				// For uncompressed PCM one packet is one frame.
				uint bytesPerPacket = (uint)bytesPerFrame;
				asbd.mBytesPerFrame = (uint)bytesPerFrame;

				asbd.mBytesPerPacket = bytesPerPacket;

				osStatus = QTMLClient.MovieAudioExtractionSetProperty(
					extractionSessionRef,
					propertyClass,
					PropertyID,
					(uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(QTMLClient.AudioStreamBasicDescription)),
					ref asbd);
				_asbd = asbd;
				if (0 != osStatus)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = MovieAudioExtractionSetProperty"
						+" [OSStatus={0}]",
						osStatus));
				}

				// Specify the starting position within the source movie.
				QTMLClient.TimeRecord timeRec = new QTMLClient.TimeRecord();
				// A zero value in the movie's own time scale means extraction starts at the first
				// sample.
				timeRec.mTimeScale = QTMLClient.GetMovieTimeScale(theMovie);
				timeRec.mTimeBase = System.IntPtr.Zero;
				timeRec.mValue.hi = 0;
				timeRec.mValue.lo = 0; // Start at the beginning of the source.
				propertyClass = QTMLClient.Utility.FOUR_CHAR_CODE("xmov");
				PropertyID = QTMLClient.Utility.FOUR_CHAR_CODE("time");
				osStatus = QTMLClient.MovieAudioExtractionSetProperty(
					extractionSessionRef, 
					propertyClass,
					PropertyID,
					(uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(QTMLClient.TimeRecord)),
					ref timeRec);
				if (0 != osStatus)
				{
					throw new System.ApplicationException(
						string.Format("QTMLWrapper : Extractor >> ERROR = MovieAudioExtractionSetProperty"
						+" [OSStatus={0}]",
						osStatus));
				}

				const int uintTime = 1;
				// The buffer holds one second of frames: at 44100 Hz and 4 bytes per frame that is
				// 176400 bytes.
				uint desiredNumFrames = (uint)(asbd.mSampleRate * uintTime);
				uint numFrames = desiredNumFrames;
				uint bufsize = numFrames * asbd.mBytesPerFrame;

				abl.mNumberBuffers = 1;
				abl.mBuffers = new QTMLClient.AudioBuffer[1];
				abl.mBuffers[0].mNumberChannels = asbd.mChannelsPerFrame;
				abl.mBuffers[0].mDataByteSize = bufsize;
				abl.mBuffers[0].mData = System.IntPtr.Zero;
				// The buffer is unmanaged memory, freed only in the finally block.
				abl.mBuffers[0].mData = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)bufsize);

				// The first element is always empty and arrives after all setup, so a caller can
				// read Asbd after one MoveNext and before any audio.
				yield return new byte[0];

				// Loop, extracting one second's worth of samples at a time, until
				// we get to the end of the source.
				uint flags = 0;
				while ((flags & QTMLClient.MovieAudioExtractionFillBufferFlags.kQTMovieAudioExtractionComplete) == 0)
				{
					// Reset on each pass because FillBuffer writes back how many frames it
					// actually produced.
					numFrames = desiredNumFrames;
					osStatus = QTMLClient.MovieAudioExtractionFillBuffer(
						extractionSessionRef, 
						ref numFrames, 
						ref abl, 
						out flags);
					if (0 != osStatus)
					{
						throw new System.ApplicationException(
							string.Format("QTMLWrapper : Extractor >> ERROR = MovieAudioExtractionFillBuffer" + " [OSStatus={0}]",
							osStatus));
					}

					// Copies only the frames returned, so the last chunk may be shorter than a
					// second or even empty.
					uint mngBufSize = numFrames * asbd.mBytesPerFrame;
					byte[] mngData = new byte[mngBufSize];
					System.Runtime.InteropServices.Marshal.Copy(abl.mBuffers[0].mData, mngData, 0, (int)mngBufSize);
					yield return mngData;
				}
			}
			finally
			{
				// Each resource is checked before release, since an exception can leave setup only
				// partly done.
				if (abl.mBuffers != null && 0 < abl.mBuffers.Length && System.IntPtr.Zero != abl.mBuffers[0].mData)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(abl.mBuffers[0].mData);
					abl.mBuffers[0].mData = System.IntPtr.Zero;
				}

				if (System.IntPtr.Zero != extractionSessionRef)
				{
					QTMLClient.MovieAudioExtractionEnd(extractionSessionRef);
				}

				if (theMovie != System.IntPtr.Zero)
				{
					QTMLClient.DisposeMovie(theMovie);
					theMovie = System.IntPtr.Zero;
				}
			}
		}

	}

}
