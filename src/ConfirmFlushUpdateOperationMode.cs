namespace Zalnodor
{
    /// <summary>
    /// 保留中のフラッシュアップデート要求の扱い
    /// </summary>
    public enum ConfirmFlushUpdateOperationMode
    {
        /// <summary>更新する</summary>
        Update,
        /// <summary>保留する</summary>
        Pending,
        /// <summary>要求を削除する</summary>
        Delete
    }
}
