/*
 * Defines enums for confirmation-dialog results and for how sync treats same-named or
 * untransferable files, plus the constant folder and file names used on a target.
 */
namespace Zalnodor.Common
{
    /// <summary>
    /// 確認ダイアログで選ばれたボタン
    /// </summary>
    public enum ConfirmDialogResult
    {
        /// <summary>ボタンを押さずに閉じた</summary>
        None,
        /// <summary>
        /// The members have no explicit values, so each value is its position: None 0, Yes 1,
        /// AllYes 2, Overwrite 3 and so on. Inserting a member shifts every later value.
        /// </summary>
        Yes,
        AllYes,
        /// <summary>新しいときだけ上書き</summary>
        Overwrite,
        No,
        AllNo,
        Cancel,
        Retry,
        Abort,
        Ignore,
    }

    /// <summary>
    /// 同期中の同名ファイルの扱い
    /// </summary>
    public enum ConfirmOverwriteState
    {
        /// <summary>止めて確認する</summary>
        StopAndDialog,
        /// <summary>常に上書き</summary>
        AlwaysOverwrite,
        /// <summary>新しいときだけ上書き</summary>
        LatestOverwrite,
        /// <summary>常に飛ばす</summary>
        AlwaysSkip,
        /// <summary>同期を中止</summary>
        Cancel,
    }

    /// <summary>
    /// 転送設定: 同名ファイルの扱い (ユーザー設定の整数値)
    /// </summary>
    public enum TrnasSettingSameName
    {
        /// <summary>
        /// Because these are kept as integers, the positions are the stored values: StopAndDialog
        /// 0, AlwaysOverwrite 1, LatestOverwrite 2 and NotOverwrite 3. Reordering them would change
        /// what an already-saved setting means.
        /// </summary>
        StopAndDialog,
        AlwaysOverwrite,
        LatestOverwrite,
        NotOverwrite,
    }

    /// <summary>
    /// 転送設定: 転送できなかったファイルの扱い (ユーザー設定の整数値)
    /// </summary>
    public enum TrnasSettingNotTrnas
    {
        /// <summary>
        /// StopAndDialog is 0 and Continue is 1.
        /// </summary>
        StopAndDialog,
        Continue,
    }

    /// <summary>
    /// ターゲットの管理フォルダとファイルの名前
    /// </summary>
    public static class TargetDeviceSettingDefines
    {
        /// <summary>管理フォルダ (ターゲットのシステムフォルダ)</summary>
        public const string ManagementFolderName = "zalnodor.dap";
        /// <summary>ターゲットの設定ファイル</summary>
        public const string ConfigSettingFileName = "@config.ini";
        /// <summary>ターゲットのアイコン</summary>
        public const string IconFileName = "@icon.png";
        /// <summary>曲フォルダ</summary>
        public const string MusicFolderName = "MUSIC";
        /// <summary>ライブラリのデータベース</summary>
        public const string MusicLibDataBaseFileName = "library.db";
        /// <summary>SQLite データベース</summary>
        public const string SQLiteDataBaseFileName = "zalnodor.db";
        /// <summary>DAP データベース</summary>
        public const string DAPDataBaseFileName = "music.dap";
        /// <summary>アルバムアートファイルの拡張子</summary>
        public const string KadFileExtension = ".kad";
    }
}
