/*
 * Shows a grid with one row per distinct selected song, starts a fingerprint lookup for those
 * songs when the dialog first appears, and updates each row as the analyzer reports results. The
 * constructor builds the grid and a song-ID-to-row map and hands the same ID list to the analyzer.
 * The lookup event marks a row Found or No data, and the completion event sets the status text and
 * marks any row still waiting as Could not look up. Closing stops the analyzer and returns OK once
 * any sub-ID-1 result arrived, found or not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// 選択した曲(99曲まで)を検索するダイアログ。開くと検索を始め、曲ごとの結果を表示します。
    /// 結果はその都度ライブラリに書き込まれ、書き込んだ曲があれば閉じたときに OK を返します。
    /// </summary>
    public class LookupSongsForm : IxdavoForm
    {
        // 曲ごとの結果欄の表示
        private const string StatusLookingUp = "Looking up...";
        /// <summary>
        /// The completion handler compares cells with StatusLookingUp by string value, so that text
        /// also serves as the marker for a song with no answer yet.
        /// </summary>
        private const string StatusFound = "Found";
        private const string StatusNoData = "No data";
        private const string StatusCouldNotLookUp = "Could not look up";

        private readonly ForegroundFingerprintAnalyzer analyzer;
        /// <summary>
        /// Falls back to the UI culture when the saved lookup language cannot be made into a
        /// specific culture.
        /// </summary>
        private readonly CultureInfo lookupCulture = CultureInfo.CurrentUICulture;
        private readonly DataGridView songGrid = new DataGridView();
        private readonly Label statusLabel = new Label();
        private readonly Button closeButton = new Button();
        /// <summary>
        /// Keyed by song ID. A song selected twice gets one row and one lookup, because repeats are
        /// skipped before they reach songIDs.
        /// </summary>
        private readonly Dictionary<string, DataGridViewRow> songRows = new Dictionary<string, DataGridViewRow>();
        private bool updated = false;

        public LookupSongsForm(IMasterDatabase2 db, UserSettingAccesser userSettingAccesser, List<DataGridViewRow> rows, ForegroundFingerprintAnalyzer.FindSongDelegate findSong, IntPtr ownerHandle)
        {
            this.Text = "Look up songs";
            this.ClientSize = new System.Drawing.Size(560, 360);
            this.StartPosition = FormStartPosition.CenterParent;
            this.songGrid.Dock = DockStyle.Fill;
            this.songGrid.ReadOnly = true;
            this.songGrid.AllowUserToAddRows = false;
            this.songGrid.RowHeadersVisible = false;
            this.songGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            foreach (string name in new string[] { "SONG_NAME", "ARTIST_NAME", "ALBUM_NAME", "STATUS" })
            {
                // When rows exist, each header text is copied from the source grid's matching
                // column, so that grid must have SONG_NAME, ARTIST_NAME and ALBUM_NAME columns.
                // With no rows, the column name itself is shown.
                this.songGrid.Columns.Add(name, name == "STATUS" ? "Result" : rows.Count > 0 ? rows[0].Cells[name].OwningColumn.HeaderText : name);
            }
            List<string> songIDs = new List<string>();
            foreach (DataGridViewRow row in rows)
            {
                string songID = (string)row.Cells["SONG_ID"].Value;
                if (this.songRows.ContainsKey(songID))
                {
                    continue;
                }
                // Every row starts as Looking up..., which the completion handler later uses to
                // find songs that got no event.
                int index = this.songGrid.Rows.Add(row.Cells["SONG_NAME"].Value, row.Cells["ARTIST_NAME"].Value, row.Cells["ALBUM_NAME"].Value, StatusLookingUp);
                this.songRows.Add(songID, this.songGrid.Rows[index]);
                songIDs.Add(songID);
            }
            this.statusLabel.Dock = DockStyle.Bottom;
            this.closeButton.Text = "Close";
            this.closeButton.Dock = DockStyle.Bottom;
            this.closeButton.Click += delegate { this.Close(); };
            this.Controls.Add(this.songGrid);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.closeButton);

            // 楽曲検索設定の言語(作れないときはUIの言語)
            try
            {
                // Any exception here, such as an unknown language name, is swallowed and the field
                // keeps CurrentUICulture.
                this.lookupCulture = CultureInfo.CreateSpecificCulture(userSettingAccesser.LoadLookupSongSettingInfo().Language);
            }
            catch (Exception)
            {
            }
            this.analyzer = new ForegroundFingerprintAnalyzer(db, songIDs, findSong, MainFrameForm.LassoConst.Server, MainFrameForm.LassoConst.SAK);
            this.analyzer.NotifyLookupedEvent += new BackgroundFingerPrintAnalyzer.NotifyLookupedDelegate(analyzer_NotifyLookupedEvent);
            this.analyzer.NotifyCompletedEvent += new BackgroundFingerPrintAnalyzer.NotifyCompletedDelegate(analyzer_NotifyCompletedEvent);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Starting in OnShown rather than in the constructor means the lookup begins only
            // after the dialog is visible and its handlers are attached.
            this.analyzer.Start(this.lookupCulture);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            this.analyzer.Stop();
            // Stop runs before the result is chosen. updated becomes true after any sub-ID-1
            // event, even one that reports no data.
            this.DialogResult = this.updated ? DialogResult.OK : DialogResult.Cancel;
            base.OnFormClosing(e);
        }

        private void analyzer_NotifyLookupedEvent(int subId, string songId, string amgId)
        {
            DataGridViewRow row;
            // Only events with sub ID 1 for a song shown in this dialog are applied. A null amgId
            // means no match was found.
            if (subId == 1 && this.songRows.TryGetValue(songId, out row))
            {
                this.updated = true;
                row.Cells["STATUS"].Value = (amgId != null) ? StatusFound : StatusNoData;
            }
        }

        private void analyzer_NotifyCompletedEvent(BackgroundFingerPrintAnalyzer.AnalysisResut result)
        {
            switch (result)
            {
                case BackgroundFingerPrintAnalyzer.AnalysisResut.OK:
                    this.statusLabel.Text = "The lookup is finished.";
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableNetwork:
                    this.statusLabel.Text = Properties.Resources.String_Message_NotAvailableNetwork;
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableAmgServer:
                    this.statusLabel.Text = Properties.Resources.String_Message_NotAvailableAmgServer;
                    break;
                default:
                    this.statusLabel.Text = Properties.Resources.String_Message_ErrorHasOccurred;
                    break;
            }
            // Rows still showing Looking up... received no event before completion, whatever the
            // overall result was.
            foreach (DataGridViewRow row in this.songRows.Values)
            {
                if ((string)row.Cells["STATUS"].Value == StatusLookingUp)
                {
                    row.Cells["STATUS"].Value = StatusCouldNotLookUp;
                }
            }
        }
    }
}
