/*
 * Reads text from XML nodes with a fallback value. GetNodeValue returns an element's InnerText or
 * any other node's Value, replacing null or empty text with a default. The GetNodeValueIndirect
 * overloads first select a node by XPath under a base node and then call GetNodeValue. The int and
 * long versions parse that text and return the default when the node is missing, empty or
 * unparsable.
 */
using System;
using System.Xml;

namespace Zalnodor.Utility
{
    /// <summary>
    /// XmlNodeに対する、拡張メソッドを提供するクラスです。
    /// </summary>
    public static class XmlUtility
    {
        /// <summary>
        /// XML ノードに関連付けられた値を取得します。
        /// </summary>
        /// <param name="nd">
        /// 値を取得するノード。
        /// </param>
        /// <param name="sDefault">
        /// 値が null か空文字列であった時の、代替値。
        /// </param>
        /// <returns>
        /// 次のいずれかを返します。<para/>
        /// nd が要素ノードの場合、InnerText を返します。<para/>
        /// nd がそれ以外のノードの場合、Value を返します。<para/>
        /// ただし、指定したフィールドが null か空文字列である場合は、代替値を返します。
        /// </returns>
        public static String GetNodeValue( XmlNode nd, String sDefault )
        {
            string sValue;

            // A null node is treated as an empty value and so yields sDefault.
            if ( nd == null )
                sValue = null;
            else if ( nd is XmlElement )
                sValue = nd.InnerText;
            else
                sValue = nd.Value;

            // Empty text counts as missing, so an empty element such as <n/> returns the default.
            if ( String.IsNullOrEmpty( sValue ) )
                sValue = sDefault;

            return sValue;
        }

        /// <summary>
        /// XML ノードに関連付けられた値を取得します。
        /// </summary>
        /// <param name="nd">
        /// 値を取得するノード。
        /// </param>
        /// <returns>
        /// 次のいずれかを返します。<para/>
        /// nd が要素ノードの場合、InnerText を返します。<para/>
        /// nd がそれ以外のノードの場合、Value を返します。<para/>
        /// ただし、指定したフィールドが null か空文字列である場合は、空文字列を返します。
        /// </returns>
        public static String GetNodeValue( XmlNode nd )
        {
            return GetNodeValue( nd, String.Empty );
        }

        public static String GetNodeValueIndirect( XmlNode ndBase, String sXPath, String sDefault )
        {
            if ( ndBase == null )
                return sDefault;

            // SelectSingleNode returns null when nothing matches, and GetNodeValue turns that null
            // into sDefault.
            XmlNode nd = ndBase.SelectSingleNode( sXPath );

            return GetNodeValue( nd, sDefault );
        }

        public static String GetNodeValueIndirect( XmlNode ndBase, String sXPath )
        {
            return GetNodeValueIndirect( ndBase, sXPath, String.Empty );
        }

        /// <summary>
        /// This overload is chosen when the default is an int; a long default selects the overload
        /// below.
        /// </summary>
        public static int GetNodeValueIndirect( XmlNode ndBase, String sXPath, int nDefault )
        {
            // Passing null as the default separates a missing or empty node from real text.
            String s = GetNodeValueIndirect( ndBase, sXPath, null );

            if ( s == null )
                return nDefault;

            int n;

            // TryParse allows surrounding white space and a sign, so " -42 " gives -42. "4.2", or
            // a value outside the Int32 range, falls back to nDefault.
            if ( !Int32.TryParse( s, out n ) )
                n = nDefault;

            return n;
        }

        public static long GetNodeValueIndirect( XmlNode ndBase, String sXPath, long nDefault )
        {
            String s = GetNodeValueIndirect( ndBase, sXPath, null );

            if ( s == null )
                return nDefault;

            long n;

            // Works like the int overload, but with the Int64 range.
            if ( !Int64.TryParse( s, out n ) )
                n = nDefault;

            return n;
        }
    }
}
