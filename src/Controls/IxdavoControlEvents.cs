using System;

namespace Zalnodor.Controls
{
    /// <summary>★の選択が変わったときのイベント</summary>
    public delegate void SelectedStarChangedEventHandler(object sender, EventArgs e);

    /// <summary>アイコンの選択が変わったときのイベント</summary>
    public delegate void SelectedIconChangedEventHandler(object sender, SelectedIconChangedEventArgs e);

    /// <summary>
    /// 音量変更イベントの引数
    /// </summary>
    public class VolumeChangedEvent : EventArgs
    {
        private int _volume;

        public VolumeChangedEvent(int volume)
        {
            _volume = volume;
        }

        public int VolumeValue
        {
            get { return _volume; }
        }
    }

    /// <summary>
    /// ミュート変更イベントの引数
    /// </summary>
    public class VolumeMuteEventArgs : EventArgs
    {
        private bool _mute;

        public VolumeMuteEventArgs(bool mute)
        {
            _mute = mute;
        }

        public bool Mute
        {
            get { return _mute; }
        }
    }

    /// <summary>
    /// リストボックスからドラッグされた項目
    /// </summary>
    public class IxdavoListBoxDragEventArgs : EventArgs
    {
        private string _name;

        /// <param name="itemName">ドラッグ項目名</param>
        /// <param name="isAllItem">先頭の「すべて」行のとき true</param>
        public IxdavoListBoxDragEventArgs(string itemName, bool isAllItem)
        {
            _name = itemName;
        }

        public string Name
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// IxdavoMultiSelectableListBox の項目（表示文字列と状態アイコン番号）
    /// </summary>
    public class IxdavoMultiSelectableListBoxItemData
    {
        private string _text;
        private int _state;

        public IxdavoMultiSelectableListBoxItemData(string text, int state)
        {
            _text = text;
            _state = state;
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public int State
        {
            get { return _state; }
            set { _state = value; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
