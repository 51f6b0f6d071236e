using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// DAP の文字列表。各文字列は終端文字付きで詰めて並び、インデックス 0 はオフセット 0 の空文字列です。
	/// </summary>
	public class DapStringTable
	{
		private readonly List<DAPSTR> _items = new List<DAPSTR>();
		private readonly List<string> _texts = new List<string>();
		private readonly Dictionary<string, int> _dictIndex = new Dictionary<string, int>(StringComparer.Ordinal);
		private readonly Dictionary<uint, int> _dictOffset = new Dictionary<uint, int>();
		private readonly MemoryStream _data = new MemoryStream();

		/// <summary>
		/// 文字列を並べた順に表を作る
		/// </summary>
		/// <param name="keys">登録した文字列</param>
		/// <param name="texts">書き出す文字列 (keys と同じ順)</param>
		/// <param name="enc">文字コード</param>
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

		/// <summary>文字列の数</summary>
		public int Count { get { return _items.Count; } }

		/// <summary>表のバイト数</summary>
		public uint Size { get { return (uint)_data.Length; } }

		/// <summary>
		/// 文字列のインデックス。登録されていない文字列は 0 (空文字列) になります。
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

		/// <summary>表に書き出した文字列 (切り詰め後) を返す</summary>
		public string GetString(DAPSTR str)
		{
			return _texts[_dictOffset[(uint)str.Offset]];
		}

		/// <summary>表をストリームに書き出す</summary>
		public void WriteToStream(Stream stream)
		{
			_data.WriteTo(stream);
		}
	}

	/// <summary>
	/// <see cref="DapStringTable"/> を作る。名前の表はインデックスが文字列の並び順になるよう整列し、
	/// パスの表は登録順のままにします。
	/// </summary>
	public class DapStringTableBuilder
	{
		private readonly bool _isPathTable;
		private readonly List<string> _keys = new List<string>();
		private readonly Dictionary<string, object> _dictKeys = new Dictionary<string, object>(StringComparer.Ordinal);
		/// <summary>空文字列の代わりに書き出す文字列</summary>
		protected string _emptyText = string.Empty;

		public DapStringTableBuilder(bool isPathTable)
		{
			_isPathTable = isPathTable;
			Add(string.Empty);
		}

		/// <summary>
		/// 文字列を登録する
		/// </summary>
		/// <returns>初めて登録された文字列なら true</returns>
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
		/// 表を作る
		/// </summary>
		/// <param name="enc">文字コード</param>
		/// <param name="maxChars">1 文字列の最大文字数 (超える分は切り捨て)</param>
		public DapStringTable Commit(Encoding enc, int maxChars)
		{
			List<string> keys = new List<string>(_keys);
			if (!_isPathTable)
			{
				// 空文字列 (先頭) 以外を、大文字小文字を区別しない順に並べる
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
	/// ジャンル・アーティスト・アルバム名の表を作る。名前のない曲 (空文字列) は不明の名前で書き出します。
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
