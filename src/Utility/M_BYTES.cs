using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Utility
{
	/// <summary>
	/// Pairs a managed byte array with a native memory block. The array constructor copies into new
	/// HGlobal memory it owns; the pointer constructor copies size bytes out of native memory.
	/// Dispose frees the pointer only when owner is true.
	/// </summary>
	internal class M_BYTES : IDisposable
	{
		private byte[] _bytes = null;
		private bool _owner = false;
		private IntPtr _bytesPtr = IntPtr.Zero;

		public M_BYTES(byte[] bytes)
		{
			_bytes = bytes;
			_bytesPtr = Marshal.AllocHGlobal(_bytes.Length);
			Marshal.Copy(_bytes, 0, _bytesPtr, _bytes.Length);
			_owner = true;
		}

		public M_BYTES(IntPtr origin, uint size, bool owner)
		{
			_bytesPtr = origin;
			_bytes = new byte[size];
			Marshal.Copy(origin, _bytes, 0, (int)size);
			_owner = owner;
		}

		/// <summary>
		/// Explicit implementation, so callers must dispose through IDisposable, for example with
		/// using.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (_owner)
			{
				Marshal.FreeHGlobal(_bytesPtr);
			}
		}

		// バイト配列のアドレス取得
		public IntPtr PTR { get { return _bytesPtr; } }

		// バイト配列
		public byte[] BYTES { get { return _bytes; } }

	}
}
