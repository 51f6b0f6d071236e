/*
 * Declares P/Invoke entry points into the native libFLAC library for reading stream information
 * and for editing metadata through a chain and an iterator, plus a managed mirror of the native
 * metadata block. Callers read a file into a chain, walk it with an iterator, replace or insert
 * blocks and write the chain back. The chain, iterator and object handles are raw pointers that
 * callers must release with the matching delete functions. Functions returning int carry
 * FLAC__bool, which IsSuccess converts.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.File
{
	/// libFLAC (Debian libflac12) のメタデータ API 呼び出し
	internal static class LibFlacBridge
	{
		/// <summary>
		/// The library is loaded by shared-object name, so the runtime must find that file on its
		/// library search path.
		/// </summary>
		const string DLL = "libFLAC.so.12";

		/// メタデータ種別
		public enum FLAC__MetadataType
		{
			/// <summary>
			/// These values must equal the native enum, because they cross the boundary as
			/// integers.
			/// </summary>
			FLAC__METADATA_TYPE_STREAMINFO = 0,
			FLAC__METADATA_TYPE_PADDING = 1,
			FLAC__METADATA_TYPE_APPLICATION = 2,
			FLAC__METADATA_TYPE_SEEKTABLE = 3,
			FLAC__METADATA_TYPE_VORBIS_COMMENT = 4,
			FLAC__METADATA_TYPE_CUESHEET = 5,
			FLAC__METADATA_TYPE_PICTURE = 6
		}

		/// VorbisComment エントリ (length, entry)
		[StructLayout(LayoutKind.Sequential)]
		public struct FLAC__StreamMetadata_VorbisComment_Entry
		{
			/// <summary>
			/// Sequential layout puts the 32-bit length first and pads the pointer to offset 8 on
			/// 64-bit.
			/// </summary>
			public uint length;
			public IntPtr entry;
		}

		/// メタデータブロック (64bit レイアウト。data 共用体は 16 バイト目から)
		[StructLayout(LayoutKind.Explicit, Size = 176)]
		public struct FLAC__StreamMetadata
		{
			/// <summary>
			/// Fields of different block types share offsets, as the native data union does, so
			/// only the group matching type holds meaningful values.
			/// </summary>
			[FieldOffset(0)] public FLAC__MetadataType type;
			[FieldOffset(4)] public int is_last;
			[FieldOffset(8)] public uint length;
			// STREAMINFO
			[FieldOffset(32)] public uint sample_rate;
			[FieldOffset(36)] public uint channels;
			[FieldOffset(40)] public uint bits_per_sample;
			[FieldOffset(48)] public ulong total_samples;
			// VORBIS_COMMENT
			[FieldOffset(16)] public uint vendor_string_length;
			[FieldOffset(24)] public IntPtr vendor_string_entry;
			[FieldOffset(32)] public uint num_comments;
			[FieldOffset(40)] public IntPtr comments;

			public void initialize()
			{
				// Assigning a fresh value zeroes every field, including the overlapping union
				// fields.
				this = new FLAC__StreamMetadata();
			}
		}

		/// FLAC__bool の判定
		public static bool IsSuccess(int flacBool)
		{
			// FLAC__bool is an int, and any nonzero value means true.
			return flacBool != 0;
		}

		[DllImport(DLL)] public static extern int FLAC__metadata_get_streaminfo([MarshalAs(UnmanagedType.LPStr)] string filename, out FLAC__StreamMetadata streaminfo);

		[DllImport(DLL)] public static extern IntPtr FLAC__metadata_chain_new();
		[DllImport(DLL)] public static extern void FLAC__metadata_chain_delete(IntPtr chain);
		[DllImport(DLL)] public static extern int FLAC__metadata_chain_read(IntPtr chain, [MarshalAs(UnmanagedType.LPStr)] string filename);
		/// <summary>
		/// use_padding and preserve_file_stats are FLAC__bool ints, so pass 0 or 1.
		/// </summary>
		[DllImport(DLL)] public static extern int FLAC__metadata_chain_write(IntPtr chain, int use_padding, int preserve_file_stats);

		[DllImport(DLL)] public static extern IntPtr FLAC__metadata_iterator_new();
		[DllImport(DLL)] public static extern void FLAC__metadata_iterator_delete(IntPtr iterator);
		[DllImport(DLL)] public static extern void FLAC__metadata_iterator_init(IntPtr iterator, IntPtr chain);
		[DllImport(DLL)] public static extern int FLAC__metadata_iterator_next(IntPtr iterator);
		[DllImport(DLL)] public static extern FLAC__MetadataType FLAC__metadata_iterator_get_block_type(IntPtr iterator);
		[DllImport(DLL)] public static extern IntPtr FLAC__metadata_iterator_get_block(IntPtr iterator);
		/// <summary>
		/// set_block and insert_block_after pass ownership of the block to the chain, so the block
		/// is not deleted separately afterward.
		/// </summary>
		[DllImport(DLL)] public static extern int FLAC__metadata_iterator_set_block(IntPtr iterator, IntPtr block);
		[DllImport(DLL)] public static extern int FLAC__metadata_iterator_insert_block_after(IntPtr iterator, IntPtr block);

		[DllImport(DLL)] public static extern IntPtr FLAC__metadata_object_new(FLAC__MetadataType type);
		[DllImport(DLL)] public static extern void FLAC__metadata_object_delete(IntPtr obj);

		/// <summary>
		/// Names and values cross as IntPtr, so callers marshal the bytes into native memory and
		/// free that memory themselves.
		/// </summary>
		[DllImport(DLL)] public static extern int FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(ref FLAC__StreamMetadata_VorbisComment_Entry entry, IntPtr field_name, IntPtr field_value);
		/// <summary>
		/// With copy set to 0 the object takes the entry's buffer as its own; with a nonzero copy
		/// it duplicates the buffer and leaves the caller's buffer to the caller.
		/// </summary>
		[DllImport(DLL)] public static extern int FLAC__metadata_object_vorbiscomment_replace_comment(IntPtr obj, FLAC__StreamMetadata_VorbisComment_Entry entry, int all, int copy);
		[DllImport(DLL)] public static extern int FLAC__metadata_object_vorbiscomment_append_comment(IntPtr obj, FLAC__StreamMetadata_VorbisComment_Entry entry, int copy);
		[DllImport(DLL)] public static extern int FLAC__metadata_object_vorbiscomment_remove_entry_matching(IntPtr obj, IntPtr field_name);

		[DllImport(DLL)] public static extern int FLAC__metadata_object_picture_set_mime_type(IntPtr obj, IntPtr mime_type, int copy);
		[DllImport(DLL)] public static extern int FLAC__metadata_object_picture_set_description(IntPtr obj, IntPtr description, int copy);
		[DllImport(DLL)] public static extern int FLAC__metadata_object_picture_set_data(IntPtr obj, IntPtr data, uint length, int copy);
	}
}
