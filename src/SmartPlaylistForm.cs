/*
 * Edits a smart playlist's settings in a modal dialog that works on the SmartPlaylistProperty
 * passed to the constructor. OnLoad copies the property into the controls and builds one RuleRow
 * per rule, showing at least one row; the + and - buttons add and remove rows. Each row's value
 * box gets suggestions from requestAutoCompleteData, which asks AutoCompleteDataRequested
 * subscribers unless the target is AnalyzedResult. Only buttonOk_Click writes back into the
 * property, after checking the name, so Cancel leaves it unchanged; the name itself is read
 * through PlaylistName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// スマートプレイリストの作成・編集の種類
    /// </summary>
    public enum AutoplaylistEditMode
    {
        /// <summary>新規作成</summary>
        New,
        /// <summary>既存のプレイリストのプロパティ</summary>
        Propery
    }

    /// <summary>
    /// スマートプレイリストの条件設定ダイアログ。OK で閉じると、渡された設定に画面の内容を書き戻します。
    /// </summary>
    public class SmartPlaylistForm : IxdavoForm
    {
        /// <summary>
        /// 条件 1 行のコントロール
        /// </summary>
        private class RuleRow
        {
            public FlowLayoutPanel Panel;
            public CheckBox UseCondition;
            public ComboBox Target;
            public ComboBox Operator;
            public ComboBox Value;
            /// <summary>
            /// The record shown by this row; for an existing rule it is the same object held in the
            /// property's Rules, and OK overwrites its fields in place.
            /// </summary>
            public SmartPlaylistRuleRecord Record;
        }

        private readonly SmartPlaylistProperty _property;
        /// <summary>
        /// Rows in display order; OK rebuilds Rules from this list, so rows removed with - drop out
        /// of the property and rows added with + append new records.
        /// </summary>
        private readonly List<RuleRow> _rows = new List<RuleRow>();

        private Label labelName;
        private TextBox textBoxName;
        private CheckBox checkBoxUseRules;
        private ComboBox comboBoxMatch;
        private FlowLayoutPanel panelRules;
        private Button buttonAddRule;
        private CheckBox checkBoxLimit;
        private NumericUpDown numericLimitValue;
        private ComboBox comboBoxLimitType;
        private Label labelSortOrder;
        private ComboBox comboBoxSortOrder;
        private CheckBox checkBoxReverse;
        private CheckBox checkBoxAutoUpdate;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// 条件の値の入力補完の候補を求めるイベント
        /// </summary>
        public event SmartPlaylistAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;

        /// <summary>
        /// In New mode the name box gets the default name; otherwise it stays empty unless the
        /// caller sets PlaylistName.
        /// </summary>
        public SmartPlaylistForm(AutoplaylistEditMode mode, SmartPlaylistProperty property)
        {
            InitializeComponent();
            this.Text = Application.ProductName;
            _property = property;
            if (mode == AutoplaylistEditMode.New)
            {
                textBoxName.Text = Properties.Resources.String_NewPlaylistName;
            }
        }

        /// <summary>
        /// プレイリスト名
        /// </summary>
        public string PlaylistName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // 設定を画面に出す
            checkBoxUseRules.Checked = _property.UseRules;
            comboBoxMatch.SelectedIndex = _property.AndMatch ? 0 : 1;
            foreach (SmartPlaylistRuleRecord rule in _property.Rules)
            {
                addRuleRow(rule);
            }
            // An empty rule list still shows one blank row, which OK then saves as a rule.
            if (_rows.Count == 0)
            {
                addRuleRow(new SmartPlaylistRuleRecord());
            }
            checkBoxLimit.Checked = _property.ExceedLimit;
            // Clamps into the spinner's range of 0 to 999999, so a stored 1000000 shows as 999999
            // and -5 as 0, and OK saves the clamped value.
            numericLimitValue.Value = Math.Max(numericLimitValue.Minimum, Math.Min(numericLimitValue.Maximum, _property.LimitValue));
            // None is removed from the limit list in InitializeComponent, so a stored None is
            // shown as Songs and comes back as Songs after OK.
            comboBoxLimitType.SelectedItem = _property.LimitType == SmartPlaylistLimitType.None ? SmartPlaylistLimitType.Songs : _property.LimitType;
            comboBoxSortOrder.SelectedItem = _property.SortOrder;
            checkBoxReverse.Checked = _property.SortOrderReverce;
            checkBoxAutoUpdate.Checked = _property.AutoUpdate;
            base.OnLoad(e);
        }

        private void addRuleRow(SmartPlaylistRuleRecord rule)
        {
            RuleRow row = new RuleRow();
            row.Record = rule;
            row.Panel = new FlowLayoutPanel();
            row.Panel.AutoSize = true;
            row.Panel.WrapContents = false;
            row.UseCondition = new CheckBox();
            row.UseCondition.AutoSize = true;
            row.UseCondition.Checked = rule.UseCondition;
            row.Target = newEnumComboBox(typeof(SmartPlaylistTarget), 120);
            row.Target.SelectedItem = rule.Target;
            row.Operator = newEnumComboBox(typeof(SmartPlaylistOperatorType), 80);
            row.Operator.SelectedItem = rule.Operator;
            row.Value = new ComboBox();
            row.Value.Width = 160;
            row.Value.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            row.Value.AutoCompleteSource = AutoCompleteSource.ListItems;
            Button remove = new Button();
            remove.Size = new Size(24, 22);
            remove.Text = "-";
            // Detaches the row from _rows and the panel and disposes its controls; the last row
            // can be removed too, and OK then saves no rules.
            remove.Click += delegate(object sender, EventArgs e)
            {
                _rows.Remove(row);
                panelRules.Controls.Remove(row.Panel);
                row.Panel.Dispose();
            };
            row.Panel.Controls.AddRange(new Control[] { row.UseCondition, row.Target, row.Operator, row.Value, remove });
            // Suggestions for the initial target are loaded before the saved value goes into the
            // box; Value is an editable box, so its text need not be one of the suggestions.
            requestAutoCompleteData(row);
            row.Value.Text = rule.Value;
            // Hooked after the initial SelectedItem so building a row doesn't ask for suggestions
            // twice; each later target change reloads them.
            row.Target.SelectedIndexChanged += delegate(object sender, EventArgs e) { requestAutoCompleteData(row); };

            _rows.Add(row);
            panelRules.Controls.Add(row.Panel);
        }

        /// <summary>
        /// 条件の対象に合った値の候補を入れます。解析結果はカテゴリ名、それ以外は呼び出し側から受け取ります。
        /// </summary>
        private void requestAutoCompleteData(RuleRow row)
        {
            SmartPlaylistTarget target = (SmartPlaylistTarget)row.Target.SelectedItem;
            // Old suggestions are cleared first so lists never mix; with no subscriber and a
            // target other than AnalyzedResult the list stays empty.
            row.Value.Items.Clear();
            if (target == SmartPlaylistTarget.AnalyzedResult)
            {
                foreach (object value in Enum.GetValues(typeof(SmartPlaylistSelectableValue)))
                {
                    row.Value.Items.Add(value.ToString());
                }
            }
            else if (AutoCompleteDataRequested != null)
            {
                SmartPlaylistAutoCompleteDataRequestEventArgs args = new SmartPlaylistAutoCompleteDataRequestEventArgs(target);
                AutoCompleteDataRequested(this, args);
                if (args.AutoCompleteDataList != null)
                {
                    row.Value.Items.AddRange(args.AutoCompleteDataList.ToArray());
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name shows an error and returns without setting
            // DialogResult, so the dialog stays open.
            if (textBoxName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, Properties.Resources.String_AutoPlaylist_NoPlaylistName, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The trimmed name is put back into the box so PlaylistName returns it without
            // surrounding spaces.
            textBoxName.Text = textBoxName.Text.Trim();

            // 画面の内容を設定に書き戻す
            _property.UseRules = checkBoxUseRules.Checked;
            _property.AndMatch = comboBoxMatch.SelectedIndex == 0;
            _property.Rules.Clear();
            foreach (RuleRow row in _rows)
            {
                SmartPlaylistRuleRecord rule = row.Record;
                rule.UseCondition = row.UseCondition.Checked;
                rule.Target = (SmartPlaylistTarget)row.Target.SelectedItem;
                rule.Operator = (SmartPlaylistOperatorType)row.Operator.SelectedItem;
                rule.Value = row.Value.Text;
                _property.Rules.Add(rule);
            }
            _property.ExceedLimit = checkBoxLimit.Checked;
            _property.LimitValue = (int)numericLimitValue.Value;
            _property.LimitType = (SmartPlaylistLimitType)comboBoxLimitType.SelectedItem;
            _property.SortOrder = (SmartPlaylistSortOrderType)comboBoxSortOrder.SelectedItem;
            _property.SortOrderReverce = checkBoxReverse.Checked;
            _property.AutoUpdate = checkBoxAutoUpdate.Checked;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Items are the boxed enum values themselves, so SelectedItem can be cast back to the
        /// enum; DropDownList allows no free text and index 0 is selected up front.
        /// </summary>
        private static ComboBox newEnumComboBox(Type enumType, int width)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Width = width;
            foreach (object value in Enum.GetValues(enumType))
            {
                comboBox.Items.Add(value);
            }
            comboBox.SelectedIndex = 0;
            return comboBox;
        }

        /// <summary>
        /// OK has no DialogResult of its own so buttonOk_Click can keep the dialog open on a bad
        /// name, while Cancel closes without touching the property.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.checkBoxUseRules = new CheckBox();
            this.comboBoxMatch = new ComboBox();
            this.panelRules = new FlowLayoutPanel();
            this.buttonAddRule = new Button();
            this.checkBoxLimit = new CheckBox();
            this.numericLimitValue = new NumericUpDown();
            this.comboBoxLimitType = newEnumComboBox(typeof(SmartPlaylistLimitType), 100);
            this.comboBoxLimitType.Items.Remove(SmartPlaylistLimitType.None);
            this.labelSortOrder = new Label();
            this.comboBoxSortOrder = newEnumComboBox(typeof(SmartPlaylistSortOrderType), 120);
            this.checkBoxReverse = new CheckBox();
            this.checkBoxAutoUpdate = new CheckBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(16, 19);
            this.labelName.Text = "Name";
            this.textBoxName.Location = new Point(96, 16);
            this.textBoxName.Size = new Size(300, 20);
            this.checkBoxUseRules.AutoSize = true;
            this.checkBoxUseRules.Location = new Point(16, 48);
            this.checkBoxUseRules.Text = "Match";
            this.comboBoxMatch.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxMatch.Items.AddRange(new object[] { "all of the rules", "any of the rules" });
            this.comboBoxMatch.Location = new Point(96, 46);
            this.comboBoxMatch.Width = 140;
            this.panelRules.AutoScroll = true;
            this.panelRules.BorderStyle = BorderStyle.FixedSingle;
            this.panelRules.FlowDirection = FlowDirection.TopDown;
            this.panelRules.Location = new Point(16, 76);
            this.panelRules.Size = new Size(480, 140);
            this.panelRules.WrapContents = false;
            this.buttonAddRule.Location = new Point(472, 222);
            this.buttonAddRule.Size = new Size(24, 22);
            this.buttonAddRule.Text = "+";
            this.buttonAddRule.Click += delegate(object sender, EventArgs e) { addRuleRow(new SmartPlaylistRuleRecord()); };
            this.checkBoxLimit.AutoSize = true;
            this.checkBoxLimit.Location = new Point(16, 254);
            this.checkBoxLimit.Text = "Limit to";
            this.numericLimitValue.Location = new Point(96, 252);
            this.numericLimitValue.Maximum = 999999;
            this.numericLimitValue.Width = 80;
            this.comboBoxLimitType.Location = new Point(184, 252);
            this.labelSortOrder.AutoSize = true;
            this.labelSortOrder.Location = new Point(16, 286);
            this.labelSortOrder.Text = "Selected by";
            this.comboBoxSortOrder.Location = new Point(96, 282);
            this.checkBoxReverse.AutoSize = true;
            this.checkBoxReverse.Location = new Point(224, 284);
            this.checkBoxReverse.Text = "Reverse";
            this.checkBoxAutoUpdate.AutoSize = true;
            this.checkBoxAutoUpdate.Location = new Point(16, 316);
            this.checkBoxAutoUpdate.Text = "Live updating";
            this.buttonOk.Location = new Point(340, 348);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(421, 348);
            this.buttonCancel.Text = "Cancel";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(512, 384);
            this.Controls.AddRange(new Control[] {
                this.labelName, this.textBoxName, this.checkBoxUseRules, this.comboBoxMatch, this.panelRules, this.buttonAddRule,
                this.checkBoxLimit, this.numericLimitValue, this.comboBoxLimitType, this.labelSortOrder, this.comboBoxSortOrder,
                this.checkBoxReverse, this.checkBoxAutoUpdate, this.buttonOk, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmartPlaylistForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
