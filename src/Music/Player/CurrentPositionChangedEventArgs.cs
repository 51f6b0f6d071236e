/*
 * Immutable event data carrying the playback position and total duration that MusicPlayer forwards
 * from its engines.
 */
using System;

namespace Zalnodor.Music.Player
{
    public class CurrentPositionChangedEventArgs:EventArgs
    {
        public readonly int CurrentPosition;
        public readonly int Duration;
        public CurrentPositionChangedEventArgs(int position,int duration)
        {
            this.CurrentPosition = position;
            this.Duration = duration;
        }
    }
}
