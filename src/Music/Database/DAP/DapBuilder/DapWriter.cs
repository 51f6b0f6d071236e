/*
 * Turns tracks and playlists into one DAP file by filling a DapBuilder, then streaming its
 * records, string tables and word arrays out back to back. Nothing seeks or pads, so each
 * section's position is the sum of the bytes written before it. The pointers stored in db_toc and
 * extendBrowsToc only match if the builder counted those same sizes and the stream starts at the
 * beginning of the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// Writes a DAP database file (music.dap, video.dap) from tracks and playlists.
	/// </summary>
	public static class DapWriter
	{
		/// <summary>
		/// Writes a DAP database
		/// </summary>
		/// <param name="stream">Output stream</param>
		/// <param name="feature">Features to write</param>
		/// <param name="tracks">Tracks</param>
		/// <param name="playlists">Playlists (may be null)</param>
		/// <param name="exPlaylists">Extensible playlists (may be null)</param>
		/// <param name="unknownName">Display names for categories without a name</param>
		public static void Write(Stream stream, DAPFeature feature, IEnumerable<IDapTrack> tracks, IEnumerable<IDapPlaylist> playlists, IEnumerable<DapExtensiblePlaylist> exPlaylists, DapBuilder.UnknownNameObject unknownName)
		{
			// The enumerables are copied into lists before Build. Null playlists become an empty
			// list, while null extensible playlists are passed on as null.
			DapBuilder builder = new DapBuilder();
			builder.UnknownName = unknownName;
			builder.Build(feature,
				new List<IDapTrack>(tracks),
				(playlists == null) ? new List<IDapPlaylist>() : new List<IDapPlaylist>(playlists),
				(exPlaylists == null) ? null : new List<DapExtensiblePlaylist>(exPlaylists));

			// write in the same order as BuildTOCInfo
			writeRecord(stream, builder.db_header);
			writeRecord(stream, builder.db_toc);
			writeRecords(stream, builder.trackInfo);
			builder.stblTitles.WriteToStream(stream);
			builder.stblShortFolder.WriteToStream(stream);
			builder.stblShortFileName.WriteToStream(stream);
			builder.stblFolder.WriteToStream(stream);
			builder.stblFileName.WriteToStream(stream);
			writeWords(stream, builder.sortTitle);
			writeRecords(stream, builder.genreInfo);
			builder.stblGenres.WriteToStream(stream);
			writeWords(stream, builder.sortGenre1);
			writeWords(stream, builder.sortGenre2);
			writeRecords(stream, builder.artistInfo);
			builder.stblArtists.WriteToStream(stream);
			writeWords(stream, builder.sortArtist1);
			writeWords(stream, builder.sortArtist2);
			writeRecords(stream, builder.albumInfo);
			builder.stblAlbums.WriteToStream(stream);
			writeWords(stream, builder.sortAlbum1);
			writeWords(stream, builder.sortAlbum2);
			writeWords(stream, builder.sortAlbum3);
			writeRecords(stream, builder.playlistInfo);
			builder.stblPlaylistNames.WriteToStream(stream);
			writeWords(stream, builder.playlistAllTracks);
			writeRecords(stream, builder.albumArtInfo);
			builder.stblPictFiles.WriteToStream(stream);
			writeRecords(stream, builder.albumVolume);
			writeRecords(stream, builder.trackInfo2);
			writeRecord(stream, builder.extendBrowsToc);
			// These brwsExInfo tables are written in this fixed order, and the indexes must line
			// up with the pointers kept in extendBrowsToc.
			writeRecords(stream, builder.brwsExInfo[0][0]);
			writeRecords(stream, builder.brwsExInfo[0][1]);
			writeRecords(stream, builder.brwsExInfo[0][2]);
			writeRecords(stream, builder.brwsExInfo[1][0]);
			writeRecords(stream, builder.brwsExInfo[1][1]);
			writeRecords(stream, builder.brwsExInfo[2][0]);
			writeRecords(stream, builder.brwsExInfo[2][1]);
			writeRecords(stream, builder.brwsExInfo[3][1]);

			// extensible playlists: all headers, then each one's data. Positions are offsets from the start of the file
			long dataPosition = (uint)builder.extendBrowsToc.ExtensiblePlaylist_Pointer
				+ DapExtensiblePlaylist.HeaderSize * builder.ExPlaylists.Count;
			// Each header is told where its data will land. With the pointer at 5000, two
			// playlists and a data size of 40 for the first, the data starts at 5000 + 2 ×
			// HeaderSize and 5040 + 2 × HeaderSize. The second loop must write the data in the
			// same order for these positions to hold.
			foreach (DapExtensiblePlaylist exPlaylist in builder.ExPlaylists)
			{
				exPlaylist.WriteHeaderToStream(stream, dataPosition);
				dataPosition += exPlaylist.GetDataSize();
			}
			foreach (DapExtensiblePlaylist exPlaylist in builder.ExPlaylists)
			{
				exPlaylist.WriteDataToStream(stream, builder.dictTrackToIndex);
			}
			stream.Flush();
		}

		private static void writeRecord<T>(Stream stream, T record) where T : struct
		{
			// The buffer is sized by the marshaled size, which for these Pack = 1 structs equals
			// the record size in the summaries, for example 64 for DB_HEADER.
			byte[] buf = new byte[Marshal.SizeOf(typeof(T))];
			// The array is pinned so the GC cannot move it while StructureToPtr writes through its
			// raw address; the finally frees the handle even if marshaling throws.
			GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
			try
			{
				// false, because the buffer is freshly allocated and holds no earlier marshaled
				// content to release.
				Marshal.StructureToPtr((object)record, handle.AddrOfPinnedObject(), false);
			}
			finally
			{
				handle.Free();
			}
			stream.Write(buf, 0, buf.Length);
		}

		private static void writeRecords<T>(Stream stream, IEnumerable<T> records) where T : struct
		{
			foreach (T record in records)
			{
				writeRecord(stream, record);
			}
		}

		private static void writeWords(Stream stream, IEnumerable<WinDef.WORD> words)
		{
			// BinaryWriter writes each ushort little-endian. It is not disposed, because disposing
			// it would close the caller's stream; Flush pushes its bytes out before the next
			// section is written.
			BinaryWriter writer = new BinaryWriter(stream);
			foreach (WinDef.WORD word in words)
			{
				writer.Write((ushort)word);
			}
			writer.Flush();
		}
	}
}
