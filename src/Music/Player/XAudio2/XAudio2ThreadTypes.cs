namespace Zalnodor.Music.Player.XAudio2
{
    // XAudio2MusicPlayerThreadParam の各フィールドの型。スレッド間で受け渡す値・キューと、その中身のレコード。
    // 名前が使われるだけで、メンバーを読み書きするコードはない。

    /// <summary>スレッド間で受け渡す値</summary>
    class ThreadSharedData<T>
    {
    }

    /// <summary>スレッド間で受け渡すキュー</summary>
    class ThreadSharedQueue<T>
    {
    }

    /// <summary>再生中の情報</summary>
    struct PLAY_INFO
    {
    }

    /// <summary>再生準備の通知</summary>
    struct PREPARATION_INFO
    {
    }

    /// <summary>デコードした PCM データ</summary>
    struct PCM_DATA_INFO
    {
    }
}
