namespace Zalnodor.DataManager
{
    /// <summary>
    /// 曲リストに表示できる項目
    /// </summary>
    public enum DisplayItemId
    {
        AlbumName,
        ArtistName,
        GenreName,
        TrackNumber,
        Publisher,
        Year,
        FileSize,
        Comment,
        Duration,
        EncodeType,
        SamplingRate,
        Bitrate,
        Rating,
        AnalyzeStatus,
        SongWriter,
        Composer,
        FileName,
        FilePath,
        RegisterdDay,
        CreatedDay,
        AlbumArt,
        LastSyncDate,
        TrackLooupStatus,
        SongName
    }
}
