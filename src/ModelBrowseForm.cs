/*
 * Holds a fixed table of supported player models and shows a modal dialog listing those whose
 * device types overlap a requested type. The constructor filters the table through
 * GetSOLBETORModels, fills the list box and preselects the first entry. The caller reads
 * SelectedModel after the dialog closes with OK, which the OK button, the Enter key or a
 * double-click on the list all produce.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// ターゲットの機種を選ぶダイアログ。使える機種の一覧も持ちます。
    /// </summary>
    public class ModelBrowseForm : IxdavoForm
    {
        /// <summary>
        /// ターゲットの種類
        /// </summary>
        [Flags]
        public enum DeviceType
        {
            USB = 0x01,
            CD = 0x02
        }

        /// <summary>
        /// 使える機種 (機種名, 機種の種類, 使えるターゲット)。機種の種類はターゲットの設定の分岐に使う値です。
        /// </summary>
        private static readonly SOLBETORModel[] _models = new SOLBETORModel[]
        {
            new SOLBETORModel("KME-VX2", string.Empty, DeviceType.USB | DeviceType.CD),
            new SOLBETORModel("Model 07.5", "07.5", DeviceType.USB),
            new SOLBETORModel("Model 08", "08", DeviceType.USB),
            new SOLBETORModel("Model 08TOS", "08TOS", DeviceType.USB),
            new SOLBETORModel("Model 09", "09", DeviceType.USB),
            new SOLBETORModel("Model 09WWN", "09WWN", DeviceType.USB),
            new SOLBETORModel("Model 11JJN", "11JJN", DeviceType.USB),
        };

        /// <summary>
        /// 指定の種類のターゲットで使える機種
        /// </summary>
        public static SOLBETORModel[] GetSOLBETORModels(DeviceType deviceType)
        {
            List<SOLBETORModel> list = new List<SOLBETORModel>();
            foreach (SOLBETORModel model in _models)
            {
                // Any shared flag bit counts, so a model marked USB | CD appears for both a USB
                // and a CD request; with the table above, asking for CD yields only the first
                // entry and asking for USB yields all seven.
                if ((model.DeviceType & deviceType) != 0)
                {
                    list.Add(model);
                }
            }
            return list.ToArray();
        }

        private ListBox listBoxModel;
        private Button buttonOk;
        private Button buttonCancel;

        public ModelBrowseForm(DeviceType deviceType)
        {
            InitializeComponent();
            this.Text = Application.ProductName;
            listBoxModel.Items.AddRange(GetSOLBETORModels(deviceType));
            // With no matching model the list stays unselected, so SelectedModel returns null even
            // after OK.
            if (listBoxModel.Items.Count > 0)
            {
                listBoxModel.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 選んだ機種 (なければ null)
        /// </summary>
        public SOLBETORModel SelectedModel
        {
            get { return listBoxModel.SelectedItem as SOLBETORModel; }
            set { listBoxModel.SelectedItem = value; }
        }

        private void InitializeComponent()
        {
            this.listBoxModel = new ListBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            this.listBoxModel.Location = new Point(16, 16);
            this.listBoxModel.Size = new Size(256, 160);
            this.listBoxModel.DoubleClick += delegate(object sender, EventArgs e) { this.DialogResult = DialogResult.OK; };
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(116, 188);
            this.buttonOk.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(197, 188);
            this.buttonCancel.Text = "Cancel";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(288, 224);
            this.Controls.Add(this.listBoxModel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelBrowseForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
