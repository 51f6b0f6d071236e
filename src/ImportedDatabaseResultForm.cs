/*
 * A dialog shown after an import that lists targets and their playlists as a two-level tree. For
 * each dictionary value there is one parent node, drawn with the target's Image and name. Each of
 * its playlists becomes a child node, drawn with an int icon index. The tree is then fully
 * expanded. The OK button closes the form with DialogResult.Cancel. DeletePlaylisItem and
 * DeleteTargetPlaylistItem are read-only holders that carry this data in.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Zalnodor.Controls;

namespace Zalnodor
{
	/// <summary>
	/// インポート完了後に表示する情報ダイアログ
	/// </summary>
	public class ImportedDatabaseResultForm : IxdavoForm
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelDescription;
		private Button buttonOk;
		private IxdavoBasicTreeView deletePlaylistTreeView;

		public ImportedDatabaseResultForm(Dictionary<uint,DeleteTargetPlaylistItem> dict,IxdavoImgaeList iconImageList)
		{
			InitializeComponent();
			// deletePlaylistTreeView is created in InitializeComponent, so this call must come
			// after it.
			InitTreeView(dict, iconImageList);
		}

		/// <summary>
		/// Nodes are added to whatever the tree already holds, so each call appends to the tree.
		/// </summary>
		public void InitTreeView(Dictionary<uint, DeleteTargetPlaylistItem> dict, IxdavoImgaeList iconImageList)
		{
			deletePlaylistTreeView.IconImageList = iconImageList;

			// The uint keys only select entries and are never shown. Parent nodes appear in the
			// dictionary's enumeration order.
			foreach (uint database in dict.Keys)
			{
				DeleteTargetPlaylistItem item = dict[database];
				IxdavoBasicTreeNode deleteTarget = new IxdavoBasicTreeNode(item.TargetIcon);
				deleteTarget.Text = item.TargetName;

				foreach (DeletePlaylisItem playlist in item.PlaylistInfos)
				{
					IxdavoBasicTreeNode deletePlaylistNode = new IxdavoBasicTreeNode(playlist.IconIndex);
					deletePlaylistNode.Text = playlist.PlaylistName;
					deleteTarget.Nodes.Add(deletePlaylistNode);
				}

				deletePlaylistTreeView.Nodes.Add(deleteTarget);
			}
			// Expanding every node shows all playlists without any clicks; an empty dictionary
			// leaves the tree blank.
			deletePlaylistTreeView.ExpandAll();

		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// 破棄するリソースがある場合 true を返します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナでサポートされている Windows フォーム デザイナのメソッド
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportedDatabaseResultForm));
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.deletePlaylistTreeView = new IxdavoBasicTreeView();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // deletePlaylistTreeView
            // 
            resources.ApplyResources(this.deletePlaylistTreeView, "deletePlaylistTreeView");
            this.deletePlaylistTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.deletePlaylistTreeView.HotColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(231)))), ((int)(((byte)(238)))));
            this.deletePlaylistTreeView.HotColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(231)))), ((int)(((byte)(238)))));
            this.deletePlaylistTreeView.HotGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.deletePlaylistTreeView.IconImageList = null;
            this.deletePlaylistTreeView.ImageMinus = Zalnodor.CommonImageResource.ButtonMinus;
            this.deletePlaylistTreeView.ImagePlus = Zalnodor.CommonImageResource.ButtonPlus;
            this.deletePlaylistTreeView.Name = "deletePlaylistTreeView";
            this.deletePlaylistTreeView.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(161)))), ((int)(((byte)(186)))), ((int)(((byte)(224)))));
            this.deletePlaylistTreeView.SelectionActiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(120)))), ((int)(((byte)(150)))));
            this.deletePlaylistTreeView.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.deletePlaylistTreeView.SelectionDeactiveColorEnd = System.Drawing.Color.WhiteSmoke;
            this.deletePlaylistTreeView.SelectionDeactiveColorStart = System.Drawing.Color.LightGray;
            this.deletePlaylistTreeView.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.deletePlaylistTreeView.ShowLines = false;
            this.deletePlaylistTreeView.UseDragImage = false;
            // 
            // ImportedDatabaseResultForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.Controls.Add(this.deletePlaylistTreeView);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.labelDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportedDatabaseResultForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion

    }
}

namespace Zalnodor
{
	public class DeletePlaylisItem
	{
		string _name;
		Controls.IxdavoLibraryTargetTreeViewNodeIconIndex _index;

		public DeletePlaylisItem(string playlistName, Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
		{
			_name = playlistName;
			_index = iconIndex;
		}

		public string PlaylistName
		{
			get
			{
				return _name;
			}
		}

		/// <summary>
		/// Returns the enum as int because IxdavoBasicTreeNode is built from an int index here.
		/// </summary>
		public int IconIndex
		{
			get
			{
				return (int)_index;
			}
		}
	}

	public class DeleteTargetPlaylistItem
	{
		string _targetName;
		IList<DeletePlaylisItem> _list;
		Image _targetIcon;

		public DeleteTargetPlaylistItem(string targetName, Image icon, IList<DeletePlaylisItem> playlistInfos)
		{
			_targetName = targetName;
			_targetIcon = icon;
			// The caller's list is kept by reference, so changes made to it later show up through
			// PlaylistInfos.
			_list = playlistInfos;
		}

		public string TargetName
		{
			get
			{
				return _targetName;
			}
		}

		public Image TargetIcon
		{
			get
			{
				return _targetIcon;
			}
		}

		public IList<DeletePlaylisItem> PlaylistInfos
		{
			get
			{
				return _list;
			}
		}
	}


}
