using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// A DAP string table. The strings are packed one after another with their terminators; index 0 is the empty string at offset 0.
	/// </summary>
	public class DapStringTable
	{
		private readonly List<DAPSTR> _items = new List<DAPSTR>();
		private readonly List<string> _texts = new List<string>();
		private readonly Dictionary<string, int> _dictIndex = new Dictionary<string, int>(StringComparer.Ordinal);
		private readonly Dictionary<uint, int> _dictOffset = new Dictionary<uint, int>();
		private readonly MemoryStream _data = new MemoryStream();

		/// <summary>
		/// Builds the table in the order of the strings
		/// </summary>
		/// <param name="keys">The registered strings</param>
		/// <param name="texts">The strings to write (in the same order as keys)</param>
		/// <param name="enc">Encoding</param>
		internal DapStringTable(IList<string> keys, IList<string> texts, Encoding enc)
		{
			ushort charSize = (ushort)enc.GetByteCount("\0");
			for (int i = 0; i < keys.Count; i++)
			{
				byte[] bytes = enc.GetBytes(texts[i] + "\0");
				uint offset = (uint)_data.Length;
				_data.Write(bytes, 0, bytes.Length);
				_items.Add(new DAPSTR((ushort)bytes.Length, charSize, offset));
				_texts.Add(texts[i]);
				_dictIndex.Add(keys[i], i);
				_dictOffset.Add(offset, i);
			}
		}

		/// <summary>Number of strings</summary>
		public int Count { get { return _items.Count; } }

		/// <summary>Size of the table in bytes</summary>
		public uint Size { get { return (uint)_data.Length; } }

		/// <summary>
		/// Index of a string. A string that is not registered gives 0 (the empty string).
		/// </summary>
		public WinDef.WORD GetIndex(string str)
		{
			int index;
			if (str == null || !_dictIndex.TryGetValue(str, out index))
			{
				return (WinDef.WORD)0;
			}
			return (WinDef.WORD)index;
		}

		public DAPSTR this[int index]
		{
			get { return _items[index]; }
		}

		public DAPSTR this[string str]
		{
			get { return _items[(ushort)GetIndex(str)]; }
		}

		/// <summary>Returns the string as written to the table (after truncation)</summary>
		public string GetString(DAPSTR str)
		{
			return _texts[_dictOffset[(uint)str.Offset]];
		}

		/// <summary>Writes the table to a stream</summary>
		public void WriteToStream(Stream stream)
		{
			_data.WriteTo(stream);
		}
	}

	/// <summary>
	/// <see cref="DapStringTable"/> builder. A name table is sorted so that the indexes follow the order of the strings;
	/// a path table keeps the order of registration.
	/// </summary>
	public class DapStringTableBuilder
	{
		private readonly bool _isPathTable;
		private readonly List<string> _keys = new List<string>();
		private readonly Dictionary<string, object> _dictKeys = new Dictionary<string, object>(StringComparer.Ordinal);
		/// <summary>String written in place of the empty string</summary>
		protected string _emptyText = string.Empty;

		public DapStringTableBuilder(bool isPathTable)
		{
			_isPathTable = isPathTable;
			Add(string.Empty);
		}

		/// <summary>
		/// Registers a string
		/// </summary>
		/// <returns>true if the string is registered for the first time</returns>
		public bool Add(string str)
		{
			if (str == null) str = string.Empty;
			if (_dictKeys.ContainsKey(str))
			{
				return false;
			}
			_dictKeys.Add(str, null);
			_keys.Add(str);
			return true;
		}

		public DapStringTable Commit(Encoding enc)
		{
			return Commit(enc, int.MaxValue);
		}

		/// <summary>
		/// Builds the table
		/// </summary>
		/// <param name="enc">Encoding</param>
		/// <param name="maxChars">Maximum characters per string (the rest is cut off)</param>
		public DapStringTable Commit(Encoding enc, int maxChars)
		{
			List<string> keys = new List<string>(_keys);
			if (!_isPathTable)
			{
				// sort all but the empty string (first) case-insensitively
				keys.RemoveAt(0);
				keys.Sort(delegate(string a, string b)
				{
					int ret = StringComparer.OrdinalIgnoreCase.Compare(a, b);
					return (ret != 0) ? ret : StringComparer.Ordinal.Compare(a, b);
				});
				keys.Insert(0, string.Empty);
			}
			List<string> texts = new List<string>();
			foreach (string key in keys)
			{
				string text = (key.Length == 0) ? _emptyText : key;
				texts.Add((maxChars < text.Length) ? text.Substring(0, maxChars) : text);
			}
			return new DapStringTable(keys, texts, enc);
		}
	}

	/// <summary>
	/// Builds a table of genre, artist or album names. A track without a name (empty string) is written with the unknown name.
	/// </summary>
	public class DapStringTableBuilderForCategoryName : DapStringTableBuilder
	{
		public DapStringTableBuilderForCategoryName(bool isPathTable, string unknownText)
			: base(isPathTable)
		{
			_emptyText = unknownText;
		}
	}
}
