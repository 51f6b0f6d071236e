using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 左ナビのライブラリ/ターゲットツリー。
    /// ルートにライブラリ（全曲＋楽曲カテゴリ、全ビデオ＋ビデオカテゴリ）とターゲットを並べ、
    /// 登録済みターゲットの下に全曲、全ビデオ、プレイリストを置く。
    /// 未登録/フラッシュアップデート待ちのドライブはドライブレターで、登録済みターゲットは
    /// ターゲットＩＤで探す。
    /// </summary>
    public class IxdavoLibraryTargetTreeView : IxdavoBasicTreeView
    {
        /// <summary>ドロップを受け付けるかを決める（hitTreeNode はマウスの下のノード、なければ null）</summary>
        public delegate bool IsAllowedDropDelegate(DragEventArgs e, TreeNode hitTreeNode);
        /// <summary>ドラッグするノードのデータを作る</summary>
        public delegate DataObject CreateDragDataDelegate(ItemDragEventArgs e);
        /// <summary>ドラッグイメージを開始する。開始できたら true。</summary>
        public delegate bool BeginDragImageDelegate(Control control, Rectangle itemRect);
        public delegate void EndDragImageDelegate();
        public delegate void DeleteKeyUpEventHandler(IxdavoLibraryTargetTreeNode deleteNode);

        public IsAllowedDropDelegate IsAllowedDropMethod;
        public CreateDragDataDelegate CreateDragDataMethod;
        public BeginDragImageDelegate BeginDragImageMethod;
        public EndDragImageDelegate EndDragImageMethod;

        /// <summary>ノード選択中に Delete キーを離したときに発生する</summary>
        public event DeleteKeyUpEventHandler DeleteKeyUp;

        private IxdavoLibraryTargetTreeNode _libraryNode;
        private IxdavoLibraryTargetTreeNode _libraryAllSongsNode;
        private IxdavoLibraryTargetTreeNode _libraryAllVideosNode;
        private string _allSongsText = string.Empty;
        private string _allVideosText = string.Empty;
        private int _updateCount = 0;

        #region ライブラリ

        /// <summary>
        /// ツリーを空にしてライブラリのノードを作る。
        /// </summary>
        public void SetupControl(string libraryTitle, string allSongs, string allVideos)
        {
            _allSongsText = allSongs;
            _allVideosText = allVideos;
            Nodes.Clear();
            _libraryNode = new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.Library, libraryTitle, 0, IxdavoLibraryTargetTreeViewNodeIconIndex.None);
            _libraryAllSongsNode = new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs, allSongs, 0, IxdavoLibraryTargetTreeViewNodeIconIndex.None);
            _libraryAllVideosNode = new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos, allVideos, 0, IxdavoLibraryTargetTreeViewNodeIconIndex.None);
            _libraryNode.Nodes.Add(_libraryAllSongsNode);
            _libraryNode.Nodes.Add(_libraryAllVideosNode);
            Nodes.Add(_libraryNode);
            _libraryNode.Expand();
        }

        /// <summary>全曲ノードの下に楽曲カテゴリとその詳細カテゴリを追加する。</summary>
        public void AddMusicCategoryNode(MusicCategoryList list)
        {
            IxdavoLibraryTargetTreeNode parent = CreateCategoryNode(IxdavoLibraryTargetTreeViewNodeType.MusicCategory, list.ParentText, list.ParentCategoryID, list.ParentIconIndex);
            foreach (MusicCategoryItemData item in list.Items)
            {
                parent.Nodes.Add(CreateCategoryNode(IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory, item.Text, item.CategoryID, item.IconIndex));
            }
            _libraryAllSongsNode.Nodes.Add(parent);
        }

        /// <summary>全ビデオノードの下にビデオカテゴリを追加する。</summary>
        internal void AddVideoCategoryNode(VideoCategoryList list)
        {
            IxdavoLibraryTargetTreeNode parent = CreateCategoryNode(IxdavoLibraryTargetTreeViewNodeType.VideoCategory, list.ParentText, list.ParentCategoryID, list.ParentIconIndex);
            foreach (MusicCategoryItemData item in list.Items)
            {
                parent.Nodes.Add(CreateCategoryNode(IxdavoLibraryTargetTreeViewNodeType.VideoCategory, item.Text, item.CategoryID, item.IconIndex));
            }
            _libraryAllVideosNode.Nodes.Add(parent);
        }

        private static IxdavoLibraryTargetTreeNode CreateCategoryNode(IxdavoLibraryTargetTreeViewNodeType type, string text, string categoryId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            IxdavoLibraryTargetTreeNode node = new IxdavoLibraryTargetTreeNode(type, text, 0, iconIndex);
            node.Tag = new IxdavoLibraryTargetTreeViewNodeTag(type, iconIndex, categoryId);
            return node;
        }

        public TreeNode GetLibraryAllSongsNode()
        {
            return _libraryAllSongsNode;
        }

        public TreeNode GetLibraryAllVideosNode()
        {
            return _libraryAllVideosNode;
        }

        #endregion

        #region ターゲット

        /// <summary>
        /// 登録済みターゲットを、全曲・全ビデオの子ノード付きで追加する。
        /// </summary>
        public void AddTargetNode(string name, uint targetId, Image icon, string driveLetter, FlashUpdateTargetUserData userData)
        {
            Nodes.Add(CreateTargetNode(name, targetId, icon, driveLetter, userData));
        }

        private IxdavoLibraryTargetTreeNode CreateTargetNode(string name, uint targetId, Image icon, string driveLetter, object userData)
        {
            IxdavoLibraryTargetTreeNode node = new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.Target, name, driveLetter ?? string.Empty, targetId, userData, icon);
            node.Initialized = true;
            node.Nodes.Add(new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, _allSongsText, targetId, IxdavoLibraryTargetTreeViewNodeIconIndex.None));
            node.Nodes.Add(new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos, _allVideosText, targetId, IxdavoLibraryTargetTreeViewNodeIconIndex.None));
            return node;
        }

        /// <summary>未登録のリムーバブルドライブを追加する。</summary>
        public void AddUnregistTarget(string name, string driveLetter, uint volumeSerial, Image icon)
        {
            Nodes.Add(new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.UnresistTarget, name, driveLetter, volumeSerial, null, icon));
        }

        /// <summary>フラッシュアップデート待ちの未登録ドライブを追加する。</summary>
        public void AddFlashUpdateTarget(string name, string driveLetter, uint volumeSerial, FlashUpdateTargetUserData userData, Image icon)
        {
            Nodes.Add(new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget, name, driveLetter, volumeSerial, userData, icon));
        }

        private static bool IsDriveNode(IxdavoLibraryTargetTreeNode node)
        {
            return node.Type == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget
                || node.Type == IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget;
        }

        private static bool IsTargetNode(IxdavoLibraryTargetTreeNode node)
        {
            return node.Type == IxdavoLibraryTargetTreeViewNodeType.Target || IsDriveNode(node);
        }

        /// <summary>ドライブレター（"E:"）を持つルートのターゲットノード</summary>
        private IxdavoLibraryTargetTreeNode FindByDrive(string driveLetter, bool unregistOnly)
        {
            if (string.IsNullOrEmpty(driveLetter))
            {
                return null;
            }
            foreach (TreeNode n in Nodes)
            {
                IxdavoLibraryTargetTreeNode node = n as IxdavoLibraryTargetTreeNode;
                if (node != null && IsTargetNode(node) && (!unregistOnly || IsDriveNode(node))
                    && string.Equals(node.DriveLetter, driveLetter, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>未登録（またはフラッシュアップデート待ち）のドライブが表示済みか</summary>
        public bool IsExistUnregistTarget(string driveLetter)
        {
            return FindByDrive(driveLetter, true) != null;
        }

        /// <summary>ドライブレターでターゲットノードを削除する。削除したら true。</summary>
        public bool RemoveTarget(string driveLetter)
        {
            IxdavoLibraryTargetTreeNode node = FindByDrive(driveLetter, false);
            if (node == null)
            {
                return false;
            }
            node.Remove();
            return true;
        }

        /// <summary>ターゲットＩＤでターゲットノードを削除する。削除したら true。</summary>
        public bool RemoveTarget(uint targetId)
        {
            IxdavoLibraryTargetTreeNode node = GetTargetNode(targetId);
            if (node == null)
            {
                return false;
            }
            node.Remove();
            return true;
        }

        /// <summary>ターゲットＩＤ（未登録ドライブはボリュームシリアル）でルートのノードを探す。</summary>
        public IxdavoLibraryTargetTreeNode GetTargetNode(uint targetId)
        {
            IxdavoLibraryTargetTreeNode found = null;
            foreach (TreeNode n in Nodes)
            {
                IxdavoLibraryTargetTreeNode node = n as IxdavoLibraryTargetTreeNode;
                if (node != null && IsTargetNode(node) && node.TargetID == targetId)
                {
                    // 登録済みターゲットを優先する
                    if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
                    {
                        return node;
                    }
                    if (found == null)
                    {
                        found = node;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// ターゲットの名前（null なら変えない）、アイコン、付加情報（null なら変えない）を変える。
        /// 見つからなければ null。
        /// </summary>
        public IxdavoLibraryTargetTreeNode ChangeTargetInfo(uint targetId, string text, Image icon, FlashUpdateTargetUserData userData)
        {
            IxdavoLibraryTargetTreeNode node = GetTargetNode(targetId);
            if (node == null)
            {
                return null;
            }
            if (text != null)
            {
                node.Text = text;
            }
            if (icon != null)
            {
                node.IconImage = icon;
            }
            if (userData != null)
            {
                node.UserData = userData;
            }
            Invalidate();
            return node;
        }

        /// <summary>
        /// 未登録ドライブのノードを、登録したターゲットのノードに置き換える。
        /// </summary>
        public void TargetRegistration(string driveLetter, uint volumeSerial, uint targetId, string name, Image icon)
        {
            IxdavoLibraryTargetTreeNode old = FindByDrive(driveLetter, true);
            int index = Nodes.Count;
            object userData = null;
            string keepDrive = null;
            if (old != null && old.TargetID == volumeSerial)
            {
                index = old.Index;
                userData = old.UserData;
                if (old.IsFlashUpdateNode)
                {
                    keepDrive = old.DriveLetter;
                }
                old.Remove();
            }
            Nodes.Insert(index, CreateTargetNode(name, targetId, icon, keepDrive, userData));
        }

        #endregion

        #region プレイリスト

        private IxdavoLibraryTargetTreeNode GetChildNode(uint targetId, IxdavoLibraryTargetTreeViewNodeType type, string text)
        {
            IxdavoLibraryTargetTreeNode target = GetTargetNode(targetId);
            if (target == null)
            {
                return null;
            }
            foreach (TreeNode n in target.Nodes)
            {
                IxdavoLibraryTargetTreeNode node = n as IxdavoLibraryTargetTreeNode;
                if (node != null && node.Type == type && (text == null || node.Text == text))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>ターゲットの下のプレイリストノードをすべて削除する。</summary>
        public void ClearNodes(IxdavoLibraryTargetTreeNode targetNode)
        {
            for (int i = targetNode.Nodes.Count - 1; i >= 0; i--)
            {
                IxdavoLibraryTargetTreeNode node = targetNode.Nodes[i] as IxdavoLibraryTargetTreeNode;
                if (node != null && node.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    node.Remove();
                }
            }
        }

        public void AddPlaylist(uint targetId, string name, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            IxdavoLibraryTargetTreeNode target = GetTargetNode(targetId);
            if (target != null)
            {
                target.Nodes.Add(new IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType.Playlist, name, targetId, iconIndex));
            }
        }

        public void AddVideoPlaylist(uint targetId, string name, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            IxdavoLibraryTargetTreeNode target = GetTargetNode(targetId);
            if (target != null)
            {
                target.Nodes.Add(new IxdavoLibraryTargetVideoPlaylistNode(IxdavoLibraryTargetTreeViewNodeType.Playlist, name, targetId, iconIndex));
            }
        }

        /// <summary>プレイリストのアイコン（種類）を変える。</summary>
        public void ReplacePlaylistType(uint targetId, string name, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            IxdavoLibraryTargetTreeNode node = GetChildNode(targetId, IxdavoLibraryTargetTreeViewNodeType.Playlist, name);
            if (node != null)
            {
                node.ImageIconIndex = iconIndex;
                Invalidate();
            }
        }

        public void SelectTargetAllSongs(uint targetId)
        {
            SelectIfFound(GetChildNode(targetId, IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, null));
        }

        public void SelectTargetAllVideos(uint targetId)
        {
            SelectIfFound(GetChildNode(targetId, IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos, null));
        }

        public void SelectPlaylist(uint targetId, string name)
        {
            if (name != null)
            {
                SelectIfFound(GetChildNode(targetId, IxdavoLibraryTargetTreeViewNodeType.Playlist, name));
            }
        }

        private void SelectIfFound(TreeNode node)
        {
            if (node != null)
            {
                SelectedNode = node;
            }
        }

        #endregion

        #region 選択

        public IxdavoLibraryTargetTreeNode GetSelectedNode()
        {
            return SelectedNode as IxdavoLibraryTargetTreeNode;
        }

        public IxdavoLibraryTargetTreeViewNodeType GetSelectedNodeType()
        {
            IxdavoLibraryTargetTreeNode node = GetSelectedNode();
            return (node != null) ? node.Type : IxdavoLibraryTargetTreeViewNodeType.Library;
        }

        /// <summary>選択中の登録済みターゲット（またはその子）のＩＤ。ライブラリや未登録ドライブなら 0。</summary>
        public uint GetSelectedTargetID()
        {
            IxdavoLibraryTargetTreeNode node = GetSelectedNode();
            if (node == null)
            {
                return 0;
            }
            switch (node.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    return node.TargetID;
            }
            return 0;
        }

        public bool IsPlaylistNodeSelected
        {
            get { return GetSelectedNodeType() == IxdavoLibraryTargetTreeViewNodeType.Playlist; }
        }

        public bool IsUnregistTargetNode
        {
            get { return GetSelectedNodeType() == IxdavoLibraryTargetTreeViewNodeType.UnresistTarget; }
        }

        #endregion

        #region 更新

        /// <summary>まとめて更新する間、再描画を止める（EndUpdateTreeView と対で呼ぶ）。</summary>
        public void BeginUpdateTreeView()
        {
            if (_updateCount++ == 0)
            {
                BeginUpdate();
            }
        }

        public void EndUpdateTreeView()
        {
            if (_updateCount > 0 && --_updateCount == 0)
            {
                EndUpdate();
            }
        }

        /// <summary>BeginUpdateTreeView 中で表示がまだ更新されていないとき true</summary>
        public bool IsWaitingUpdateDisplay()
        {
            return _updateCount > 0;
        }

        #endregion

        #region 操作

        /// <summary>名前を変えられるのはターゲットとプレイリストだけ</summary>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = e.Node as IxdavoLibraryTargetTreeNode;
            if (node == null || (node.Type != IxdavoLibraryTargetTreeViewNodeType.Target && node.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist))
            {
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            IxdavoLibraryTargetTreeNode node = GetSelectedNode();
            if (e.KeyCode == Keys.Delete && node != null && !node.IsEditing && DeleteKeyUp != null)
            {
                DeleteKeyUp(node);
            }
        }

        /// <summary>右クリックしたノードを選択してからコンテキストメニューを出す</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = GetNodeAt(e.Location);
                if (node != null)
                {
                    SelectedNode = node;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            TreeNode node = e.Item as TreeNode;
            if (node == null || CreateDragDataMethod == null)
            {
                return;
            }
            DataObject data = CreateDragDataMethod(e);
            if (data == null)
            {
                return;
            }
            bool dragImage = UseDragImage && BeginDragImageMethod != null && BeginDragImageMethod(this, node.Bounds);
            DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
            if (dragImage && EndDragImageMethod != null)
            {
                EndDragImageMethod();
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            UpdateDropEffect(e);
            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            UpdateDropEffect(e);
            base.OnDragOver(e);
        }

        private void UpdateDropEffect(DragEventArgs e)
        {
            TreeNode hit = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
            if (IsAllowedDropMethod != null && IsAllowedDropMethod(e, hit))
            {
                e.Effect = ((e.AllowedEffect & DragDropEffects.Copy) != 0) ? DragDropEffects.Copy : (e.AllowedEffect & DragDropEffects.Move);
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        #endregion
    }
}
