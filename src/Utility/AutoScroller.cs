/*
 * Repeatedly scrolls an attached control one line at a time while a timer runs, by sending Win32
 * scroll messages to its window handle. Each Start method stores a message and direction, then
 * enables the timer. Each tick, 200 ms apart by default, sends one message. StopScroll disables
 * the timer and clears the message. Attach and Detach swap the target and return the previous one.
 * The Windows Forms Timer ticks on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility
{
    public class AutoScroller
    {
        const int WM_VSCROLL = 0x115; //垂直スクロール
        const int WM_HSCROLL = 0x0114; //水平スクロール

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        private Control _control;
        private int _message;
        private Timer _timer = new Timer();
        private IntPtr _wparam = IntPtr.Zero;
        private IntPtr _lparam = IntPtr.Zero;
        /// <summary>
        /// For WM_HSCROLL, the same values 0 and 1 mean SB_LINELEFT and SB_LINERIGHT, so they are
        /// reused by the horizontal methods.
        /// </summary>
        private static readonly IntPtr SB_LINEUP = new IntPtr(0);
        private static readonly IntPtr SB_LINEDOWN = new IntPtr(1);
        private ITraceObject _trace = new NonTraceObject("**Scroll**");

        public AutoScroller()
        {
            _timer.Interval = 200;
            _timer.Enabled = false;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        public AutoScroller(Control control) : this()
        {
            Attach(control);
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            using (_trace.AutoTrace("({0}, {1})", _message, _wparam.ToInt32()))
            {
                // Does nothing when no control is attached, when its handle is not yet created
                // (reading Handle would force creation), or when StopScroll has cleared the
                // message.
                if (_control != null && _control.IsHandleCreated && 0 != _message)
                {
                    IntPtr ptr = SendMessage(_control.Handle, _message, _wparam, _lparam);
                }
            }
        }

        /// <summary>
        /// Returns the previously attached control, or null, so the caller can restore it.
        /// </summary>
        public Control Attach(Control control)
        {
            Control detach = Detach();
            _control = control;
            return detach;
        }

        public Control Detach()
        {
            Control detach = _control;
            _control = null;
            return detach;
        }

        /// <summary>
        /// Settings take effect from the next tick; calling another Start method while running just
        /// switches direction.
        /// </summary>
        public void StartScrollUp()
        {
            using (_trace.AutoTrace())
            {
                _message = WM_VSCROLL;
                _wparam = SB_LINEUP;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StartScrollDown()
        {
            using (_trace.AutoTrace())
            {
                _message = WM_VSCROLL;
                _wparam = SB_LINEDOWN;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }

        public void StartScrollLeft()
        {
            using (_trace.AutoTrace())
            {
                _message = WM_HSCROLL;
                _wparam = SB_LINEUP;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }
        public void StartScrollRight()
        {
            using (_trace.AutoTrace())
            {
                _message = WM_HSCROLL;
                _wparam = SB_LINEDOWN;
                _lparam = IntPtr.Zero;
                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// Clearing _message also makes any tick already queued skip sending.
        /// </summary>
        public void StopScroll()
        {
            using (_trace.AutoTrace())
            {
                _timer.Enabled = false;
                _message = 0;
            }
        }

        /// <summary>
        /// Interval in milliseconds; setting it while running changes the scroll speed.
        /// </summary>
        public int TimerInterval
        {
            get
            {
                return _timer.Interval;
            }
            set
            {
                _timer.Interval = value;
            }
        }

        /// <summary>
        /// True from a Start call until StopScroll.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return _timer.Enabled;
            }
        }
    }
}
