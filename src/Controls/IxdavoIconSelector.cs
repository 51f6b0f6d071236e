/*
 * An owner-drawn, multi-column ListBox that shows an array of images as pickable icons and reports
 * the chosen image through its own event. Setting IconImageTable stores the array, grows a shared
 * cell size to fit the largest image, and adds each image as a list item. DrawItem then paints
 * each cell from the array by index, with a gradient frame behind the selected one. A selection
 * change, or a non-left mouse release, raises OnSelectedIconChanged with the image at
 * SelectedIndex; resetSelectState clears the selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Windows.Forms;

namespace Zalnodor.Controls
{
	/// <summary>
	/// ListBox を利用して ImageList から
	/// ステッカーアイコンを選択するためのコントロール
	/// </summary>
	public class IxdavoIconSelector : System.Windows.Forms.ListBox
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// List item i is drawn from element i and reported as element i, so Items and this array
		/// must stay in the same order.
		/// </summary>
		private System.Drawing.Image[] _imageTable = null;

		/// <summary>
		/// Largest width and height seen in any image set through IconImageTable; every cell draws
		/// its image stretched to this size, e.g. images of 16x16 and 32x24 are both drawn at
		/// 32x24.
		/// </summary>
		private int _imageWidth = 0;
		private int _imageHeight = 0;
		/// <summary>
		/// Padding in pixels around each image; the selected background is _imageHeight + 2 *
		/// _margin tall, e.g. 24 + 8 = 32.
		/// </summary>
		private int _margin = 4;

		private SelectedIconChangedEventHandler SelectedIconChangedDelegates;
		public event SelectedIconChangedEventHandler OnSelectedIconChanged
		{
			add{SelectedIconChangedDelegates += value;}
			remove{SelectedIconChangedDelegates -= value;}
		}

		///////////////////////////////////////////////////////////
		// constructor, destructor
		///////////////////////////////////////////////////////////
		public IxdavoIconSelector()
		{
			InitializeComponent();
			this.MouseUp += new MouseEventHandler(IxdavoIconSelector_MouseUp);
		}

		private void IxdavoIconSelector_MouseUp(object sender,// The source of the event
			MouseEventArgs ev)//An MouseEventArgs that contains the event data.
		{
			// A right or middle button release re-sends the notification for the current item,
			// even when the selection did not change.
			if (ev.Button != MouseButtons.Left)
			{
				//左ボタンではない場合
				this.IxdavoIconSelector_SelectedIndexChanged(sender, ev);
			}
		}
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// IxdavoIconSelector
			// 
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IxdavoIconSelector));
            resources.ApplyResources(this, "$this");
			this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.MinimumSize = new System.Drawing.Size(80, 60);
			this.MultiColumn = true;
			this.DrawItem += new DrawItemEventHandler(this.IxdavoIconSelector_DrawItem);
			this.SelectedIndexChanged += new System.EventHandler(this.IxdavoIconSelector_SelectedIndexChanged);
			this.ResumeLayout(false);

		}
		#endregion

		public void resetSelectState()
		{
			// Setting -1 raises SelectedIndexChanged, but the handler's range check returns, so no
			// icon event is sent; Invalidate repaints to remove the gradient.
			this.SelectedIndex = -1;
			this.Invalidate();
		}
       
		public Image[] IconImageTable
		{
			get{return _imageTable;}
			set
			{
				// A null array is ignored and the previous table stays.
				if(value == null) return;
				_imageTable = value;

				foreach(Image image in _imageTable)
				{
					if(_imageWidth < image.Size.Width) _imageWidth = image.Size.Width;
					if(_imageHeight < image.Size.Height) _imageHeight = image.Size.Height;

					Items.Add(image);
				}
			}
		}

		private void IxdavoIconSelector_DrawItem(object sender, DrawItemEventArgs e)
		{
			if(_imageTable == null) return;
			// DrawItem can arrive with index -1, for example on an empty list, so indices outside
			// the array are skipped.
			if(0 > e.Index || e.Index >= _imageTable.Length) return;
			
			ixdavoIconSelector_DrawItemBackground(e);
			ixdavoIconSelector_DrawItemForeground(e);
		}

		private void ixdavoIconSelector_DrawItemBackground(DrawItemEventArgs ev)
		{
			if((ev.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				Rectangle oldRect = ev.Bounds;
				// The gradient's height is the image plus both margins, not the item's full
				// bounds.
				Rectangle middleRect = new Rectangle(oldRect.Left,
					ev.Bounds.Top, ev.Bounds.Width, _imageHeight + _margin * 2);
				using (LinearGradientBrush ectBrush = new LinearGradientBrush(middleRect,
					Color.White, Color.SkyBlue, LinearGradientMode.ForwardDiagonal))
				{
					ev.Graphics.FillRectangle(ectBrush, middleRect);
					// Width and height are reduced by one because DrawRectangle covers one extra
					// pixel on the right and bottom edges.
					ev.Graphics.DrawRectangle(Pens.Blue, new Rectangle(middleRect.Left, middleRect.Top, middleRect.Width - 1, middleRect.Height - 1));
				}
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(this.BackColor))
				{
					ev.Graphics.FillRectangle(brush, ev.Bounds);
				}
			}
		}

		private void ixdavoIconSelector_DrawItemForeground(DrawItemEventArgs ev)
		{
			// The image is offset by the margin and scaled to the shared maximum size.
			ev.Graphics.DrawImage(_imageTable[ev.Index],
				new Rectangle(ev.Bounds.Left + _margin, ev.Bounds.Top + _margin, _imageWidth, _imageHeight));
		}

		private void IxdavoIconSelector_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(_imageTable == null) return;
			if(SelectedIndex < 0 || SelectedIndex >= _imageTable.Length) return;

			if(SelectedIconChangedDelegates == null) return;
			// Handlers receive the image object from the table itself.
			this.SelectedIconChangedDelegates(this, new SelectedIconChangedEventArgs(_imageTable[SelectedIndex]));
			this.Invalidate();
		}
	}
}
