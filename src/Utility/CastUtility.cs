using System;
using System.Collections;
using System.Collections.Generic;

namespace Zalnodor.Utility
{
    /// <summary>
    /// UtilityClass Cast クラスの実装
    /// </summary>
    public static class CastUtility
    {
        /// <summary>
        /// オブジェクトを指定の型にキャストする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="o"></param>
        /// <returns></returns>
        public static T Cast<T>( object o )
        {
            // This is an unbox or reference cast, not a conversion. A boxed int read as long
            // throws InvalidCastException, and null throws for a non-nullable value type T.
            return ( T )o;
        }

        /// <summary>
        /// 列挙の各要素を指定の型にキャストする
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="it"></param>
        /// <returns></returns>
        public static IEnumerable<T> Cast<T>( IEnumerable it )
        {
            // Evaluation is deferred. Cast errors surface while enumerating, not at this call.
            foreach( object o in it )
            {
                yield return Cast<T>( o );
            }
        }

        /// <summary>
        /// ポインタの指す構造体を取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ptr"></param>
        /// <returns></returns>
        public static T Get<T>( IntPtr ptr )
        {
            // ptr must point to memory laid out as T, and T must be marshalable.
            return ( T )System.Runtime.InteropServices.Marshal.PtrToStructure( ptr, typeof( T ) );
        }

        /// <summary>
        /// ポインタからオフセット位置の構造体を取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ptr"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static T Get<T>( IntPtr ptr, int offset )
        {
            // The offset is in bytes.
            return ( T )System.Runtime.InteropServices.Marshal.PtrToStructure( ptr + offset, typeof( T ) );
        }
    }
}
