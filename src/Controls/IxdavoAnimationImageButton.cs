using System;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IconImageList の画像を順に表示してアニメーションする画像ボタン。
    /// 止めているときは先頭の画像を表示する。
    /// </summary>
    public class IxdavoAnimationImageButton : IxdavoImageButton
    {
        private IxdavoImgaeList _iconImageList;
        private int _frame = 0;
        private readonly Timer _timer = new Timer();

        public IxdavoAnimationImageButton()
        {
            _timer.Interval = 100;
            _timer.Tick += delegate(object sender, EventArgs e)
            {
                if (_iconImageList != null && _iconImageList.Items.Count > 0)
                {
                    ShowFrame((_frame + 1) % _iconImageList.Items.Count);
                }
            };
        }

        /// <summary>アニメーションの画像一覧</summary>
        public IxdavoImgaeList IconImageList
        {
            get { return _iconImageList; }
            set
            {
                _iconImageList = value;
                ShowFrame(0);
            }
        }

        public void StartAnimation()
        {
            _timer.Start();
        }

        public void StopAnimation()
        {
            _timer.Stop();
            ShowFrame(0);
        }

        private void ShowFrame(int frame)
        {
            _frame = frame;
            if (_iconImageList != null && frame < _iconImageList.Items.Count)
            {
                IconImage = _iconImageList.Items[frame].IconImage;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
