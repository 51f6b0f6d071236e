namespace Zalnodor.Music.Types
{
    /// <summary>
    /// クロスフェード機能の判定
    /// </summary>
    public static class CrossfadeUtility
    {
        /// <summary>
        /// クロスフェードプレイリストを使える機種か (機種の種類 "08" と "09")
        /// </summary>
        public static bool IsAvailableModel(string modelName, string modelType)
        {
            return modelType == "08" || modelType == "09";
        }
    }
}
