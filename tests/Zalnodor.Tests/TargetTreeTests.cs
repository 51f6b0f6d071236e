/*
 * Exercises the library and target tree on its own, without the main window. NewTree adds a
 * library node with its two fixed children and one music category holding one entry. The tests
 * then add, select, change and remove targets by ID, and unregistered or flash-update drives by
 * drive letter, checking node order, node types and what the selection reports.
 */
using System.Threading.Tasks;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class TargetTreeTests
    {
        static IxdavoLibraryTargetTreeView NewTree()
        {
            var tree = new IxdavoLibraryTargetTreeView();
            tree.SetupControl("Library", "All songs", "All videos");
            var cl = new MusicCategoryList("Soft", "p", IxdavoLibraryTargetTreeViewNodeIconIndex.CategorySoft);
            cl.Add("Calm", "c", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Calm);
            tree.AddMusicCategoryNode(cl);
            return tree;
        }

        [Fact]
        public Task TargetsAndPlaylistsAreAddedChangedAndRemoved()
        {
            return Ui.Run(() =>
            {
                var tree = NewTree();
                // The category is the first child of the all-songs node, and its entry carries "c"
                // as user data.
                var category = (IxdavoLibraryTargetTreeNode)tree.GetLibraryAllSongsNode().Nodes[0];
                Assert.Equal("c", ((IxdavoLibraryTargetTreeViewNodeTag)category.Nodes[0].Tag).UserData);

                var icon = new Bitmap(16, 16);
                tree.AddTargetNode("Player", 7, icon, null, new FlashUpdateTargetUserData(false));
                tree.AddPlaylist(7, "Fav", IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist);
                tree.AddVideoPlaylist(7, "Clips", IxdavoLibraryTargetTreeViewNodeIconIndex.VideoPlaylist);
                var target = tree.GetTargetNode(7);
                Assert.True(target.Initialized);
                // A new target starts with its all-songs and all-videos children, and playlists
                // follow in the order they were added.
                Assert.Equal(new[] { "All songs", "All videos", "Fav", "Clips" }, target.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.IsType<IxdavoLibraryTargetVideoPlaylistNode>(target.Nodes[3]);

                tree.SelectPlaylist(7, "Fav");
                Assert.True(tree.IsPlaylistNodeSelected);
                Assert.Equal(7u, tree.GetSelectedTargetID());
                tree.ReplacePlaylistType(7, "Fav", IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist);
                // Fav is child 2, after the two fixed nodes.
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist, ((IxdavoLibraryTargetTreeNode)target.Nodes[2]).ImageIconIndex);

                // A null name keeps "Player", and the same node object comes back with its
                // flash-update flag changed.
                var changed = tree.ChangeTargetInfo(7, null, icon, new FlashUpdateTargetUserData(true));
                Assert.Same(target, changed);
                Assert.Equal("Player", changed.Text);
                Assert.True(changed.IsFlashUpdateNode);
                // An unknown ID changes nothing and returns null.
                Assert.Null(tree.ChangeTargetInfo(8, "x", icon, null));

                tree.ClearNodes(target);
                // Clearing keeps only the two fixed children.
                Assert.Equal(2, target.Nodes.Count);
                tree.SelectTargetAllSongs(7);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, tree.GetSelectedNodeType());

                Assert.True(tree.RemoveTarget(7u));
                // A second removal finds nothing and returns false.
                Assert.False(tree.RemoveTarget(7u));
                Assert.Null(tree.GetTargetNode(7));
            });
        }

        [Fact]
        public Task UnregisteredDriveIsFoundByLetterAndReplacedOnRegistration()
        {
            return Ui.Run(() =>
            {
                var tree = NewTree();
                var icon = new Bitmap(16, 16);
                tree.AddUnregistTarget("USB", "E:", 1234, icon);
                tree.AddFlashUpdateTarget("SD", "F:", 99, new FlashUpdateTargetUserData(true), icon);
                // Lower-case "e:" still finds the drive added as "E:", a flash-update drive also
                // counts as unregistered, and an empty letter matches nothing.
                Assert.True(tree.IsExistUnregistTarget("e:"));
                Assert.True(tree.IsExistUnregistTarget("F:"));
                Assert.False(tree.IsExistUnregistTarget("G:"));
                Assert.False(tree.IsExistUnregistTarget(""));

                // Node 0 is the library, so node 1 is the first drive added.
                tree.SelectedNode = tree.Nodes[1];
                Assert.True(tree.IsUnregistTargetNode);
                // An unregistered drive has no target ID and reports 0.
                Assert.Equal(0u, tree.GetSelectedTargetID());

                tree.TargetRegistration("E:", 1234, 5, "Player", icon);
                Assert.False(tree.IsExistUnregistTarget("E:"));
                var target = tree.GetTargetNode(5);
                // Registration replaces the drive node in place, at index 1, with an initialized
                // target node.
                Assert.Equal(1, target.Index);
                Assert.Equal(IxdavoLibraryTargetTreeViewNodeType.Target, target.Type);
                Assert.True(target.Initialized);

                Assert.False(tree.RemoveTarget(""));
                Assert.True(tree.RemoveTarget("F:"));
                Assert.False(tree.RemoveTarget("F:"));
                // The library node and the registered Player are all that remain.
                Assert.Equal(2, tree.Nodes.Count);
            });
        }
    }
}
