/*
 * Defines a tree node for video playlist targets that adds no data or behavior of its own. Its
 * three constructors forward every argument unchanged to the matching IxdavoLibraryTargetTreeNode
 * constructors, so only its runtime type sets it apart.
 */
using System;

namespace Zalnodor.Controls
{
    public class IxdavoLibraryTargetVideoPlaylistNode : IxdavoLibraryTargetTreeNode
    {
        public IxdavoLibraryTargetVideoPlaylistNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            UInt32 targetId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            : base(type, text, targetId, iconIndex)
        {
        }

        public IxdavoLibraryTargetVideoPlaylistNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            String driveLetter, UInt32 targetId, Object userData, System.Drawing.Image iconImage)
            : base(type, text, driveLetter, targetId, userData, iconImage)
        {
        }

        /// <summary>
        /// As in the base class, the volume serial ends up as the node's TargetID.
        /// </summary>
        public IxdavoLibraryTargetVideoPlaylistNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            String driveLetter, UInt32 volumeSerial, Object userData,
            IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            : base(type, text, driveLetter, volumeSerial, userData, iconIndex)
        {
        }

    }
}
