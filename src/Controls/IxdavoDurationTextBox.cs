/*
 * A text box for a duration written as fields joined by a separator, such as hours, minutes and
 * seconds. IntegerNumber converts between that text and a total number of seconds. Key presses
 * other than control characters, digits and the separator are dropped, and the separator itself
 * comes from the shared time-separator helper.
 */
using System;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    public class IxdavoDurationTextBox : TextBox
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Read once when each instance is created, and used by both the parser and the formatter.
        /// </summary>
        private char TimeSeparator = Zalnodor.Utility.StringFunctions.GetTimeSeparateChar();

        #region Designer・プロパティ
        public IxdavoDurationTextBox()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 時間を秒単位で取得/設定するプロパティ
        /// </summary>
        public int IntegerNumber
        {
            get
            {
                string[] time = this.Text.Split(new char[] { this.TimeSeparator }, 4);
                int ret = 0;
                // Each field is multiplied by the first (count - index) factors, so the last field
                // always counts as seconds. Example: 1:02:03 gives 1*1*60*60 + 2*1*60 + 3*1 =
                // 3723. Four fields add a days factor of 24, and at most four fields are split
                // off.
                int[] multi = new int[] { 1, 60, 60, 24 };

                try
                {
                    for (int i = 0; i < time.Length; i++)
                    {
                        int buf;
                        buf = int.Parse(time[i]);
                        for (int j = 0; j < time.Length - i; j++)
                        {
                            buf *= multi[j];
                        }
                        ret += buf;
                    }
                }
                catch
                {
                    // Any field that fails to parse, including empty text, makes the whole result
                    // 0.
                    ret = 0;
                }
                return ret;
            }
            set
            {
                int timeH, timeM, timeS;
                int bufTime = value;

                // Example: 3723 gives seconds 3, minutes 2 and hours 1. Hours are not split into
                // days, so 90000 seconds shows as 25:00:00.
                timeS = bufTime % 60;
                bufTime /= 60;
                timeM = bufTime % 60;
                bufTime /= 60;
                timeH = bufTime;

                //時間単位がある場合は時:分:秒で表示
                if (timeH > 0)
                {
                    // Minutes and seconds are zero-padded to two digits. Under one hour only two
                    // fields are written, so 59 becomes 0, the separator, then 59.
                    this.Text = string.Format("{0}{3}{1:D2}{3}{2:D2}", timeH, timeM, timeS, this.TimeSeparator);
                }
                else
                {
                    this.Text = string.Format("{0}{2}{1:D2}", timeM, timeS, this.TimeSeparator);
                }
            }
        }
        #endregion

        #region エディタ作成のSampleコードここまで

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        /// <summary>
        /// OnKeyPressメソッドを使用して、テキストボックスに入力された文字のチェックを行います。
        /// その成否によってテキストボックスの挙動を設定します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            //制御文字、数値以外の場合は入力処理を終了
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != this.TimeSeparator)
            {
                // Marking the key as handled drops it, so letters and other punctuation typed from
                // the keyboard never reach the text.
                e.Handled = true;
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

    }
}
