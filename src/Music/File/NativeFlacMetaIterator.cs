/*
 * Walks and edits the metadata blocks of a FLAC file through a libFLAC iterator bound to a chain
 * the caller supplies. The constructor creates the native iterator and points it at the chain's
 * first block. next, getCurrentType and the body getters move and read the cursor, while the
 * replace and append methods edit a VORBIS_COMMENT block or add or swap new comment and picture
 * blocks. The public operations check that the iterator handle is still live, and failures are
 * raised as MusicFileException carrying the file path. Dispose frees the iterator, after which
 * those checks throw.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.File
{
 	/// libFLACのメタデータハンドラを処理する
	 internal class NativeFlacMetaIterator : IDisposable
	{
	  /// 動作対象メタデータのイレータ
	  IntPtr _iterator = IntPtr.Zero;
	   /// 検索対象
	  readonly string[] _commentSearchtable
	    = new string[] { "TITLE",
	     "TRACKNUMBER",
	     "ALBUM",
	     "ARTIST",
	     "GENRE",
	     "DATE",
	     "ORGANIZATION",
	     "PERFORMER"
	    };
	  #region public
	  /// コンストラクタ
	  /// <param name="chain">FLACコンテナを管理するメタデータチェイン</param>
	  /// <param name="path">テクニカルエラーに使用するファイルパス</param>
	  public NativeFlacMetaIterator(IntPtr chain, string path)
	  {
	   // _path is set first so createException can name the file even when iterator creation
	   // fails.
	   _path = path;
	   _iterator = LibFlacBridge.FLAC__metadata_iterator_new();
	   // A null handle from iterator_new is reported as out of memory, wrapped like every other
	   // failure here.
	   if (_iterator == IntPtr.Zero)
	   {
	    throw createException(new OutOfMemoryException("FLAC__metadata_iterator_new"));
	   }
	   // The iterator starts at the chain's first block and only refers to chain, so the chain
	   // must outlive this object.
	   LibFlacBridge.FLAC__metadata_iterator_init(_iterator, chain);
	  }

	  /// デストラクタ
	  void IDisposable.Dispose()
	  {
	   // Reached through a cast or a using block because the implementation is explicit; zeroing
	   // the handle makes a second Dispose do nothing and makes later calls throw.
	   if (_iterator != IntPtr.Zero)
	   {
	    LibFlacBridge.FLAC__metadata_iterator_delete(_iterator);
	    _iterator = IntPtr.Zero;
	   }
	  }
   /// 一件カーソルを進める
   /// <returns>falseは次のデータが見つからない</returns>
   public bool next()
   {
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::next() when not initialized"));
    }
    // Returns false when the cursor is already on the last block.
    return LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_next(_iterator));
   }

   /// カーソルが指すデータ種別を取得する
   /// <returns>データ種別</returns>
   public LibFlacBridge.FLAC__MetadataType getCurrentType()
   {
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentType() when not initialized"));
    }
    return LibFlacBridge.FLAC__metadata_iterator_get_block_type(_iterator);
   }

   /// カーソルが指すデータ本体を取得する
   /// <param name="data">データ</param>
   public void getCurrentBody(ref LibFlacBridge.FLAC__StreamMetadata data)
   {
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
    }
    // data ends up as the struct CastUtility.Get builds from the cursor's block pointer, which
    // remains the chain's block.
    data.initialize();
    data = Zalnodor.Utility.CastUtility.Get<LibFlacBridge.FLAC__StreamMetadata>(
      LibFlacBridge.FLAC__metadata_iterator_get_block(_iterator)
    );
   }

   /// カーソルが指すデータのポインタを取得する
   /// <returns>データのポインタ</returns>
   public IntPtr getCurrentBodyPtr()
   {
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
    }
    // The pointer belongs to the chain: edits through it change the chain's block, and the caller
    // must not delete it.
    return LibFlacBridge.FLAC__metadata_iterator_get_block(_iterator);
   }

   /// メタデータVorbisCommentエントリを変更する
   /// <param name="block">VorbisCommentのブロック本体ポインタ</param>
   /// <param name="field">フィールド文字列</param>
   /// <param name="value">バリュー</param>
   /// <remarks>
   /// Vorbis Comment形式の無圧縮メタデータブロック情報をフィールド、
   /// バリューペアを使って魔手諭する<br />
   /// メタデータ情報を更新するのではない<br />
   /// バリューが存在しない場合はフィールドを削除する
   /// </remarks>
   public void replaceVorbisCommentField(IntPtr block, string field, string value)
   {
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::replaceVorbisCommentField() when not initialized"));
    }

    // Empty text deletes the field instead of writing an empty value; a null value throws at
    // CompareTo.
    if (value.CompareTo("") == 0)
    {
     deleteVorbisCommentField(block, field);
     return;
    }
    changeVorbisCommentField(block, field, value);
   }

   /// VorbisComment指定フィールドを削除する
   /// <param name="block">VorbisCommentのブロック本体ポインタ</param>
   /// <param name="field">対象フィールド名</param>
   private void deleteVorbisCommentField(IntPtr block, string field)
   {
    using (Zalnodor.Utility.M_UTF8 pField = new Zalnodor.Utility.M_UTF8(field))
    {
     // libFLAC returns 1 when an entry was removed, 0 when none matched and -1 on allocation
     // failure, so deleting an absent field still succeeds.
     int ret = LibFlacBridge.FLAC__metadata_object_vorbiscomment_remove_entry_matching(block, pField.PTR);
     if (ret == -1)
     {
      throw createException("FLAC__metadata_object_vorbiscomment_remove_entries_matching");
     }
    }
   }

   /// VorbisComment指定フィールドを変更する
   /// <param name="block">VorbisCommentのブロック本体ポインタ</param>
   /// <param name="field">対象フィールド名</param>
   /// <param name="value">変更後の値</param>
   private void changeVorbisCommentField(IntPtr block, string field, string value)
   {
    using (Zalnodor.Utility.M_UTF8 pField = new Zalnodor.Utility.M_UTF8(field))
    using (Zalnodor.Utility.M_UTF8 pValue = new Zalnodor.Utility.M_UTF8(value))
    {
     // 新しい値を仮作成
     LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry newEntry = new LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry();
     // Builds a standalone NAME=value entry; the pField and pValue buffers only need to last
     // through these calls, which the using blocks ensure.
     bool ret = LibFlacBridge.IsSuccess(
      LibFlacBridge.FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(ref newEntry, pField.PTR, pValue.PTR)
     );
     if (!ret)
     {
      throw createException("FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair");
     }
     // ブロックの指定フィールドを置き換える
     ret = LibFlacBridge.IsSuccess(
      LibFlacBridge.FLAC__metadata_object_vorbiscomment_replace_comment(block, newEntry, 0, 1)
     );
     // In the call above, all=0 replaces only the first entry with this field name, or appends the
     // entry if none matches, and copy=1 makes the block keep its own copy.
     if (!ret)
     {
      throw createException("FLAC__metadata_object_vorbiscomment_replace_comment");
     }
    }
   }
   #endregion

   #region private
   /// テクニカルエラー作成ヘルパー
   /// <param name="message">スロー文を作る文言</param>
   /// <returns>スロー文</returns>
   private Zalnodor.Music.Types.MusicFileException createException(string message)
   {
    // IOException's second argument is its HRESULT, here 0; the message names the libFLAC call
    // that failed.
    return createException(new System.IO.IOException(message, 0));
   }

   /// テクニカルエラー作成ヘルパー
   /// <param name="e">スロー文を作る内部例外</param>
   /// <returns>スロー文</returns>
   private Zalnodor.Music.Types.MusicFileException createException(Exception e)
   {
    // Each failure becomes a FLAC_InternalError MusicFileException carrying the file path and this
    // class's type name, with the original error as the inner exception.
    return new Zalnodor.Music.Types.MusicFileException(
     _path,
     Zalnodor.Music.Types.MusicFileException.ErrorType.FLAC_InternalError,
     GetType().ToString(),
     e
    );
   }
   /// 一致なきフィールド、バリューペアの作成と追加
   /// <param name="comments">KeyValuePair配列</param>
   public void appendVorbisComment(KeyValuePair<string, string>[] comments)
   {
    // Builds a new VORBIS_COMMENT block with every pair appended in array order, keeping duplicate
    // names as separate entries, and inserts it after the cursor; an empty array inserts an empty
    // block.
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::getCurrentBody() when not initialized"));
    }
    IntPtr metadata = LibFlacBridge.FLAC__metadata_object_new(LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT);
    if (metadata == IntPtr.Zero)
    {
     throw createException(new OutOfMemoryException("FLAC__metadata_object_new"));
    }
    // Failures raised through createException are MusicFileException, which the catch uses to free
    // the block that no chain holds yet before rethrowing.
    try
    {
     for (int i = 0; i < comments.Length; ++i)
     {
      using(Zalnodor.Utility.M_UTF8 convField = new Zalnodor.Utility.M_UTF8(comments[i].Key))
      using(Zalnodor.Utility.M_UTF8 convValue = new Zalnodor.Utility.M_UTF8(comments[i].Value))
      {
       // 新しい値を仮作成
       LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry newEntry = new LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry();
       bool ret = LibFlacBridge.IsSuccess(
        LibFlacBridge.FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair(
         ref newEntry,
         convField.PTR,
         convValue.PTR
        )
       );
       if (!ret)
       {
        throw createException("FLAC__metadata_object_vorbiscomment_entry_from_name_value_pair");
       }
       // copy=1 makes the block store its own copy of newEntry.
       ret = LibFlacBridge.IsSuccess(
        LibFlacBridge.FLAC__metadata_object_vorbiscomment_append_comment(metadata, newEntry, 1)
       );
       if (!ret)
       {
        throw createException("FLAC__metadata_object_vorbiscomment_append_comment");
       }
      }
     }
     // Once the insert succeeds the chain holds the block, so metadata is deleted only on the
     // failure path.
     if (!LibFlacBridge.IsSuccess(
      LibFlacBridge.FLAC__metadata_iterator_insert_block_after(_iterator, metadata))
     )
     {
      throw createException("FLAC__metadata_iterator_insert_block_after");
     }
    }
    catch(Zalnodor.Music.Types.MusicFileException e)
    {
     // 再スローする
     LibFlacBridge.FLAC__metadata_object_delete(metadata);
     throw e;
    }
   }
   /// 画像付加メタブロックの作成
   /// <param name="mimeType">メタタイプ"image/png"("image/jpeg")</param>
   /// <param name="description">説明文("Front Cover")</param>
   /// <param name="data">画像バイナリデータ</param>
   private IntPtr getPictureBlock(string mimeType, string description, byte[] data)
   {
    // Returns a new PICTURE block that no chain holds yet, so the caller must insert or set it, or
    // delete it. Only MIME type, description and data are set, each with copy=1, so libFLAC keeps
    // its own copies and the converted buffers can be released when their using blocks end.
    if (_iterator == IntPtr.Zero)
    {
     throw createException(new InvalidOperationException("Invoke NativeFlacMetaIterator::setPicture() when not initialized"));
    }
    IntPtr metadata = LibFlacBridge.FLAC__metadata_object_new(LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_PICTURE);
    if (metadata == IntPtr.Zero)
    {
     throw createException(new OutOfMemoryException("FLAC__metadata_object_new"));
    }
    try
    {
     using (Zalnodor.Utility.M_UTF8 convMimeType = new Zalnodor.Utility.M_UTF8(mimeType))
     using (Zalnodor.Utility.M_UTF8 convDescription = new Zalnodor.Utility.M_UTF8(description))
     {
      if (!LibFlacBridge.IsSuccess(
       LibFlacBridge.FLAC__metadata_object_picture_set_mime_type(metadata, convMimeType.PTR, 1))
      )
      {
       throw createException("FLAC__metadata_object_picture_set_mime_type");
      }

      if (!LibFlacBridge.IsSuccess(
       LibFlacBridge.FLAC__metadata_object_picture_set_description(metadata, convDescription.PTR, 1))
      )
      {
       throw createException("FLAC__metadata_object_picture_set_description");
      }
      // 複製させるのはbyte配列
      using (Zalnodor.Utility.M_BYTES convData = new Zalnodor.Utility.M_BYTES(data))
      {
       // The data length is passed as uint taken from the converted byte array.
       if (!LibFlacBridge.IsSuccess(
        LibFlacBridge.FLAC__metadata_object_picture_set_data(
         metadata,
         convData.PTR,
         (uint)convData.BYTES.Length,
         1))
        )
       {
        throw createException("FLAC__metadata_object_picture_set_data");
       }
      }
      // Returned from inside the try, so the catch frees metadata only when a setter failed.
      return metadata;
     }
    }
    catch (Zalnodor.Music.Types.MusicFileException e)
    {
     // 再スローする
     LibFlacBridge.FLAC__metadata_object_delete(metadata);
     throw e;
    }
   }
   /// 画像の置き換え
   /// <param name="mimeType">メタタイプ"image/png"("image/jpeg")</param>
   /// <param name="description">説明文("Front Cover")</param>
   /// <param name="data">画像バイナリデータ</param>
   public void replacePicture(string mimeType, string description, byte[] data)
   {
    // getPictureBlock checks the iterator handle and deletes its own block when it fails; newBlock
    // then stays IntPtr.Zero, so the catch below does not delete anything twice.
    IntPtr newBlock = IntPtr.Zero;
    try
    {
     newBlock = getPictureBlock(mimeType, description, data);
     // On success the new picture replaces whatever block the cursor is on.
     if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_set_block(_iterator, newBlock)))
     {
      throw createException("FLAC__metadata_iterator_set_block");
     }
    }
    catch (Zalnodor.Music.Types.MusicFileException e)
    {
     // Non-zero only when set_block failed, and the block is then freed because no chain holds it.
     if (newBlock != IntPtr.Zero)
     {
      LibFlacBridge.FLAC__metadata_object_delete(newBlock);
     }
     throw e;
    }
   }
   /// 画像の挿入
   /// <param name="mimeType">メタタイプ"image/png"("image/jpeg")</param>
   /// <param name="description">説明文("Front Cover")</param>
   /// <param name="data">画像バイナリデータ</param>
   public void appendPicture(string mimeType, string description, byte[] data)
   {
    IntPtr newBlock = IntPtr.Zero;
    try
    {
     newBlock = getPictureBlock(mimeType, description, data);
     // Adds the picture after the current block and leaves existing blocks in place, unlike
     // replacePicture.
     if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_iterator_insert_block_after(_iterator, newBlock)))
     {
      throw createException("FLAC__metadata_iterator_insert_block_after");
     }
    }
    catch (Zalnodor.Music.Types.MusicFileException e)
    {
     if (newBlock != IntPtr.Zero)
     {
      LibFlacBridge.FLAC__metadata_object_delete(newBlock);
     }
     throw e;
    }
   }
   #endregion
	 /// 存在パス
	 string _path;
	}
}
