using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// 曲とプレイリストから DAP データベースファイル (music.dap, video.dap) を書き出す。
	/// </summary>
	public static class DapWriter
	{
		/// <summary>
		/// DAP データベースを書き出す
		/// </summary>
		/// <param name="stream">出力先</param>
		/// <param name="feature">書き出す機能</param>
		/// <param name="tracks">曲</param>
		/// <param name="playlists">プレイリスト (null 可)</param>
		/// <param name="exPlaylists">拡張プレイリスト (null 可)</param>
		/// <param name="unknownName">名前のない分類の表示名</param>
		public static void Write(Stream stream, DAPFeature feature, IEnumerable<IDapTrack> tracks, IEnumerable<IDapPlaylist> playlists, IEnumerable<DapExtensiblePlaylist> exPlaylists, DapBuilder.UnknownNameObject unknownName)
		{
			DapBuilder builder = new DapBuilder();
			builder.UnknownName = unknownName;
			builder.Build(feature,
				new List<IDapTrack>(tracks),
				(playlists == null) ? new List<IDapPlaylist>() : new List<IDapPlaylist>(playlists),
				(exPlaylists == null) ? null : new List<DapExtensiblePlaylist>(exPlaylists));

			// BuildTOCInfo と同じ順に書き出す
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
			writeRecords(stream, builder.brwsExInfo[0][0]);
			writeRecords(stream, builder.brwsExInfo[0][1]);
			writeRecords(stream, builder.brwsExInfo[0][2]);
			writeRecords(stream, builder.brwsExInfo[1][0]);
			writeRecords(stream, builder.brwsExInfo[1][1]);
			writeRecords(stream, builder.brwsExInfo[2][0]);
			writeRecords(stream, builder.brwsExInfo[2][1]);
			writeRecords(stream, builder.brwsExInfo[3][1]);

			// 拡張プレイリスト: 全ヘッダーの後に各データ。位置はファイル先頭からのオフセット
			long dataPosition = (uint)builder.extendBrowsToc.ExtensiblePlaylist_Pointer
				+ DapExtensiblePlaylist.HeaderSize * builder.ExPlaylists.Count;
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
			byte[] buf = new byte[Marshal.SizeOf(typeof(T))];
			GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
			try
			{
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
			BinaryWriter writer = new BinaryWriter(stream);
			foreach (WinDef.WORD word in words)
			{
				writer.Write((ushort)word);
			}
			writer.Flush();
		}
	}
}
