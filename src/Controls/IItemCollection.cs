using System.Collections.Generic;

namespace Zalnodor.Controls
{
    /// <summary>IxdavoFullCustomListBox のコレクションが公開する最小のリスト操作</summary>
    public interface IBasicList<T> : IEnumerable<T>
    {
        void Add(T value);
        void Clear();
        bool Contains(T value);
        int Count { get; }
        void Remove(T value);
        T this[int index] { get; }
    }

    /// <summary>項目コレクションの位置指定操作</summary>
    public interface IItemCollectionBase<T>
    {
        void AddRange(IEnumerable<T> items);
        int IndexOf(T value);
        void Insert(int index, T value);
        void RemoveAt(int index);
    }

    public interface IItemCollection : IItemCollectionBase<object>, IBasicList<object>
    {
    }

    public interface ISelectedIndexCollection : IBasicList<int>
    {
    }

    public interface ISelectedItemCollection : IBasicList<object>
    {
    }
}
