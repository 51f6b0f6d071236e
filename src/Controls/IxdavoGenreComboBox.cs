/*
 * A combo box for genre tags that fills its list from a base list and an extension list. It passes
 * TextChanged on only when the text differs from the last text it passed on. _prevString holds
 * that last text, and OnEnter seeds it from the selected text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ジャンルTagエディタ用のコンボボックス
    /// TextChanged ⇔ SelectedIndexChanged同士がループして死ため対策
    /// </summary>
    public class IxdavoGenreComboBox : System.Windows.Forms.ComboBox
    {
        private string _prevString = string.Empty;

        public IxdavoGenreComboBox() : base()
        {
        }

        /// <summary>
        /// コンボボックス初期化処理
        /// 決められた$Genre(モデル別)と拡張Genreが使用できるように
        /// </summary>
        /// <param name="baseGenreList">$Genre設定リスト</param>
        /// <param name="addGenreList">拡張Genre設定リスト</param>
        public void InitializeGenreList(List<string> baseGenreList, List<string> addGenreList)
        {
            // Sorting is turned on before items are added, so each item lands in sorted order.
            this.Sorted = true;

            if (baseGenreList != null)
            {
                foreach (string item in baseGenreList)
                {
                    this.Items.Add(item);
                }
            }

            if (addGenreList != null)
            {
                foreach (string item in addGenreList)
                {
                    // Extension genres already in the list are skipped, while base genres are
                    // added without this check. Either list may be null.
                    if (this.Items.IndexOf(item).Equals(-1))
                    {
                        this.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 入力ボックス取得時イベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnEnter(EventArgs e)
        {
            //取得時の選択場所を格納
            this._prevString = this.SelectedText;
            base.OnEnter(e);
        }

        /// <summary>
        /// 文字列変化時イベント
        /// Textはドロップダウンを変化させても呼ばれてしまう
        /// ので前回の値と現在の値が違うときのみ有効
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            //移動前の文字列と違うとき
            if (this._prevString != this.Text)
            {
                // Recording the text before raising the event means a repeated TextChanged with
                // the same text, such as one caused by a selection change, is swallowed.
                this._prevString = this.Text;
                base.OnTextChanged(e);
            }
        }
    }
}
