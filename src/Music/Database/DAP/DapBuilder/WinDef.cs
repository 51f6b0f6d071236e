/*
 * Wraps byte, ushort and uint in one-field packed structs, so record layouts read like their C
 * counterparts while marshaling to the same 1, 2 and 4 bytes. Implicit conversions go to and from
 * the matching unsigned type.
 */
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// Windows-style integer types used in the DAP file format (little-endian, no padding)
	/// </summary>
	public static class WinDef
	{
		/// <summary>1-byte unsigned integer</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct BYTE
		{
			public byte Value;
			public BYTE(byte value) { Value = value; }
			public static implicit operator byte(BYTE v) { return v.Value; }
			public static implicit operator BYTE(byte v) { return new BYTE(v); }
		}

		/// <summary>2-byte unsigned integer</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct WORD
		{
			public ushort Value;
			public WORD(ushort value) { Value = value; }
			public static implicit operator ushort(WORD v) { return v.Value; }
			public static implicit operator WORD(ushort v) { return new WORD(v); }
			/// <summary>
			/// Truncates when unchecked: 70000 becomes 4464.
			/// </summary>
			public static explicit operator WORD(int v) { return new WORD((ushort)v); }
		}

		/// <summary>4-byte unsigned integer</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DWORD
		{
			public uint Value;
			public DWORD(uint value) { Value = value; }
			public static implicit operator uint(DWORD v) { return v.Value; }
			public static implicit operator DWORD(uint v) { return new DWORD(v); }
			/// <summary>
			/// These reinterpret the bits both ways: -1 becomes 4294967295, and 3000000000 cast
			/// back to int gives -1294967296.
			/// </summary>
			public static explicit operator DWORD(int v) { return new DWORD((uint)v); }
			public static explicit operator int(DWORD v) { return (int)v.Value; }
		}
	}
}
