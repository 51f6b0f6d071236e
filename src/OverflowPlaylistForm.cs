/*
 * Modal dialog that lets the user pick one entry from a non-empty list of playlist entries
 * supplied by the caller. The constructor checks the list, builds the designer controls, then adds
 * each entry's text to the list box in list order, so list box index i matches _playlists[i].
 * Loading the form selects the first item, and OK copies the selected entry's text into
 * SelectedPlaylistName. OK and Cancel close the dialog through their DialogResult values; after
 * Cancel, or when nothing was selected, the property stays null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalnodor
{
    using Zalnodor.Controls;

    public class OverflowPlaylistForm : IxdavoForm
    {
        /// <summary>
        /// Pairs an identifier with display text; this form only shows and returns text, and
        /// playlistId is carried but never read here.
        /// </summary>
        public struct PlaylistInfo
        {
            public string playlistId;
            public string text;
        };

        /// <summary>
        /// プレイリストのリスト
        /// </summary>
        private List<PlaylistInfo> _playlists;

        /// <summary>
        /// 選択したプレイリスト名
        /// </summary>
        private string _selectedPlaylistName;

        // ======================================================================
        // パブリックメンバ変数
        // ======================================================================

        /// <summary>
        /// 選択したプレイリスト名プロパティ
        /// </summary>
        public string SelectedPlaylistName
        {
            get { return _selectedPlaylistName; }
        }

        // ======================================================================
        // パブリックメソッド
        // ======================================================================

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="overflowPlaylists">プレイリストのリスト</param>
        public OverflowPlaylistForm(List<PlaylistInfo> overflowPlaylists)
        {
            // A null list throws ArgumentNullException, and an empty list throws
            // ArgumentOutOfRangeException.
            if (overflowPlaylists == null)
            {
                throw new ArgumentNullException();
            }

            // Rejecting an empty list keeps SelectedIndex = 0 in the Load handler within range.
            if (overflowPlaylists.Count.Equals(0))
            {
                throw new ArgumentOutOfRangeException();
            }

            // Must run before InitializeControl, because it creates listBoxPlaylistName.
            InitializeComponent();

            // The caller's list is kept by reference and indexed later by buttonOk_Click.
            _playlists = overflowPlaylists;

            InitializeControl();
        }


        // ======================================================================
        // プライベートメソッド
        // ======================================================================

        /// <summary>
        /// コントロールの初期化処理
        /// </summary>
        private void InitializeControl()
        {
            // Items are added in list order so that list box indexes line up with _playlists
            // indexes.
            foreach (PlaylistInfo playlist in _playlists)
            {
                listBoxPlaylistName.Items.Add(playlist.text);
            }
        }

        /// <summary>
        /// リストボックスの先頭の名称を選択状態にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OverflowPlaylistForm_Load(object sender, EventArgs e)
        {
            listBoxPlaylistName.SelectedIndex = 0;
        }

        /// <summary>
        /// Okボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            int selectedIndex = listBoxPlaylistName.SelectedIndex;
            // SelectedIndex is -1 when no item is selected; in that case the stored name is left
            // unchanged.
            if (selectedIndex >= 0 && _playlists.Count > selectedIndex)
            {
                PlaylistInfo info = _playlists[selectedIndex];
                // Stores the display text, not playlistId, as the result.
                _selectedPlaylistName = info.text;
            }
        }

        // ======================================================================
        // Designer制御コード
        // ======================================================================

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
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

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverflowPlaylistForm));
            this.listBoxPlaylistName = new System.Windows.Forms.ListBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBoxPlaylistName
            // 
            this.listBoxPlaylistName.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxPlaylistName, "listBoxPlaylistName");
            this.listBoxPlaylistName.Name = "listBoxPlaylistName";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // OverflowPlaylistForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.listBoxPlaylistName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OverflowPlaylistForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OverflowPlaylistForm_Load);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox listBoxPlaylistName;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        #endregion
    }
}
