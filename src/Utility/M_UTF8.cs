using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Moves UTF-8 text between managed strings and null-terminated native memory. The string
	/// constructor appends a NUL, encodes the text and copies it into an HGlobal block it owns. The
	/// pointer constructors copy bytes out of native memory, either for a given size or up to the
	/// first NUL, scanning at most 4048 bytes. Dispose frees the pointer only when owner is true,
	/// and STR decodes the byte array on each call.
	/// </summary>
	internal class M_UTF8 : IDisposable
	{
		private const byte UTF8_NIL = 0;
		private const int MAX_STR_SIZE = 4048;

		private byte[] _utf8 = null;
		private bool _owner = false;
		private IntPtr _utf8Ptr = IntPtr.Zero;

		public M_UTF8(string origin)
		{
			// UTF-8文字列をバイト配列化
			string tmp = origin + (char)UTF8_NIL;
			_utf8 = Encoding.UTF8.GetBytes(tmp);
			// UTF-8文字列をNativeに渡す用にバイト配列をブロック化
			_utf8Ptr = Marshal.AllocHGlobal(_utf8.Length);
			// バイト配列をブロックデータにコピー
			Marshal.Copy(_utf8, 0, _utf8Ptr, _utf8.Length);
			_owner = true;
		}

		public M_UTF8(IntPtr origin, uint size, bool owner)
		{
			_utf8Ptr = origin;
			_utf8 = new byte[size];
			Marshal.Copy(origin, _utf8, 0, (int)size);
			_owner = owner;
		}

		public M_UTF8(IntPtr origin, bool owner)
		{
			// サイズが不明なのでNULLがくるまで文字列をサイズ取得
			int size = getStrSize(origin);
			// If no NUL appears within 4048 bytes, the copy is cut off at 4048 bytes.
			if (-1 == size)
			{
				size = MAX_STR_SIZE;
			}
			_utf8Ptr = origin;
			// One extra zero byte ends the array; for "ab" at the pointer, size is 2 and the array
			// is {a, b, 0}.
			_utf8 = new byte[size + 1];
			Marshal.Copy(origin, _utf8, 0, size);
			_owner = owner;
		}

		private int getStrSize(IntPtr str)
		{
			for (int i = 0; i < MAX_STR_SIZE; i++)
			{
				if (CastUtility.Get<byte>(str, i) == UTF8_NIL)
				{
					return i;
				}
			}
			return -1;
		}

		void IDisposable.Dispose()
		{
			if (_owner)
			{
				// UTF-8文字列をNativeに渡す用にブロック化としたバイトデータを解放
				Marshal.FreeHGlobal(_utf8Ptr);
			}
		}

		// UTF-8文字列のアドレス取得
		public IntPtr PTR { get { return _utf8Ptr; } }

		// バイト配列を文字列に戻したもの
		public string STR { get { return Encoding.UTF8.GetString(_utf8); } }

		// バイト配列
		public byte[] BYTES { get { return _utf8; } }

	}
}
