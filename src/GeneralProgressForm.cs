/*
 * Progress dialog that starts one piece of work as soon as it appears and reports the outcome
 * through DialogResult. The DoWorkEventHandler overload of Setup runs the work on the
 * BackgroundWorker, whose completion closes the form with Abort on error, Cancel on cancellation
 * and OK otherwise; the other overload runs a delegate directly on the UI thread. Setup must be
 * called before the form is shown, because OnLoad and OnShown read the flags it sets.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor
{
    public partial class GeneralProgressForm : Zalnodor.Controls.IxdavoForm
    {
        // 親からバックグラウンド処理メソッドを渡せるようにするためのデリゲート
        public delegate void DoWorkerMethodDelegate();

        /// <summary>
        /// True only after Setup got a non-null DoWork handler; the worker then takes precedence
        /// over the plain delegate in OnShown, and Cancel only requests cancellation.
        /// </summary>
        private bool _useBackground;
        private object _param;
        private DoWorkerMethodDelegate doWorkerMethod;
        private bool _useCancelButton;

        public GeneralProgressForm()
        {
            InitializeComponent();
            Text = Application.ProductName;
        }

        /// <summary>
        /// バックグラウンド処理メソッドを設定
        /// </summary>
        public void Setup(DoWorkEventHandler doWorkerMethod, object param)
        {
            _param = param;
            if (doWorkerMethod != null)
            {
                _useBackground = true;
                backgroundWorker.DoWork += doWorkerMethod;
            }
        }

        /// <summary>
        /// Only this overload sets _useCancelButton, so on the worker path the Cancel button stays
        /// hidden unless this is also called with true.
        /// </summary>
        public void Setup(DoWorkerMethodDelegate method, bool cancelButton)
        {
            doWorkerMethod = method;
            _useCancelButton = cancelButton;
        }

        /// <summary>
        /// タイトルバーのテキストを取得・設定
        /// </summary>
        public string TitleBarText
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// ダイアログ上の説明文を取得・設定
        /// </summary>
        public string Description
        {
            get { return labelDescription.Text; }
            set { labelDescription.Text = value; }
        }

        /// <summary>
        /// バックグラウンド処理のキャンセルを要求
        /// </summary>
        public void CancelAsync()
        {
            backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// 進捗状況のパーセンテージを取得・設定
        /// </summary>
        public int ProgressPercentage
        {
            get { return progressBar.Value; }
            set {
                // Out-of-range values are pinned rather than rejected: for example 150 sets 100
                // and -5 sets 0.
                if (progressBar.Maximum < value)
                {
                    progressBar.Value = 100;
                }else if (progressBar.Minimum > value)
                {
                    progressBar.Value = 0;
                }else
                {
                    progressBar.Value = value;
                }
            }
        }

        /// <summary>
        /// 進捗状況を設定
        /// </summary>
        public void SetProgress(int now, int max)
        {
            // Truncates rather than rounds, so 3 of 8 gives 37. The result is clamped through
            // ProgressPercentage.
            ProgressPercentage = max == 0 ? 0 : (int)(((float)now / (float)max) * 100);
        }

        /// <summary>
        /// The form closes with OK about waitTimeMS milliseconds later; a second call replaces the
        /// field with a new timer.
        /// </summary>
        public void FormCloseAfterWait(int waitTimeMS)
        {
            waitTimer = new Timer();
            waitTimer.Interval = waitTimeMS;
            waitTimer.Tick += new EventHandler(WaitTimer_Tick);
            waitTimer.Enabled = true;
        }

        private void WaitTimer_Tick(object sender, EventArgs e)
        {
            DialogResult= DialogResult.OK;
            Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!_useCancelButton)
            {
                buttonCancel.Visible=false;
                // Shrinks the dialog by the button's height so no empty band is left where it was.
                Height -= buttonCancel.Height;
            }

            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            // Running in OnShown means the dialog is already on screen when work starts; the
            // delegate path blocks the UI thread until it returns and does not close the form
            // itself.
            if(_useBackground)backgroundWorker.RunWorkerAsync(_param);
            else if(doWorkerMethod!=null)doWorkerMethod();
                

            base.OnShown(e);
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reported values bypass the clamp in ProgressPercentage and go straight to the bar,
            // which throws on values outside its range.
            progressBar.Value = e.ProgressPercentage;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogResult = DialogResult.Abort;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            this.Close();
        }

        /// <summary>
        /// Cancelボタンクリックイベントハンドラ.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Here the click only requests cancellation; the dialog stays open until the worker
            // finishes and RunWorkerCompleted sets the result.
            if (_useBackground)
            {
                backgroundWorker.CancelAsync();
            }else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
    }
}
