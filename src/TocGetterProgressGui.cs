/*
 * Fetches one Lasso response per requested TOC while a modal progress dialog is shown. Run starts
 * a background thread once the dialog appears; the thread sends the requests one after another and
 * posts each response to the UI thread, which stores it in foundTocs and advances the bar. A flag
 * set on FormClosed stops further requests and updates after Cancel, and a final post sets the
 * dialog result, which only then ends ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Lasso;

namespace Zalnodor
{
    /// <summary>
    /// 要求された TOC を Lasso サーバーに問い合わせる (toc?toc=..)。問い合わせ中は進捗ダイアログを表示します。
    /// </summary>
    public class TocGetterProgressGui
    {
        private readonly CultureInfo _culture;

        /// <summary>TOC ごとの応答 (dmrResponse)。要求された TOC はすべて入ります</summary>
        public readonly IDictionary<string, XmlDocument> foundTocs = new Dictionary<string, XmlDocument>();

        /// <summary>Abort で終わったときの例外</summary>
        public Exception OccuredException;

        public TocGetterProgressGui(CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// AMG TOC 文字列 (各トラックの開始位置とリードアウトを空白で区切ったもの) のトラック数
        /// </summary>
        public static int GetSongCountFromAMGTocString(string toc)
        {
            // "150+20000+40000" splits into three numbers; the last is the lead-out, so the count
            // is 2; null, empty or a single number give 0.
            string[] offsets = (toc ?? string.Empty).Split(new char[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries);
            return Math.Max(0, offsets.Length - 1);
        }

        /// <summary>
        /// 全 TOC を問い合わせます。OK: 完了、Cancel: 利用者が中止、Abort: 失敗 (OccuredException)。
        /// </summary>
        public DialogResult Run(TocRequest tocs)
        {
            string server = MainFrameForm.LassoConst.Server;
            // Results from an earlier Run are dropped before a new one starts.
            foundTocs.Clear();
            OccuredException = null;

            ManualResetEvent evRunning = new ManualResetEvent(true);
            using (ProgressForm form = new ProgressForm())
            {
                ProgressBar bar = form.fileImportProgressBar;
                form.Text = Application.ProductName;
                form.filePathLabel.Text = Properties.Resources.String_Message_Wait;
                // With no TOCs the maximum is 1; the bar stays at 0 while the loop ends at once
                // and the dialog closes with OK.
                bar.Maximum = Math.Max(1, tocs.RequestToc.Count);
                form.cancelButton.DialogResult = DialogResult.Cancel;
                form.CancelButton = form.cancelButton;

                bool closed = false;
                form.FormClosed += delegate { closed = true; };
                form.Shown += delegate
                {
                    // Captured inside Shown, which runs on the UI thread, so Post calls from the
                    // worker reach this form's thread.
                    SynchronizationContext ui = SynchronizationContext.Current;
                    Thread worker = new Thread(delegate()
                    {
                        DialogResult result = DialogResult.OK;
                        try
                        {
                            foreach (string toc in tocs.RequestToc)
                            {
                                // Cancel is noticed only between requests; a request already sent
                                // runs to the end and its response is dropped by the closed check
                                // in the posted delegate.
                                if (closed)
                                {
                                    return;
                                }
                                XmlDocument doc = LassoRequest.Send(evRunning, server, MainFrameForm.LassoConst.SAK, _culture, "toc", "toc", toc);
                                ui.Post(delegate
                                {
                                    if (!closed)
                                    {
                                        foundTocs[toc] = doc;
                                        bar.Value = Math.Min(bar.Maximum, foundTocs.Count);
                                    }
                                }, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure stops the loop; responses posted before it stay in
                            // foundTocs and the dialog closes with Abort.
                            OccuredException = ex;
                            result = DialogResult.Abort;
                        }
                        // 応答を入れる Post の後に閉じる
                        ui.Post(delegate
                        {
                            if (!closed)
                            {
                                form.DialogResult = result;
                            }
                        }, null);
                    });
                    worker.IsBackground = true;
                    worker.Start();
                };
                return form.ShowDialog();
            }
        }
    }
}
