/*
 * Implements IFormatter for writing only. Serialize casts the object to ITargetDevice and writes a
 * [Target] section of key=value lines as UTF-8, while Deserialize always throws
 * NotSupportedException. Binder, Context and SurrogateSelector are plain stored properties that no
 * method here reads.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using Zalnodor.Music.Types;

namespace Zalnodor.Common
{
    /// <summary>
    /// ターゲットの設定ファイル (@config.ini) を書き出す。[Target] セクションに key=value で並べます。
    /// </summary>
    public class ConfigSettingsFormatter : IFormatter
    {
        public SerializationBinder Binder { get; set; }

        public StreamingContext Context { get; set; }

        public ISurrogateSelector SurrogateSelector { get; set; }

        public object Deserialize(Stream serializationStream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ターゲットの設定を書き出す。ストリームは閉じません。
        /// </summary>
        /// <param name="serializationStream">出力先</param>
        /// <param name="graph">ITargetDevice</param>
        public void Serialize(Stream serializationStream, object graph)
        {
            // A graph that is not an ITargetDevice makes this cast throw InvalidCastException. A
            // null graph casts to null and fails at the first member read.
            ITargetDevice device = (ITargetDevice)graph;
            // UTF8Encoding(false) writes no byte-order mark. The writer is only flushed, never
            // disposed, because disposing a StreamWriter would also close the stream it wraps.
            StreamWriter writer = new StreamWriter(serializationStream, new UTF8Encoding(false));
            writer.WriteLine("[Target]");
            writer.WriteLine("ID={0}", device.TargetID);
            writer.WriteLine("Name={0}", device.TargetName);
            writer.WriteLine("Kind={0}", device.TargetKind);
            writer.WriteLine("Size={0}", device.TargetSize);
            writer.WriteLine("Player={0}", device.TargetPlayer);
            // 拡張情報 (XML) は一行にまとめる
            writer.WriteLine("ExtendProperty={0}", (device.ExtendProperty ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty));
            // Without this flush, the buffered lines would never reach the stream, since the
            // writer is not disposed.
            writer.Flush();
        }
    }
}
