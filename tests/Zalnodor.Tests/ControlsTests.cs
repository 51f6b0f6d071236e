/*
 * Drives the custom WinForms controls through their protected mouse handlers and checks the events
 * and property values that follow. Each test class wraps a control in a small subclass whose
 * methods build MouseEventArgs at given pixel positions. The layout notes in the class comments
 * turn those positions into seconds, volume steps or stars. Every test body runs inside Ui.Run.
 * All the classes share the "WinForms" xUnit collection, so xUnit never runs them in parallel with
 * each other.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class PlayTimeBarTests
    {
        // 画像なし: つまみ 12px、バーは x=6..106 (1秒=1px, TimeEnd=100)、マークはバーの下 y=10..18
        class Bar : IxdavoPlayTimeBar
        {
            /// <summary>
            /// These helpers call the protected handlers directly; Drag always reports the left
            /// button held.
            /// </summary>
            public void Down(int x, int y, MouseButtons b = MouseButtons.Left) { OnMouseDown(new MouseEventArgs(b, 1, x, y, 0)); }
            public void Drag(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
            public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        static Bar NewBar()
        {
            // Width 112 is the 100-pixel bar plus 6 pixels on each side; the playback length of
            // the climax range is bounded to 5..60 seconds.
            var bar = new Bar { Width = 112, Height = 20, TimeEnd = 100, MinimumIntroSkipPlaybackTime = 5, MaximumIntroSkipPlaybackTime = 60 };
            return bar;
        }

        [Fact]
        public Task KnobDragSeeksOnRelease()
        {
            return Ui.Run(() =>
            {
                var bar = NewBar();
                bar.TimeNow = 10;
                var seeks = new List<int>();
                bar.OnDragTimeBarChanged += (s, e) => seeks.Add(e.SeekTime);
                // TimeNow 10 puts the knob at x=16, while this press at x=56 is 50 seconds along
                // the bar.
                bar.Down(56, 5);
                bar.Drag(86, 5);
                // No seek event is raised while dragging; the value is reported only on release.
                Assert.Empty(seeks);
                // x=300 is 294 seconds past the bar start, so the time clamps to TimeEnd 100 and
                // exactly one seek of 100 follows.
                bar.Drag(300, 5);
                bar.Up(300, 5);
                Assert.Equal(new[] { 100 }, seeks);
                Assert.Equal(100, bar.TimeNow);
            });
        }

        [Fact]
        public Task ClimaxMarkerAndIntroSkipLengthDrag()
        {
            return Ui.Run(() =>
            {
                var bar = NewBar();
                bar.TimeClimax = 20;
                bar.TimeClimaxPalyback = 30;
                var climax = new List<string>();
                var length = new List<string>();
                bar.OnChangedClimaxTime += (s, e) => climax.Add(e.Action + ":" + e.ClimaxTime);
                bar.OnChangedClimaxPlaybackTime += (s, e) => length.Add(e.Action + ":" + e.ClimaxPlaybackTime);

                // TimeClimax 20 puts the marker at x=26, and y=14 lies in the mark row below the
                // bar, so this press grabs the climax marker.
                bar.Down(26, 14);
                bar.Drag(46, 14);
                // x=46 maps to 40 seconds, which TimeChangingClimax reports while the drag is
                // still in progress.
                Assert.Equal(40, bar.TimeChangingClimax);
                bar.Drag(200, 14);          // サビ範囲が曲の終わりを越えない 100-30
                bar.Up(200, 14);
                // The order is Start with the old value, Changing for each move, then End with the
                // final value; the clamped 70 appears in both Changing and End.
                Assert.Equal(new[] { "Start:20", "Changing:40", "Changing:70", "End:70" }, climax);
                Assert.Equal(70, bar.TimeClimax);
                // -1 means no climax drag is in progress.
                Assert.Equal(-1, bar.TimeChangingClimax);

                bar.TimeClimax = 40;        // 範囲の終端は 70 → x=76
                // Grabbing the range end changes the playback length instead of the climax time;
                // MouseDown:30 is reported before Start:30.
                bar.Down(76, 14);
                bar.Drag(300, 14);          // 最大 60 秒
                // x=50 is 44 seconds, only 4 seconds after the range start at 40, so the minimum
                // raises the length to 5.
                bar.Drag(50, 14);           // 最小 5 秒
                bar.Up(50, 14);
                Assert.Equal(new[] { "MouseDown:30", "Start:30", "Changing:60", "Changing:5", "End:5" }, length);
                Assert.Equal(5, bar.TimeClimaxPalyback);
            });
        }

        [Fact]
        public Task ClimaxCannotBeDraggedWhenNotAllowed()
        {
            return Ui.Run(() =>
            {
                var bar = NewBar();
                bar.TimeClimax = 20;
                // With AllowClimaxChange false, the same press and drag that moved the marker in
                // the previous test raises no event and leaves TimeClimax at 20.
                bar.AllowClimaxChange = false;
                int events = 0;
                bar.OnChangedClimaxTime += (s, e) => events++;
                bar.Down(26, 14);
                bar.Drag(46, 14);
                bar.Up(46, 14);
                Assert.Equal(0, events);
                Assert.Equal(20, bar.TimeClimax);
            });
        }
    }

    [Collection("WinForms")]
    public class VolumeTests
    {
        // 画像なし・高さ30: つまみ 16px、バーは x=7..117 (1目盛=1.1px)
        class Vol : IxdavoVolume
        {
            public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta)); }
        }

        [Fact]
        public Task ClickWheelAndSpeakersChangeVolumeOnceAndUnmute()
        {
            return Ui.Run(() =>
            {
                // Height 30 produces the layout in the comment above; Initialize is called before
                // any input arrives.
                var vol = new Vol { Size = new System.Drawing.Size(134, 30) };
                vol.Initialize();
                var changes = new List<int>();
                var mutes = new List<bool>();
                vol.OnVolumeChanged += (s, e) => changes.Add(e.VolumeValue);
                vol.MuteChanged += (s, e) => mutes.Add(e.Mute);

                // Setting VolumeMute raises MuteChanged with true; the press below clears it and
                // raises false.
                vol.VolumeMute = true;
                // x=62 is 55 pixels into the bar: 55 / 1.1 = 50.
                vol.Press(62, 10);
                Assert.Equal(50, vol.NowVolumeValue);
                Assert.False(vol.VolumeMute);

                // Each wheel notch of 120 moves 5 steps: 50 → 55 → 50 → 45.
                vol.Wheel(120);
                vol.Wheel(-120);
                vol.Wheel(-120);
                Assert.Equal(45, vol.NowVolumeValue);

                vol.Press(2, 10);           // 左のスピーカー = 最小
                vol.Press(130, 10);         // 右のスピーカー = 最大
                // One change per action: a click's press and release together report a single
                // value.
                Assert.Equal(new[] { 50, 55, 50, 45, 0, 100 }, changes);
                Assert.Equal(new[] { true, false }, mutes);
            });
        }
    }

    [Collection("WinForms")]
    public class StarRatingTests
    {
        // 幅120: 消去ボタン + ★5 で 19px ずつ (x=1,20,39,58,77,96)
        class Stars : IxdavoStarRatingButton
        {
            public void Down(int x) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
            public void Drag(int x) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, 5, 0)); }
            public void Up(int x) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0)); }
        }

        [Fact]
        public Task DragPreviewsAndReleaseCommitsOnlyChanges()
        {
            return Ui.Run(() =>
            {
                var stars = new Stars();
                var committed = new List<int>();
                stars.OnSelectedChanged += (s, e) => committed.Add(((Stars)s).SelectedStars);

                // x=45 lies in the third star (39..57) and x=100 in the fifth (96..114); a drag
                // only previews, so SelectedStars stays 0 until release.
                stars.Down(45);
                stars.Drag(100);
                Assert.Equal(0, stars.SelectedStars);
                stars.Up(100);
                // Clicking the fifth star again leaves the value at 5, so no second event is
                // raised.
                stars.Down(100);
                stars.Up(100);
                stars.Down(5);              // 消去ボタン
                stars.Up(5);
                // Only real changes are committed: 5 on the first release and 0 from the clear
                // button.
                Assert.Equal(new[] { 5, 0 }, committed);
            });
        }
    }

    [Collection("WinForms")]
    public class PlayerViewPanelTests
    {
        [Fact]
        public Task PanelBuildsFromItsResourcesAndHandsMenusToTheTimeBar()
        {
            return Ui.Run(() =>
            {
                using (var panel = new Zalnodor.AppControls.AppPlayerViewPanel())
                {
                    var menu = new ContextMenuStrip();
                    // The menu set on the panel is handed on as the same instance to its time bar.
                    panel.ContextMenuClimax = menu;
                    Assert.Same(menu, panel.TimeBar.ContextMenuClimax);
                    // Four child controls, with the time bar and album art laid out to a non-zero
                    // width.
                    Assert.Equal(4, panel.Controls.Count);
                    Assert.True(panel.TimeBar.Width > 0 && panel.AlbumArt.Width > 0);
                }
            });
        }
    }
}
