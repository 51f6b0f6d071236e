/*
 * Represents one node of a library-target tree. It adds to the basic tree node a node type, a
 * target number, a drive letter, an opaque user object and an initialized flag. Each constructor
 * names the node after its type and passes either an icon index or an image to the base class.
 * IsFlashUpdateNode reads the user object to decide whether the node is a flash-update node.
 */
using System;

namespace Zalnodor.Controls
{
    public class IxdavoLibraryTargetTreeNode : IxdavoBasicTreeNode
    {
        /// <summary>
        /// Also copied into Name by every constructor, but setting Type later does not update Name.
        /// </summary>
        private IxdavoLibraryTargetTreeViewNodeType _type;
        /// <summary>
        /// Stays empty when the first constructor is used.
        /// </summary>
        private String _driveLetter = String.Empty;
        private UInt32 _targetId;
        private Object _userData = null;
        private bool _initialized = false;

        /// <summary>
        /// Leaves the drive letter empty and the user object null, and casts the icon enum to int
        /// for the base index.
        /// </summary>
        public IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            UInt32 targetId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            : base((int)iconIndex)
        {
            this.Name = type.ToString();
            this.Text = text;

            _type = type;
            _targetId = targetId;
        }

        public IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            String driveLetter, UInt32 targetId, Object userData, System.Drawing.Image iconImage)
            : base(iconImage)
        {
            this.Name = type.ToString();
            this.Text = text;

            _type = type;
            _driveLetter = driveLetter;
            _targetId = targetId;
            _userData = userData;
        }

        /// <summary>
        /// Stores the volume serial in the same field as a target ID, so TargetID returns the
        /// serial for nodes built this way.
        /// </summary>
        public IxdavoLibraryTargetTreeNode(IxdavoLibraryTargetTreeViewNodeType type, String text,
            String driveLetter, UInt32 volumeSerial, Object userData,
            IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            : base((int)iconIndex)
        {
            this.Name = type.ToString();
            this.Text = text;

            _type = type;
            _driveLetter = driveLetter;
            _targetId = volumeSerial;
            _userData = userData;
        }

        public IxdavoLibraryTargetTreeViewNodeType Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        public UInt32 TargetID
        {
            get { return this._targetId; }
            set { this._targetId = value; }
        }

        public IxdavoLibraryTargetTreeViewNodeIconIndex ImageIconIndex
        {
            // Casts the base integer index back to the enum, and an index with no matching member
            // still casts without error.
            get { return (IxdavoLibraryTargetTreeViewNodeIconIndex)this.IconIndex; }
            set { this.IconIndex = (int)value; }
        }

        public String DriveLetter
        {
            get { return this._driveLetter; }
            set { this._driveLetter = value; }
        }

        public Object UserData
        {
            get { return this._userData; }
            set { this._userData = value; }
        }

        public bool IsFlashUpdateNode
        {
            get
            {
                // Stays false for a null user object, for an object that is not
                // FlashUpdateTargetUserData (the failed cast is caught below), and when
                // bUpdateMedia is false.
                bool result = false;
                if (_userData != null)
                {
                    try
                    {
                        FlashUpdateTargetUserData data = (FlashUpdateTargetUserData)_userData;
                        if (data.bUpdateMedia)
                        {
                            result = true;
                        }
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Only stored here, and nothing in this class sets it to true.
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }
    }
}
