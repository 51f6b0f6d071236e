/*
 * A tool strip button that tracks whether the mouse is over it in _mouseHover and reports that
 * flag as its Selected state. It repaints on mouse entry and exit. It also holds four images, for
 * normal, pressed, hover and inactive looks, and each image setter invalidates the item. When the
 * button is disabled while hovered, OnEnabledChanged clears the flag and runs the base leave
 * handling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 操作ボタンを実装するためのコントロールです。
    /// ToolStripButtonをカスタマイズして、マウスイベントにより単純な
    /// 画像差し替え処理を行います。
    /// </summary>
    public class IxdavoToolStripButton : ToolStripButton
    {
        #region フィールド・プロパティ
        
        /// <summary>
        /// 通常ボタンに表示させる画像
        /// </summary>
        private Image _buttonNormalImage = null;
        /// <summary>
        /// 押下ボタンに表示させる画像
        /// </summary>
        private Image _buttonPressedImage = null;
        /// <summary>
        /// Hoverボタンに表示させる画像
        /// </summary>
        private Image _buttonHoverImage = null;
        /// <summary>
        /// 非選択状態ボタンに表示させる画像
        /// </summary>
        private Image _buttonInactiveImage = null;

        /// <summary>
        /// マウスカーソルがボタン上にいるのか
        /// </summary>
        private bool _mouseHover = false;

        private System.ComponentModel.IContainer components;
        
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IxdavoToolStripButton()
            : base()
        {
            InitializeComponent();
        }

        #region Designer・プロパティ

        /// <summary>
        /// 通常ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("通常ボタンイメージを指定します。")]
        public Image NormalButtonImage
        {
            get { return _buttonNormalImage; }
            set
            {
                _buttonNormalImage = value;
                // Each image setter invalidates the item, so the next paint reads the new value.
                Invalidate();
            }
        }

        /// <summary>
        /// 押下ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("押下ボタンイメージを指定します。")]
        public Image PressedButtonImage
        {
            get { return _buttonPressedImage; }
            set
            {
                _buttonPressedImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Hoverボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("Hoverボタンイメージを指定します。")]
        public Image HoverButtonImage
        {
            get { return _buttonHoverImage; }
            set
            {
                _buttonHoverImage = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 非選択状態ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("Inactiveボタンイメージを指定します。")]
        public Image InactiveButtonImage
        {
            get { return _buttonInactiveImage; }
            set
            {
                _buttonInactiveImage = value;
                Invalidate();
            }
        }

        #endregion

        #region protected メソッド

        /// <summary>
        /// The flag is set before the base handling runs, so anything that reads Selected during
        /// that handling already sees the hover.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            //マウスの追跡状態を「true」に
            _mouseHover = true;
            //基底クラスの処理も呼び出す
            base.OnMouseEnter(e);
            //画像を再描画させる
            this.Invalidate();
        }
        /// <summary>
        /// Repaints only when the flag was set, so a leave that follows OnEnabledChanged clearing
        /// the flag does not repaint again.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            //マウスの追跡中
            if (_mouseHover)
            {
                //マウスの追跡状態を「false」に
                _mouseHover = false;
                //画像を再描画させる
                this.Invalidate();
            }
            //基底クラスの処理も呼び出す
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Clearing the flag here keeps Selected false for a disabled button even while the pointer
        /// stays over it. base.OnMouseLeave is called directly, which skips this class's override
        /// and its Invalidate.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            //マウスの追跡中かつ無効に設定された
            if (this.Enabled.Equals(false) && _mouseHover)
            {
                //マウスの追跡を終了させる
                _mouseHover = false;
                //OnMouseLeaveイベントを発生させる
                base.OnMouseLeave(e);
            }
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// 選択状態を取得します。マウスの追跡状態と異なる場合は追跡状態を返します。
        /// </summary>
        public override bool Selected
        {
            // The result always equals _mouseHover. When base.Selected differs, the flag is
            // returned, and when they agree, base.Selected has the same value. Hover alone
            // therefore decides the selected state, whatever the base class tracks.
            get
            {
                //マウスの追跡中
                if (!base.Selected.Equals(_mouseHover))
                {
                    //マウスの追跡状態を返す
                    return _mouseHover;
                }
                else
                {
                    return base.Selected;
                }
            }
        }

        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion

    }//class 
}//namespace
