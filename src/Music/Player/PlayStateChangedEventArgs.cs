/*
 * Immutable event data that MusicPlayer.PlayStateChange raises with the new play state and the
 * library type it reports.
 */
using System;

namespace Zalnodor.Music.Player
{
    public class PlayStateChangedEventArgs:EventArgs
    {
        public readonly PlayState State;
        public readonly MusicLibraryType LibraryType;
        public PlayStateChangedEventArgs(PlayState state, MusicLibraryType type)
        {
            this.State = state;
            this.LibraryType = type;
        }
    }
}
