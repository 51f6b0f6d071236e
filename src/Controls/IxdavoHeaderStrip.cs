/*
 * Defines an event-args type that carries a selected image, and a StatusStrip subclass that keeps
 * an active flag and repaints each time the flag is set. The strip creates its component container
 * in the constructor and disposes it with itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Zalnodor.Controls
{
    /// <summary>
    /// SelectedIconが変更された時のEventArgsです。
    /// </summary>
    public class SelectedIconChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Read-only reference to the image passed to the constructor; it may be null.
        /// </summary>
        public readonly Image SelectedImage;

        public SelectedIconChangedEventArgs(Image image)
        {
            this.SelectedImage = image;
        }
    }


    /// <summary>
    /// IxdavoHeaderのバーの部分に使用するStatusStripです。
    /// </summary>
    public class IxdavoHeaderStrip : StatusStrip
    {
        private bool _isActive;
        
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// IxdavoHeaderStripの新しいインスタンスを初期化します。
        /// </summary>
        public IxdavoHeaderStrip()
        {
            InitializeComponent();
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                // The flag is stored and a repaint is requested on every set, even when the new
                // value equals the old one.
                _isActive = value;
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
