/*
 * Lists the three analysis-state icons shown in the song list.
 */
namespace Zalnodor.Controls
{
    /// <summary>
    /// 曲リストの解析状態アイコンの種類 (IxdavoDataGridView.AnalyzeStateIcon*)
    /// </summary>
    public enum AnalyzeStatusImage
    {
        NotYet,
        Analyzed,
        Failure,
    }
}
