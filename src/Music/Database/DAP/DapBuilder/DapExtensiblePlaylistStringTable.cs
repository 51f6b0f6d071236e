using System.Text;
using System.IO;
using System.Collections.Generic;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// This is a class about string table of extensible playlist on DAP.
	/// </summary>
	public class DapExtensiblePlaylistStringTable
	{
		
		private MemoryStream stream = new MemoryStream();
		/// <summary>
		/// Maps each distinct string to { offset, byte length including the terminator }, so a
		/// string is stored only once.
		/// </summary>
		private Dictionary<string, uint[]> dictStr2Pos = new Dictionary<string, uint[]>();
		private Encoding enc = Encoding.Unicode;

		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylistStringTable()
		{
			// This makes the empty string take offset 0 and 2 bytes, so every non-empty string
			// gets a nonzero offset.
			Add(""); // Don't remove this step
		}

		/// <summary>
		/// Add string directly to the string table. You must know that you can add DUPLICATION string through this method.
		/// </summary>
		/// <param name="str">input string</param>
		/// <returns>returns the offset from the begining of string table</returns>
		public uint Add(string str)
		{
			// A repeated string is not written again. Its first offset is returned.
			if ( dictStr2Pos.ContainsKey(str))
				return dictStr2Pos[str][0];

			uint retVal = (uint) stream.Position;
			// This is UTF-16LE plus a 2-byte terminator, so "AB" takes 6 bytes.
			byte[] data = enc.GetBytes(str + "\0");
			stream.Write(data, 0, data.Length );
			stream.Flush();
			dictStr2Pos.Add(str, new uint[] { retVal, (uint) data.Length });

			return retVal;
		}

		/// <summary>
		/// Get the data size of string (in bytes including the NULL character)
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public ushort GetSize(string str)
		{
			if (!dictStr2Pos.ContainsKey(str))
				Add(str);

			// The length is cast to ushort, so a string over 65535 bytes wraps.
			return (ushort) dictStr2Pos[str][1];
		}

		/// <summary>
		/// Get the offset of a string (it's same as calling Add().)
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public uint GetOffset(string str)
		{
			return Add(str);
		}

		/// <summary>
		/// Get the code size of encoding. (Normally 2 bytes)
		/// </summary>
		/// <returns></returns>
		public ushort GetCodeSize()
		{
			return 2;
		}

		/// <summary>
		/// Writes the data of string table to output stream.
		/// </summary>
		/// <param name="outputStream"></param>
		public uint WriteToStream(Stream outputStream)
		{
			// A second terminator after the last string marks the end of the table. GetTotalSize
			// counts it too, so the header size matches the bytes written.
			byte[] eosMark = enc.GetBytes("\0");

			byte[] data = stream.ToArray();
			outputStream.Write( data, 0, data.Length );
			outputStream.Write( eosMark, 0, eosMark.Length );
			outputStream.Flush();

			return (uint) (data.Length + eosMark.Length);
		}

		/// <summary>
		/// Get the total size of string table
		/// </summary>
		/// <returns></returns>
		public uint GetTotalSize()
		{
			byte[] eosMark = enc.GetBytes("\0");
			// Example: "" and "AB" make 2 + 6 + 2 = 10 bytes.
			return (uint)(stream.Position) + (uint) eosMark.Length;
		}
	}
}
