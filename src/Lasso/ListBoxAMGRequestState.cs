namespace Zalnodor
{
    /// <summary>
    /// アーティスト・アルバム一覧に表示するLasso検索状態(項目データには int で保持)
    /// </summary>
    public enum ListBoxAMGRequestState
    {
        None = 0,
        NotYet,         // 未検索
        LookingUp,      // 検索中
        Finished,       // 全曲検索済み
        NoData,         // 該当データなし
        NoFinished,     // 一部のみ検索済み
    }
}
