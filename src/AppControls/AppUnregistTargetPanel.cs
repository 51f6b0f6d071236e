/*
 * A white, bordered panel that exposes its two buttons and description label as public fields, so
 * the hosting code can attach their events.
 */
using System.Windows.Forms;
using Zalnodor.Common;

namespace Zalnodor.AppControls 
{
	/// <summary>
	/// Summary description for AppUnregistTargetPanel.
	/// </summary>
	public partial class AppUnregistTargetPanel : AppControlBase
	{
		public Button ButtonCreateDatabase;
		public Button ButtonRegist;
		public Label DescriptionLabel;

		private System.Windows.Forms.ToolTip toolTip;

		public AppUnregistTargetPanel()
		{
			InitializeComponent();
		}

	}
}
