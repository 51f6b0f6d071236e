/*
 * Registers a USB target through a modal dialog and hands back a TargetSettingInfo. The
 * constructor shows the drive line, the proposed name and a default icon, and preselects the first
 * USB model that ModelBrowseForm.GetSOLBETORModels returns; the icon and model buttons open
 * sub-dialogs that replace these only when they close with OK. buttonOk_Click checks the name and
 * model, folds the checked file types into a FileMask and only then stores the result, so after
 * Cancel TargetSettingInfo is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// USB ターゲットの登録ダイアログ。名前・アイコン・機種・転送するファイルの種類を決め、
    /// OK で閉じると TargetSettingInfo に入っています。
    /// </summary>
    public class TargetInitWizardForm : IxdavoForm
    {
        private Label labelDrive;
        private Label labelName;
        private TextBox textBoxName;
        private PictureBox pictureBoxIcon;
        private Button buttonIcon;
        private Label labelModel;
        private TextBox textBoxModel;
        private Button buttonModel;
        private CheckBox checkBoxMP3;
        private CheckBox checkBoxWMA;
        private CheckBox checkBoxWAV;
        private CheckBox checkBoxM4A;
        private CheckBox checkBoxMP4;
        private CheckBox checkBoxWMV;
        private CheckBox checkBoxAVI;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// Stays null when no USB model is listed and the user picks none, and OK then refuses to
        /// close.
        /// </summary>
        private SOLBETORModel _model;
        private TargetSettingInfo _targetSettingInfo;

        /// <param name="volumeSerial">ボリュームシリアル</param>
        /// <param name="targetName">ターゲット名の初期値</param>
        /// <param name="totalSize">全容量の表示文字列</param>
        /// <param name="freeSize">空き容量の表示文字列</param>
        public TargetInitWizardForm(string volumeSerial, string targetName, string totalSize, string freeSize)
        {
            InitializeComponent();
            this.Text = Application.ProductName;
            // With serial "ABCD", free "1.2 GB" and total "4 GB" this reads "ABCD  1.2 GB / 4 GB "
            // followed by the free-area text.
            labelDrive.Text = string.Format("{0}  {1} / {2} {3}", volumeSerial, freeSize, totalSize, Properties.Resources.String_MemoryStatus_FreeArea);
            textBoxName.Text = targetName;
            pictureBoxIcon.Image = CommonImageResource.TargetIcon_SD1;
            SOLBETORModel[] models = ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB);
            if (models.Length > 0)
            {
                setModel(models[0]);
            }
        }

        /// <summary>
        /// 決めた内容 (OK で閉じたときのみ)
        /// </summary>
        public TargetSettingInfo TargetSettingInfo
        {
            get { return _targetSettingInfo; }
        }

        private void setModel(SOLBETORModel model)
        {
            _model = model;
            textBoxModel.Text = model.ModelName;
        }

        private void buttonIcon_Click(object sender, EventArgs e)
        {
            using (SelectIconForm frm = new SelectIconForm(pictureBoxIcon.Image, true))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    pictureBoxIcon.Image = frm.SelectedImage;
                }
            }
        }

        private void buttonModel_Click(object sender, EventArgs e)
        {
            using (ModelBrowseForm frm = new ModelBrowseForm(ModelBrowseForm.DeviceType.USB))
            {
                // The current model is preselected, and a null selection is ignored even after OK,
                // so _model never goes back to null.
                frm.SelectedModel = _model;
                if (frm.ShowDialog(this) == DialogResult.OK && frm.SelectedModel != null)
                {
                    setModel(frm.SelectedModel);
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Whitespace-only names are rejected and the dialog stays open; the trimmed name goes
            // into the result, but the text box keeps what was typed.
            string name = textBoxName.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(this, Properties.Resources.String_NoTargetName, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (_model == null)
            {
                MessageBox.Show(this, Properties.Resources.String_ModelName_NotSpecified, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // For example, MP3 and WMA checked gives MP3 | WMA; with nothing checked the mask
            // stays None and OK still accepts it.
            FileMask mask = FileMask.None;
            if (checkBoxMP3.Checked) mask |= FileMask.MP3;
            if (checkBoxWMA.Checked) mask |= FileMask.WMA;
            if (checkBoxWAV.Checked) mask |= FileMask.WAV;
            if (checkBoxM4A.Checked) mask |= FileMask.M4A;
            if (checkBoxMP4.Checked) mask |= FileMask.MP4;
            if (checkBoxWMV.Checked) mask |= FileMask.WMV;
            if (checkBoxAVI.Checked) mask |= FileMask.AVI;

            TargetSettingInfo info = new TargetSettingInfo();
            info.targetName = name;
            info.targetIcon = pictureBoxIcon.Image;
            info.mediaFormatMask = mask;
            info.modelName = _model.ModelName;
            info.modelType = _model.ModelType;
            _targetSettingInfo = info;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Adds the check box to the form itself and starts it checked, so every file type is
        /// selected by default and InitializeComponent does not add these again.
        /// </summary>
        private CheckBox newFileTypeCheckBox(string text, int x, int y)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Checked = true;
            checkBox.Location = new Point(x, y);
            checkBox.Text = text;
            this.Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>
        /// OK has no DialogResult so validation can keep the dialog open; Cancel closes with
        /// Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDrive = new Label();
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.pictureBoxIcon = new PictureBox();
            this.buttonIcon = new Button();
            this.labelModel = new Label();
            this.textBoxModel = new TextBox();
            this.buttonModel = new Button();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            this.labelDrive.AutoSize = true;
            this.labelDrive.Location = new Point(16, 16);
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(16, 48);
            this.labelName.Text = "Name";
            this.textBoxName.Location = new Point(96, 44);
            this.textBoxName.Size = new Size(200, 20);
            this.pictureBoxIcon.Location = new Point(96, 76);
            this.pictureBoxIcon.Size = new Size(48, 48);
            this.pictureBoxIcon.SizeMode = PictureBoxSizeMode.Zoom;
            this.buttonIcon.Location = new Point(152, 88);
            this.buttonIcon.Text = "Icon...";
            this.buttonIcon.Click += new EventHandler(this.buttonIcon_Click);
            this.labelModel.AutoSize = true;
            this.labelModel.Location = new Point(16, 140);
            this.labelModel.Text = "Model";
            this.textBoxModel.Location = new Point(96, 136);
            this.textBoxModel.ReadOnly = true;
            this.textBoxModel.Size = new Size(200, 20);
            this.buttonModel.Location = new Point(304, 134);
            this.buttonModel.Size = new Size(32, 24);
            this.buttonModel.Text = "...";
            this.buttonModel.Click += new EventHandler(this.buttonModel_Click);
            this.checkBoxMP3 = newFileTypeCheckBox("MP3", 16, 172);
            this.checkBoxWMA = newFileTypeCheckBox("WMA", 80, 172);
            this.checkBoxWAV = newFileTypeCheckBox("WAV", 144, 172);
            this.checkBoxM4A = newFileTypeCheckBox("M4A", 208, 172);
            this.checkBoxMP4 = newFileTypeCheckBox("MP4", 16, 196);
            this.checkBoxWMV = newFileTypeCheckBox("WMV", 80, 196);
            this.checkBoxAVI = newFileTypeCheckBox("AVI", 144, 196);
            this.buttonOk.Location = new Point(180, 232);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(261, 232);
            this.buttonCancel.Text = "Cancel";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(352, 268);
            this.Controls.Add(this.labelDrive);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.buttonIcon);
            this.Controls.Add(this.labelModel);
            this.Controls.Add(this.textBoxModel);
            this.Controls.Add(this.buttonModel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TargetInitWizardForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
