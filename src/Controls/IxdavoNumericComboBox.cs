/*
 * A combo box for entering a non-negative whole number between MinValue and MaxValue. OnKeyPress
 * lets only control characters and digits through. ToInteger then turns full-width digits into
 * ASCII ones, checks every character, parses the text and checks the range. On success it writes
 * the normalized text back, and any failure is reported as -1 rather than as an exception.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
namespace Zalnodor.Controls
{
    public class IxdavoNumericComboBox : System.Windows.Forms.ComboBox
    {
        #region private フィールド

        /// <summary>
        /// 設定可能な最大値
        /// </summary>
        private int _maxValue = int.MaxValue;
        /// <summary>
        /// 設定可能な最小値
        /// </summary>
        private int _minValue = 0;

        private System.ComponentModel.IContainer components;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IxdavoNumericComboBox()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region protectedメソッド

        /// <summary>
        /// キー入力イベント処理
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // char.IsDigit is true for any Unicode decimal digit, so full-width digits get through
            // here and are converted later by ToInteger.
            base.OnKeyPress(e);
            //制御文字、数値以外の場合は
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                //入力処理を終了
                e.Handled = true;
            }
        }

        #endregion

        #region privateメソッド

        /// <summary>
        /// 全角数字を半角数字に変換するメソッド
        /// </summary>
        private char[] TransZenkakuToHankaku(string inputString)
        {
            //変換するための対応表
            char[] zenkaku = new char[10] { '０', '１', '２', '３', '４', '５', '６', '７', '８', '９' };
            //文字列を文字列配列に格納する
            char[] inputCharArray = inputString.ToCharArray();
            // The output has the same length as the input, and any character that is not a
            // full-width digit is copied unchanged.
            char[] transChar = new char[inputString.Length];

            #region 文字列を対応表に照らして半角に変換する

            //入力された文字列分繰り返す
            for (int i = 0; i < inputCharArray.Length; i++)
            {
                //入力された文字を仮に格納する
                transChar[i] = inputCharArray[i];
                //全角文字配列分繰り返す
                for (int j = 0; j < zenkaku.Length; j++)
                {
                    //入力された文字と全角配列が一致する場合
                    if (zenkaku[j].Equals(inputCharArray[i]))
                    {
                        //半角数値を格納する
                        transChar[i] = (char)((int)'0' + j);
                        // Full-width digit j maps to '0' + j, so '７' at index 7 becomes '7'.
                        break;
                    }
                }
            }

            #endregion

            return transChar;
        }

        /// <summary>
        /// #文字配列を文字列に変換するメソッド
        /// </summary>
        private string TransToString(char[] transCharArray)
        {
            // Starts from null, so an empty array yields null; ToInteger only calls this when the
            // text is non-empty.
            string transString = null;

            for (int i = 0; i < transCharArray.Length; i++)
            {
                transString += transCharArray[i].ToString();
            }

            return transString;
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 入力された数字を整数型に変換するメソッド
        /// </summary>
        public int ToInteger()
        {
            //一時的に結果を格納するための変数
            int resultNumber = 0;
            //入力された文字列を格納する変数
            string transString = null;

            //何か文字列が入力されていたら
            if (this.Text.Length > 0)
            {
                //文字配列
                char[] transChar = TransZenkakuToHankaku(this.Text);
                //文字列に変換
                transString = TransToString(transChar);
                //一文字ずつ確認する
                foreach (char digit in transChar)
                {
                    //それぞれの桁の数字の範囲をチェックする
                    if (digit < '0' || '9' < digit)
                    {
                        //エラーステータス
                        resultNumber = -1;
                        // Any character outside '0' to '9' after conversion, such as a sign or a
                        // digit from another script, fails the whole input with -1.
                        break;
                    }
                }
            }
            else
            {
                //エラーステータス
                resultNumber = -1;
            }

            //エラーが出ていなかったら
            if (!resultNumber.Equals(-1))
            {
                //文字列を整数値に変換する
                if (!int.TryParse(transString, out resultNumber))
                {
                    //整数値の範囲外
                    resultNumber = -1;
                }
                //値が最大値/最小値の範囲外だったら
                else if (resultNumber > this._maxValue)
                {
                    //エラーを通知する
                    resultNumber = -1;
                }
                else if (resultNumber < this._minValue)
                {
                    // Both bounds are inclusive: with MinValue 1 and MaxValue 99, 0 and 100 give
                    // -1 while 1 and 99 pass.
                    resultNumber = -1;
                }
                else
                {
                    //変換した文字列をコンボボックスに表示する
                    this.Text = transString;
                }
            }

            // Returns -1 for empty text, a non-digit character, a number too large for int, or a
            // value outside the range. Otherwise it returns the parsed value, so '１２' returns 12
            // and leaves 12 in the box. Only digits are accepted, so a valid result is never
            // negative and cannot clash with the -1 error mark.
            return resultNumber;
        }
        #endregion

        #region Designer・プロパティ
        /// <summary>
        /// 入力値の最大値を取得/設定する
        /// </summary>
        [Category("動作"), Description("設定可能な最大値を設定します。")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int MaxValue
        {
            get
            {
                return _maxValue;
            }

            set
            {
                //Int32を超えている場合
                if (value > int.MaxValue)
                {
                    this._maxValue = int.MaxValue;
                }
                else
                {
                    this._maxValue = value;
                }
            }
        }
        /// <summary>
        /// 入力値の最小値を取得/設定する
        /// </summary>
        [Category("動作"), Description("設定可能な最小を設定します。")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int MinValue
        {
            get
            {
                return _minValue;
            }

            set
            {
                //最小値が最大値を超えないように
                if (value > this._maxValue)
                {
                    // MinValue is capped at the current MaxValue, so set MaxValue first. Lowering
                    // MaxValue later does not move MinValue.
                    this._minValue = this._maxValue;
                }
                else
                {
                    this._minValue = value;
                }
            }
        }

        #endregion

        #region デザイナが追加するコード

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
