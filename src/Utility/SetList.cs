/*
 * Keeps an ordered list of unique items with constant-time lookup by pairing a List<T> with a
 * dictionary that maps each item to its index. Add and the indexer update both structures in
 * place, while Insert, RemoveAt and Remove change the list and then rebuild the whole map, since
 * later indexes shift. Duplicates are rejected with ArgumentException, either explicitly or by
 * Dictionary.Add.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Utility {
    public class SetList<T> : IList<T>, IEquatable<IList<T>> {

        private List<T> _list = new List<T>();

        /// <summary>
        /// Holds one entry per list element, mapped to its current position; null items are refused
        /// because dictionary keys cannot be null.
        /// </summary>
        private Dictionary<T, int> _indexMap = new Dictionary<T, int>();

        public SetList() {

        }

        public SetList( IEnumerable<T> it ) {
            this.AddRange( it );
        }
        
        /// <summary>
        /// Rebuilds every index in O(n), which is needed after any operation that shifts positions.
        /// </summary>
        protected virtual void refreshMap() {
            _indexMap.Clear();
            for( int i = 0; i < _list.Count; i++) {
                _indexMap.Add( _list[i], i );
            }
        }
        
        public bool AddIfNotContains( T val ) {
            if( this.Contains(val) ) return false;
            this.Add( val );
            return true;
        }

        public virtual int IndexOf(T item) {
            if(_indexMap.ContainsKey(item) == false) {
                return -1;
            }
            return _indexMap[item];
        }
        public virtual void Insert(int index, T item) {
            // The check runs before the list is touched, so a duplicate leaves both structures
            // unchanged.
            if( _indexMap.ContainsKey( item ) ) throw new ArgumentException( "item" );
            _list.Insert( index, item );
            refreshMap();
        }
        public virtual void RemoveAt(int index) {
            _list.RemoveAt(index);
            refreshMap();
        }

        public virtual T this[int index] {
            get { return _list[index]; }
            set {
                if( index < _list.Count ) {
                    int existing;
                    // Writing an item back to its own index is allowed; a value stored at another
                    // index is refused, which keeps items unique.
                    if( _indexMap.TryGetValue( value, out existing ) && existing != index ) throw new ArgumentException( "value" );
                    var removeItem = _list[index];
                    if( _indexMap.ContainsKey( removeItem ) ) {
                        _indexMap.Remove( removeItem );
                    }
                    _indexMap.Add( value, index );
                    _list[index] = value;
                }
                else {
                    throw new ArgumentOutOfRangeException( "index" );
                }
            }
        }
        public virtual void Add(T item) {
            // The map is updated first, so if the item is a duplicate, Dictionary.Add throws
            // before the list changes.
            _indexMap.Add( item, _list.Count );
            _list.Add(item);
        }
        public virtual void Clear() {
            _indexMap.Clear();
            _list.Clear();
        }

        public virtual bool Contains(T item) {
            return _indexMap.ContainsKey(item);
        }
        public virtual void CopyTo(T[] array, int arrayIndex) {
            _list.CopyTo( array, arrayIndex );
        }

        public virtual int Count {
            get { return _list.Count; }
        }

        public virtual bool IsReadOnly { get { return false; } }

        public virtual bool Remove(T item) {
            if( _indexMap.ContainsKey(item) == false ) return false;
            // The stored index makes removal need no list search, though the map rebuild is still
            // O(n).
            _list.RemoveAt( _indexMap[item] );
            refreshMap();
            return true;
        }

        public virtual IEnumerator<T> GetEnumerator() {
            return _list.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Makes a shallow copy: a new list holding the same item references, built through
        /// AddRange.
        /// </summary>
        public virtual SetList<T> Clone() {
            return new SetList<T>(this);
        }

        /// <summary>
        /// Adds items in order and stops at the first duplicate, which leaves the earlier items
        /// added.
        /// </summary>
        public virtual void AddRange( IEnumerable<T> it ) {
            foreach( var item in it ) {
                Add( item );
            }
        }

        public virtual void CopyFrom( IEnumerable<T> it ) {
            this.Clear();
            this.AddRange( it );
        }

        /// <summary>
        /// Compares elements in order using Object.Equals; the other list can be any
        /// IList&lt;T&gt;.
        /// </summary>
        public virtual bool Equals( IList<T> other ) {
            if( this.Count != other.Count ) return false;
            for( int i = 0; i < this.Count; ++i ) {
                if( Object.Equals( this[i], other[i] ) == false ) {
                    return false;
                }
            }
            return true;
        }


    }
}
