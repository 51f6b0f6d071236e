/*
 * Builds the search bar in code. It has three small picture-box icons on the left, a search text
 * box, a clear button on the right, and a star-rating button that lies over the start of the text
 * box and starts hidden. Positions are computed from the 300x44 size set first, and anchors keep
 * the text box stretching and the clear button pinned right when the panel is resized. OnPaint
 * draws a single frame around the input row.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor.AppControls
{
	/// <summary>
	/// 検索バー。検索項目の選択アイコン、検索文字列、消去ボタンと、★検索のときに
	/// 文字列欄の位置に出す★選択ボタンを持つ。
	/// </summary>
	public class AppSearchPanel : AppControlBase
	{
		public PictureBox SearchIcon;
		public PictureBox SelectedItemIcon;
		public PictureBox SelectItemList;
		public IxdavoSearchTextBox SearchText;
		public IxdavoImageButton ButtonDeleteSearchText;
		public IxdavoStarRatingButton SearchFavoriteButton;
		public ToolTip toolTip;

		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

		public AppSearchPanel()
		{
			this.toolTip = new ToolTip(this.components);
			// This must come before the children are created, because the text box width and the
			// clear button's x below are computed from this.Width, here 300.
			this.Size = new Size(300, 44);

			this.SearchIcon = CreateIcon("SearchIcon", new Rectangle(6, 14, 16, 16), null);
			this.SelectedItemIcon = CreateIcon("SelectedItemIcon", new Rectangle(26, 14, 16, 16), CommonImageResource.sar_all);
			this.SelectItemList = CreateIcon("SelectItemList", new Rectangle(42, 14, 12, 16), CommonImageResource.library_yajirushi);
			this.SelectItemList.Cursor = Cursors.Hand;

			this.SearchText = new IxdavoSearchTextBox();
			this.SearchText.Name = "SearchText";
			// The width is 300 - 58 - 28 = 214, so the box spans x 58 to 272. Anchoring both left
			// and right keeps both gaps as the panel grows or shrinks.
			this.SearchText.Bounds = new Rectangle(58, 15, this.Width - 58 - 28, 16);
			this.SearchText.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.Controls.Add(this.SearchText);

			this.ButtonDeleteSearchText = new IxdavoImageButton();
			this.ButtonDeleteSearchText.Name = "ButtonDeleteSearchText";
			// x = 300 - 24 = 276, so the button spans 276 to 292, 4 pixels right of the text box.
			// Anchored right, it moves with the panel's right edge.
			this.ButtonDeleteSearchText.Bounds = new Rectangle(this.Width - 24, 14, 16, 16);
			this.ButtonDeleteSearchText.Anchor = AnchorStyles.Right | AnchorStyles.Top;
			this.ButtonDeleteSearchText.BackColor = Color.Transparent;
			this.ButtonDeleteSearchText.UncheckedNormalImage = CommonImageResource.favorite_clear;
			this.ButtonDeleteSearchText.UncheckedInactiveImage = CommonImageResource.favorite_clear_disable;
			this.ButtonDeleteSearchText.Enabled = false;
			this.ButtonDeleteSearchText.TabStop = false;
			this.Controls.Add(this.ButtonDeleteSearchText);

			// 文字列欄の位置に重ねる（表示はホストが切り替える）
			this.SearchFavoriteButton = new IxdavoStarRatingButton();
			this.SearchFavoriteButton.Name = "SearchFavoriteButton";
			// Placed at SearchText.Left + 4 = 62. No Anchor is set, so it keeps the default
			// top-left anchor and stays at that spot on resize.
			this.SearchFavoriteButton.Location = new Point(this.SearchText.Left + 4, 13);
			this.SearchFavoriteButton.BackColor = Color.White;
			this.SearchFavoriteButton.Visible = false;
			this.Controls.Add(this.SearchFavoriteButton);
			// Controls.Add puts a new control at the back of the z-order. Without BringToFront,
			// the text box would draw over this button whenever both are visible.
			this.SearchFavoriteButton.BringToFront();
		}

		/// <summary>
		/// Adds a transparent picture box with its image centred. A null image, as passed for
		/// SearchIcon, shows nothing.
		/// </summary>
		private PictureBox CreateIcon(string name, Rectangle bounds, Image image)
		{
			PictureBox icon = new PictureBox();
			icon.Name = name;
			icon.Bounds = bounds;
			icon.Image = image;
			icon.SizeMode = PictureBoxSizeMode.CenterImage;
			icon.BackColor = Color.Transparent;
			this.Controls.Add(icon);
			return icon;
		}

		/// <summary>入力欄を囲む枠</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// DrawRectangle covers width + 1 pixels. At a panel width of 300 the frame therefore
			// runs from x 2 to 297 and y 10 to 34, enclosing the icons at y 14 to 30 and the text
			// box at 15 to 31.
			Rectangle frame = new Rectangle(2, 10, this.Width - 5, 24);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
