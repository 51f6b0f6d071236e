/*
 * Reads and writes the metadata of one song or video file, producing a SongInfo. readSongInfo
 * fills the file-system fields first. For FLAC it then runs readFlac, which walks the libFLAC
 * metadata chain and hands each Vorbis comment to setVorbisComment. TagLib is opened for every
 * format afterwards: it supplies the picture, and for non-FLAC files also the tags and audio
 * properties. For AVI the duration is then recomputed from the AVI main header. Failures other
 * than MusicFileException and OutOfMemoryException become UnsupportedFormat errors, and
 * writeSongInfo saves a subset of fields back through TagLib.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// 曲(動画)のファイル。FLAC は libFLAC のメタデータ(NativeFlacMetaIterator)、AVI の長さは AVIMetaReader で読み、
    /// それ以外のタグと形式、FLAC の画像は TagLibSharp で読みます。
    /// </summary>
    internal class SongFile : ISongFile
    {
        private readonly string _path;

        public SongFile(string path)
        {
            _path = path;
        }

        public string filePath
        {
            get { return _path; }
        }

        /// <summary>
        /// 拡張子(小文字、ドットなし)
        /// </summary>
        private string Ext
        {
            // Example: "C:\Music\Song.FLAC" gives "flac"; a path without an extension gives an
            // empty string.
            get { return Path.GetExtension(_path).TrimStart('.').ToLowerInvariant(); }
        }

        private bool IsFlac
        {
            // Both spellings are treated as FLAC everywhere, including ENC_TYPE and the libFLAC
            // read path.
            get { return Ext == "flac" || Ext == "fla"; }
        }

        /// <summary>
        /// Used by readSongInfo, writeSongInfo and the crossfade preview; the caller owns the
        /// returned file and must dispose it. The "taglib/..." type string makes TagLib choose its
        /// reader from the extension, and ReadStyle.Average also reads the audio properties.
        /// </summary>
        internal TagLib.File openTagFile()
        {
            // .fla は TagLib が拡張子から種類を決められない
            return TagLib.File.Create(_path, IsFlac ? "taglib/flac" : "taglib/" + Ext, TagLib.ReadStyle.Average);
        }

        public ISongInfo readSongInfo()
        {
            FileInfo fi = new FileInfo(_path);
            // A missing file is reported before any parsing and is never rewrapped as
            // UnsupportedFormat.
            if (!fi.Exists)
            {
                throw new MusicFileException(_path, MusicFileException.ErrorType.FileNotFound);
            }

            ManagedPathContext ctx = ManagedPathContext.Create();
            SongInfo info = new SongInfo();
            info.SONG_ID = ctx.GetManagedPath(fi.FullName).UniqueID;
            // The directory is normalised to exactly one trailing separator: "C:\Music" and
            // "C:\Music\" both become "C:\Music\" before being turned into a managed path.
            info.FILE_DIR = ctx.GetManagedPath(fi.DirectoryName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            info.FILE_NAME = fi.Name;
            info.FILE_EXT = Ext;
            info.ENC_TYPE = IsFlac ? "flac" : Ext;
            info.FILE_SIZE = (int)fi.Length;

            try
            {
                // libFLAC runs before TagLib, and the non-FLAC block below is skipped for FLAC, so
                // the libFLAC values stand and TagLib supplies only the picture.
                if (IsFlac)
                {
                    readFlac(info);
                }
                using (TagLib.File file = openTagFile())
                {
                    TagLib.Tag tag = file.Tag;
                    // 画像は libFLAC のメタデータからは読めない
                    if (tag.Pictures.Length > 0)
                    {
                        TagLib.IPicture pict = tag.Pictures[0];
                        // Only the first embedded picture is kept.
                        info.PICT_ID = new PictureContents(pict.MimeType, pict.Data.Data, (int)pict.Type, pict.Description);
                    }
                    if (!IsFlac)
                    {
                        info.SONG_NAME = tag.Title;
                        info.ARTIST_NAME = tag.FirstPerformer;
                        info.ALBUM_NAME = tag.Album;
                        info.GENRE_NAME = tag.FirstGenre;
                        info.ALBUM_TRACK = (int)tag.Track;
                        // TagLib reports 0 when there is no year; that is stored as an empty
                        // string rather than "0".
                        info.YEAR = (tag.Year == 0) ? string.Empty : tag.Year.ToString();
                        info.COMPOSER_NAME = tag.FirstComposer;
                        info.PUBLISHER = tag.Publisher;

                        TagLib.Properties prop = file.Properties;
                        info.DURATION = (int)prop.Duration.TotalSeconds;
                        // TagLib gives the bitrate in kbps; it is stored in bits per second, for
                        // example 192 becomes 192000.
                        info.BIT_RATE = prop.AudioBitrate * 1000;
                        info.SAMPLE_RATE = prop.AudioSampleRate;
                        // 圧縮形式(MP3、WMA、AAC)は量子化ビット数を持たない。再生時の 16bit とする
                        info.SAMPLE_BIT = (prop.BitsPerSample != 0) ? prop.BitsPerSample : 16;
                        info.SAMPLE_CH = prop.AudioChannels;
                        // Any codec entry with box type "drms" marks the file as protected;
                        // nothing here clears the flag again.
                        foreach (TagLib.ICodec codec in prop.Codecs)
                        {
                            // FairPlay で保護された AAC
                            TagLib.Mpeg4.IsoAudioSampleEntry entry = codec as TagLib.Mpeg4.IsoAudioSampleEntry;
                            if (entry != null && entry.BoxType == "drms")
                            {
                                info.IS_PROTECTED = true;
                            }
                        }
                    }
                }

                if (Ext == "avi")
                {
                    AVIMetaReader avi = new AVIMetaReader(_path);
                    // Duration is microseconds per frame times frame count, in ulong so the
                    // product does not overflow 32 bits. Example: 33367 µs × 1800 frames =
                    // 60,060,600 µs, which gives 60 s. This overrides the TagLib duration.
                    info.DURATION = (int)((ulong)avi.mainHeader.dwMicroSecPerFrame * avi.mainHeader.dwTotalFrames / 1000000);
                }
            }
            catch (MusicFileException)
            {
                // A MusicFileException, such as FLAC_InternalError from readFlac, passes through
                // with its own error type.
                throw;
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    // Out-of-memory, including the one readFlac throws when it cannot create a
                    // chain, propagates unwrapped.
                    throw;
                }
                throw new MusicFileException(_path, MusicFileException.ErrorType.UnsupportedFormat, e.Message);
            }

            if (string.IsNullOrEmpty(info.SONG_NAME))
            {
                // When no title tag was found, the file name is used: "Live.mp3" gets the title
                // "Live".
                info.SONG_NAME = Path.GetFileNameWithoutExtension(_path);
            }
            return info;
        }

        /// <summary>
        /// FLAC の STREAMINFO と VORBIS_COMMENT を libFLAC で読みます。
        /// </summary>
        private void readFlac(SongInfo info)
        {
            // A null chain means libFLAC could not allocate one. It is reported as
            // OutOfMemoryException so readSongInfo rethrows it unchanged.
            IntPtr chain = LibFlacBridge.FLAC__metadata_chain_new();
            if (chain == IntPtr.Zero)
            {
                throw new OutOfMemoryException("FLAC__metadata_chain_new");
            }
            try
            {
                if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_read(chain, _path)))
                {
                    throw new MusicFileException(_path, MusicFileException.ErrorType.FLAC_InternalError, "FLAC__metadata_chain_read");
                }
                // The iterator walks the blocks of the chain just read. It is disposed before the
                // chain is deleted in the finally below.
                using (NativeFlacMetaIterator it = new NativeFlacMetaIterator(chain, _path))
                {
                    // do/while handles the current block before calling next(), so the first
                    // block, STREAMINFO in a FLAC stream, is not skipped.
                    do
                    {
                        // A fresh struct per block, filled only for the two types handled below.
                        LibFlacBridge.FLAC__StreamMetadata data = new LibFlacBridge.FLAC__StreamMetadata();
                        switch (it.getCurrentType())
                        {
                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_STREAMINFO:
                                it.getCurrentBody(ref data);
                                info.SAMPLE_RATE = (int)data.sample_rate;
                                info.SAMPLE_CH = (int)data.channels;
                                info.SAMPLE_BIT = (int)data.bits_per_sample;
                                // A zero sample rate leaves DURATION and BIT_RATE unset instead of
                                // dividing by zero.
                                if (data.sample_rate != 0)
                                {
                                    // Whole seconds, truncated: 13,230,000 samples at 44100 Hz
                                    // gives 300 s.
                                    info.DURATION = (int)(data.total_samples / data.sample_rate);
                                    if (info.DURATION != 0)
                                    {
                                        // Average rate over the whole file, metadata and pictures
                                        // included, computed in long so size × 8 does not
                                        // overflow. Example: 30,000,000 bytes × 8 / 300 s =
                                        // 800,000 bps.
                                        info.BIT_RATE = (int)((long)info.FILE_SIZE * 8 / info.DURATION);
                                    }
                                }
                                break;

                            case LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT:
                                it.getCurrentBody(ref data);
                                // The struct size is the stride for stepping through the native
                                // array of comment entries.
                                int size = Marshal.SizeOf(typeof(LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry));
                                for (int i = 0; i < data.num_comments; i++)
                                {
                                    // Reads entry i at byte offset i × size from the comments
                                    // pointer.
                                    LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry entry = CastUtility.Get<LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry>(data.comments, i * size);
                                    // The string is built from the entry's pointer and byte
                                    // length.
                                    using (M_UTF8 comment = new M_UTF8(entry.entry, entry.length, false))
                                    {
                                        setVorbisComment(info, comment.STR);
                                    }
                                }
                                break;
                        }
                    }
                    while (it.next());
                }
            }
            finally
            {
                // The chain is freed even when reading or parsing throws.
                LibFlacBridge.FLAC__metadata_chain_delete(chain);
            }
        }

        /// <summary>
        /// "名前=値" のコメントを曲の情報に入れます。
        /// </summary>
        private static void setVorbisComment(SongInfo info, string comment)
        {
            // Splits at the first '=', so a value may itself contain '=': "TITLE=a=b" gives the
            // title "a=b".
            int eq = comment.IndexOf('=');
            if (eq < 0)
            {
                // A comment without '=' is ignored.
                return;
            }
            string value = comment.Substring(eq + 1);
            // Field names match case-insensitively and unknown names are ignored. A repeated name
            // overwrites the earlier value, so the last one wins.
            switch (comment.Substring(0, eq).ToUpperInvariant())
            {
                case "TITLE": info.SONG_NAME = value; break;
                case "ARTIST": info.ARTIST_NAME = value; break;
                case "ALBUM": info.ALBUM_NAME = value; break;
                case "GENRE": info.GENRE_NAME = value; break;
                case "DATE": info.YEAR = value; break;
                case "COMPOSER": info.COMPOSER_NAME = value; break;
                case "ORGANIZATION": info.PUBLISHER = value; break;
                case "TRACKNUMBER":
                    // "3/12" の形もある
                    int track;
                    // "3/12" parses as 3. A value that does not parse stores 0, because TryParse
                    // sets its output to 0 on failure.
                    int.TryParse(value.Split('/')[0], out track);
                    info.ALBUM_TRACK = track;
                    break;
            }
        }

        /// <summary>
        /// Writes only the title, artist, album, genre, track and year. Artist and genre replace
        /// any existing lists with a single entry.
        /// </summary>
        public void writeSongInfo(ISongInfo info)
        {
            using (TagLib.File file = openTagFile())
            {
                TagLib.Tag tag = file.Tag;
                tag.Title = info.SONG_NAME;
                tag.Performers = new string[] { info.ARTIST_NAME };
                tag.Album = info.ALBUM_NAME;
                tag.Genres = new string[] { info.GENRE_NAME };
                tag.Track = (uint)info.ALBUM_TRACK;
                uint year;
                // A YEAR that does not parse, such as an empty string, writes 0, which
                // readSongInfo reads back as an empty year.
                uint.TryParse(info.YEAR, out year);
                tag.Year = year;
                // Saves to the file on disk, so the file must be writable and not locked.
                file.Save();
            }
        }
    }
}
