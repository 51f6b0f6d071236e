/*
 * Immutable event data for a playback stop, holding the stop state and an untyped user object,
 * forwarded unchanged by MusicPlayer.
 */
using System;

namespace Zalnodor.Music.Player
{
    public class StopMusicPlaybackEventArgs:EventArgs
    {
        public readonly PlaybackStopState State;
        public readonly object UserData;
        public StopMusicPlaybackEventArgs(PlaybackStopState state, object userData)
        {
            this.State = state;
            this.UserData = userData;
        }
    }
}
