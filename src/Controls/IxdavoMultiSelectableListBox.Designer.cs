namespace Zalnodor.Controls
{
  partial class IxdavoMultiSelectableListBox
  {
    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // IxdavoMultiSelectableListBox
      // 
      this.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
      this.ItemHeight = 16;
      this.BackColor = System.Drawing.Color.White;
      this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
