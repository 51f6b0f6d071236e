using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zalnodor.DataManager;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// 初回起動時(ライブラリが空)に、ミュージックとビデオのフォルダを探して取り込むかを問います。
    /// 各フォルダには取り込める(ユーザー設定で有効な種類の)ファイルの数を添えます。Yes で取り込みます。
    /// </summary>
    public class ConfirmStartupFileImportForm : Controls.IxdavoForm
    {
        /// <summary>
        /// 走査するフォルダ
        /// </summary>
        public class ScanPathInfo
        {
            public string FolderPath;

            public ScanPathInfo(string folderPath)
            {
                FolderPath = folderPath;
            }
        }

        /// <summary>
        /// 走査するフォルダ(ユーザーのミュージックとビデオのフォルダのうち、あるもの)
        /// </summary>
        public static IList<ScanPathInfo> GetScanPath()
        {
            List<ScanPathInfo> paths = new List<ScanPathInfo>();
            foreach (Environment.SpecialFolder folder in new Environment.SpecialFolder[] { Environment.SpecialFolder.MyMusic, Environment.SpecialFolder.MyVideos })
            {
                string path = Environment.GetFolderPath(folder);
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path) && !paths.Exists(delegate(ScanPathInfo p) { return p.FolderPath == path; }))
                {
                    paths.Add(new ScanPathInfo(path));
                }
            }
            return paths;
        }

        public ConfirmStartupFileImportForm(UserSettingAccesser userSettingAccesser)
        {
            Label labelMessage = new Label();
            ListBox listFolders = new ListBox();
            Button buttonYes = new Button();
            Button buttonNo = new Button();
            this.SuspendLayout();

            labelMessage.Text = "The library is empty. Search these folders for music and video files and import them?";
            labelMessage.Location = new Point(12, 12);
            labelMessage.Size = new Size(376, 32);

            // ユーザー設定のファイルの種類で数える
            FileMask mask = SongFinder.GetFileMask();
            SongFinder.SetFileMask(userSettingAccesser.LoadFileSettingFileMask());
            try
            {
                foreach (ScanPathInfo info in GetScanPath())
                {
                    listFolders.Items.Add(string.Format("{0} ({1})", info.FolderPath, SongFinder.GetFind2Count(new string[] { info.FolderPath })));
                }
            }
            finally
            {
                SongFinder.SetFileMask(mask);
            }
            listFolders.Location = new Point(12, 48);
            listFolders.Size = new Size(376, 60);

            buttonYes.Text = "Yes";
            buttonYes.DialogResult = DialogResult.Yes;
            buttonYes.Location = new Point(212, 116);
            buttonYes.Enabled = (listFolders.Items.Count > 0);
            buttonNo.Text = "No";
            buttonNo.DialogResult = DialogResult.No;
            buttonNo.Location = new Point(300, 116);

            this.Controls.Add(labelMessage);
            this.Controls.Add(listFolders);
            this.Controls.Add(buttonYes);
            this.Controls.Add(buttonNo);
            this.AcceptButton = buttonYes;
            this.CancelButton = buttonNo;
            this.ClientSize = new Size(400, 150);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = ProductName;
            this.ResumeLayout(false);
        }
    }
}
