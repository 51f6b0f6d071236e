/*
 * Tag objects and plain data holders for tree nodes and playlists.
 * IxdavoLibraryTargetTreeViewNodeTag extends a base tag built from an icon index or an Image, and
 * adds a node type, a numeric ID, a drive letter and an untyped UserData. Which of these fields
 * are filled depends on the constructor used. MusicCategoryList groups MusicCategoryItemData
 * entries under a parent text, ID and icon, and VideoCategoryList reuses it unchanged.
 * PlaylistRowOrderChaged records one playlist row's ID, number, selection and playback flags and
 * can copy itself, while PlaylistTypeInfo pairs a type and a subtype read-only.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Zalnodor.Controls;

namespace Zalnodor.Controls
{
	/// <summary>
	/// Four constructors fill different subsets of the fields; readers must know the node kind to
	/// know which getters hold real values.
	/// </summary>
	public class IxdavoLibraryTargetTreeViewNodeTag : IxdavoBasicTreeViewNodeTag
		{
			//メンバ宣言

			private IxdavoLibraryTargetTreeViewNodeType _type;
            /// <summary>
            /// Holds the target ID in the first two constructors and the volume serial in the drive
            /// constructor; it stays 0 when the category constructor is used.
            /// </summary>
            private uint _targetId;
            /// <summary>
            /// Stays the empty string unless the drive constructor sets it.
            /// </summary>
            private string _driveLetter = string.Empty;
            /// <summary>
            /// Holds the userData argument of the drive constructor or the categoryID string of the
            /// category constructor, and is null otherwise; callers must cast it back to the type
            /// they stored.
            /// </summary>
            private Object _userData;

            /// <summary>
            /// コンストラクタ
            /// <param> Type   : (required) ノードのタイプ
            /// <param> TargetID: (required) GetLibraryPartyInfo で取得された ID
            /// <param> iconIndex: (required) ImageList に登録されているを指定してください。</param>
            /// </summary>
            public IxdavoLibraryTargetTreeViewNodeTag(IxdavoLibraryTargetTreeViewNodeType type, uint targetId, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
                : base((int)iconIndex)
            {
                // The base received the icon enum as an int; ImageIconIndex casts it back.
                _type = type;
                _targetId = targetId;
            }

            /// <summary>
            /// コンストラクタ
            /// <param> Type       : (required) ノードのタイプ
            /// <param> TargetID   : (required) GetLibraryPartyInfo で取得された ID
            /// <param> iconImage: (required) アイコン画像。</param>
            /// </summary>
            public IxdavoLibraryTargetTreeViewNodeTag(IxdavoLibraryTargetTreeViewNodeType type, uint targetId, Image iconImage)
                : base(iconImage)
            {
                // The icon is handed to the base as an Image instead of an index.
                _type = type;
                _targetId = targetId;
            }

            public IxdavoLibraryTargetTreeViewNodeTag(IxdavoLibraryTargetTreeViewNodeType type, string driveLetter, uint volumeSerial, object userData, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
                : base((int)iconIndex)
            {
                _type = type;
                _driveLetter = driveLetter;
                // For drive nodes TargetID returns this serial number.
                _targetId = volumeSerial;
                _userData = userData;
            }

            /// <summary>
            /// Uses the base's parameterless constructor, then sets IconIndex; TargetID stays 0 and
            /// DriveLetter stays empty.
            /// </summary>
            public IxdavoLibraryTargetTreeViewNodeTag(IxdavoLibraryTargetTreeViewNodeType type, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex, string categoryID)
            {
                _type = type;
                base.IconIndex = (int)iconIndex;
                _userData = categoryID;
            }

			public IxdavoLibraryTargetTreeViewNodeType Type
			{
				set
				{
					_type = value;
				}
				get
				{
					return _type;
				}
			}

			public uint TargetID
			{
				set
				{
					_targetId = value;
				}
				get
				{
                    return _targetId;
				}
			}

			/// <summary>
			/// This is a typed view of base.IconIndex; the cast does not check that the int is a
			/// defined enum member.
			/// </summary>
			public IxdavoLibraryTargetTreeViewNodeIconIndex ImageIconIndex
			{
				set
				{
					base.IconIndex = (int)value;
				}
				get
				{
					return (IxdavoLibraryTargetTreeViewNodeIconIndex)base.IconIndex;
				}
			}

            /// <summary>
            /// Has no setter, so only the drive constructor can set it.
            /// </summary>
            public string DriveLetter
            {
                get
                {
                    return _driveLetter;
                }
            }

            public Object UserData
            {
                get
                {
                    return _userData;
                }
            }
		}

    /// <summary>
    /// ライブラリ対象アップデート時のUserData
    /// </summary>
    public class FlashUpdateTargetUserData
    {
        /// <summary>
        /// A public field, so it can change after construction.
        /// </summary>
        public bool bUpdateMedia;

        public FlashUpdateTargetUserData(bool bUpdateMedia)
        {
            this.bUpdateMedia = bUpdateMedia;
        }
    }

    /// <summary>
    /// カテゴリ情報
    /// </summary>
    public class MusicCategoryItemData
    {
        /// <summary>
        /// Items have no setters, so text, ID and icon are fixed once built.
        /// </summary>
        private string _text;
        private string _categoryId;
        private IxdavoLibraryTargetTreeViewNodeIconIndex _iconIndex;

        /// <summary>
        /// cons
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="text"></param>
        /// <param name="iconIndex"></param>
        public MusicCategoryItemData(string text, string categoryID, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            _text = text;
            _categoryId = categoryID;
            _iconIndex = iconIndex;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public string CategoryID
        {
            get
            {
                return _categoryId;
            }
        }

        public IxdavoLibraryTargetTreeViewNodeIconIndex IconIndex
        {
            get
            {
                return _iconIndex;
            }
        }
    }
    /// <summary>
    /// カテゴリ情報のリスト
    /// </summary>
    public class MusicCategoryList
    {
        private string _text;
        private string _parentId;
        private IxdavoLibraryTargetTreeViewNodeIconIndex _iconIndex;

        /// <summary>
        /// Created with the object, so Items is never null before any Add.
        /// </summary>
        private List<MusicCategoryItemData> _items = new List<MusicCategoryItemData>();

        public MusicCategoryList(string text, string parentCategoryID, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            _text = text;
            _parentId = parentCategoryID;
            _iconIndex = iconIndex;
        }
        
        public void Add(string text, string categoryID, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
        {
            MusicCategoryItemData item = new MusicCategoryItemData(text, categoryID, iconIndex);
            // Entries are appended in call order; duplicate IDs are not rejected.
            this._items.Add(item);
        }

        public void ClearItems()
        {
            _items.Clear();
        }

        /// <summary>
        /// Returns the live list, so changes made by a caller affect this object.
        /// </summary>
        public List<MusicCategoryItemData> Items
        {
            get 
            {
                return _items;
            }
        }


        /// <summary>
        /// Returns the first constructor argument, which is the list's own label, not an item's.
        /// </summary>
        public string ParentText
        {
            get
            {
                return _text;
            }
        }

        public string ParentCategoryID
        {
            get
            {
                return _parentId;
            }
        }

        public IxdavoLibraryTargetTreeViewNodeIconIndex ParentIconIndex
        {
            get
            {
                return _iconIndex;
            }
        }
    }

    /// <summary>
    /// Adds no members; it only gives a distinct type, with default internal access.
    /// </summary>
    class VideoCategoryList : MusicCategoryList
    {
        public VideoCategoryList(string text, string parentCategoryID, IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex)
            :base( text, parentCategoryID, iconIndex )
        {
        }
    }
}

namespace Zalnodor
{
    /// <summary>
    /// プレイリスト行のドラグドロップでの並びが変わったものの情報
    /// </summary>
    class PlaylistRowOrderChaged
    {
        /// <summary>
        /// 行の相対位置
        /// </summary>
        internal string SongId;
        /// <summary>
        /// 行の番号
        /// </summary>
        internal int ListSongId;
        /// <summary>
        /// 行の選択状態
        /// </summary>
        internal bool Selected;
        /// <summary>
        /// 再生状態
        /// </summary>
        internal bool PlaybackSong;


        /// <summary>
        /// 行の情報登録
        /// </summary>
        /// <param name="songId">行の相対位置</param>
        /// <param name="listSongId">行の番号</param>
        /// <param name="selected">行の選択状態</param>
        internal PlaylistRowOrderChaged(string songId, int listSongId, bool selected)
            :this(songId, listSongId, selected, false)
            {
            }

        /// <summary>
        /// 行の情報登録
        /// </summary>
        /// <param name="songId">行の相対位置</param>
        /// <param name="listSongId">行の番号</param>
        /// <param name="selected">行の選択状態</param>
        /// <param name="playbackSong">再生状態</param>
        internal PlaylistRowOrderChaged(string songId, int listSongId, bool selected, bool playbackSong)
            {
                // The three-argument constructor chains here with playbackSong set to false.
                SongId = songId;
                ListSongId = listSongId;
                Selected = selected;
                PlaybackSong = playbackSong;
            }

        /// <summary>
        /// 行の情報複製
        /// </summary>
        /// <returns>行の情報</returns>
        internal PlaylistRowOrderChaged Clone()
        {
            // Fields are a string and value types, so the copy changes independently of the
            // original.
            return new PlaylistRowOrderChaged(SongId, ListSongId, Selected, PlaybackSong);
        }
    }

    /// <summary>
    /// プレイリストタイプ情報
    /// </summary>
    public class PlaylistTypeInfo
    {
        private PlaylistTypes _type;
        private PlaylistSubTypes _subType;

        public PlaylistTypeInfo(PlaylistTypes type, PlaylistSubTypes subType)
        {
            _type = type;
            _subType = subType;
        }

        /// <summary>
        /// The property shares its name with its enum type.
        /// </summary>
        public PlaylistTypes PlaylistTypes
        {
            get { return _type; }
        }

        public PlaylistSubTypes PlaylistSubTypes
        {
            get { return _subType; }
        }
    }
}
