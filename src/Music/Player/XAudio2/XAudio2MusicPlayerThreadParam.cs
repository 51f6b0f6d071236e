/*
 * Bundles one ManualResetEvent, an array of auto-reset events, many ThreadSharedData holders and a
 * ThreadSharedQueue of PCM_DATA_INFO into one object with public fields and no methods. Apart from
 * the event array, every field starts null, so whoever creates the object must assign them before
 * use.
 */
using System.Threading;
using Zalnodor.Music.Types;
using Zalnodor.Music.Player.XAudio2;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player.XAudio2
{
    /// <summary>
    /// Create XAudio2MusicPlayer Thread with parameters
    /// </summary>	
    class XAudio2MusicPlayerThreadParam
    {
        /// <summary>
        /// The array has four slots, each null until an AutoResetEvent is stored in it; creating
        /// the array makes no events.
        /// </summary>
        public AutoResetEvent[] eventList = new AutoResetEvent[4];
        public ManualResetEvent critial;

        public ThreadSharedData<PLAY_STATUS> playOperation;
        public ThreadSharedData<bool> muteOperation;
        public ThreadSharedData<SABI_INFO> sabiInfo;
        public ThreadSharedData<uint> volume;
        public ThreadSharedData<uint> position;
        public ThreadSharedData<PLAY_INFO> playingInfo;
        public ThreadSharedData<uint> decodePosition;
        public ThreadSharedData<ISongFile> fileInfoToPlayer;
        public ThreadSharedData<ISongFile> fileInfoToDecoder;
        public ThreadSharedData<PREPARATION_INFO> preparationNotify;
        public ThreadSharedData<bool> bufferOutputNotify;
        public ThreadSharedQueue<PCM_DATA_INFO> pcmDataQueue;
        public ThreadSharedData<bool> fatalErrorNotify;
        public ThreadSharedData<bool> xaudio2ErrorNotify;
    }
}
