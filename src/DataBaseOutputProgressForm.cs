/*
 * Shows a modal dialog while a background worker scans a drive for song and video files and writes
 * DAP database files for them in a folder on that drive. Run normalizes the drive string, checks
 * that it exists and shows the dialog. OnShown starts the worker. DoWork enumerates files, reads
 * their song info, builds the track lists, writes music.dap and video.dap, and stores a
 * DataBaseOutputResult in e.Result. ProgressChanged and the BeginInvoke'd status method update the
 * controls, while RunWorkerCompleted turns the result into a message and DialogResult and closes
 * the form, which refuses every close before then.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Database.DAP;

using System.Collections.Generic;

namespace Zalnodor
{
	/// <summary>
	/// データベース作成の進行状態を伝えるフォームを表すクラスです。
	/// </summary>
	public class DataBaseOutputProgressForm : Zalnodor.Controls.IxdavoForm
	{
		/// <summary>DAP 仕様の音楽ファイル数の最大</summary>
		private const int C_MAX_MUSIC_FILE = 65535;
		/// <summary>DAP 仕様の動画ファイル数の最大</summary>
		private const int C_MAX_VIDEO_FILE = 65535;

		/// <summary>登録ファイルを検索するバックグラウンドワーカースレッド</summary>
		Zalnodor.Utility.STABackgroundWorker _backWarker = new Zalnodor.Utility.STABackgroundWorker();

		/// <summary>
		/// Signature used to post a status message to the UI thread through BeginInvoke in
		/// StatuaMessagNotifyEvent.
		/// </summary>
		private delegate void StausMessageNotifyDelegate( string message );
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.ProgressBar progressBarCratingDataBase;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>指定されたドライブ文字列</summary>
		private string _driveLetter = string.Empty;
		/// <summary>検索ルートディレクトリ</summary>
		private string _rootDir = string.Empty;

		/// <summary>
		/// Context and problem callback are set only for the duration of Run; DoWork reads them
		/// while the dialog is shown, and Run clears them afterwards.
		/// </summary>
		Zalnodor.Music.File.ManagedPathContext _ctx;
		Zalnodor.Music.Types.FileSyncCallback _problemCallback;
		/// <summary>
		/// Stays false until RunWorkerCompleted, so OnFormClosing cancels every close attempt while
		/// the worker runs, including the Cancel button's DialogResult and the Esc key.
		/// </summary>
		private bool _allowFormClose;
		private System.Windows.Forms.Label labelFileName;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="driveLetter"></param>
		public DataBaseOutputProgressForm( string driveLetter )
		{
			// InitializeComponent must run first because InitializeBackgroungWorker configures the
			// progress bar and file label that it creates.
			InitializeComponent();
			InitializeBackgroungWorker();

			_driveLetter = driveLetter;
		}

		/// <summary>
		/// Returns true only when the worker ended with Success (DialogResult.OK); returns false
		/// without showing the dialog when the root directory does not exist.
		/// </summary>
		public bool Run( Zalnodor.Music.File.ManagedPathContext ctx, Zalnodor.Music.Types.FileSyncCallback problemCallback )
		{
			_ctx = ctx;
			_problemCallback = problemCallback;

			try
			{
				_rootDir = _driveLetter;
				// Example: "E" becomes "E:\" and "E:" becomes "E:\"; any other string is kept as
				// given before being turned into a full path.
				if( _rootDir.Length == 1 )
				{
					_rootDir += ":\\";
				}
				else if( _rootDir.EndsWith( ":" ) )
				{
					_rootDir += "\\";
				}
				_rootDir = Zalnodor.Win32.Win32API.GetFullPathName( _rootDir );

				if( System.IO.Directory.Exists( _rootDir ) == false )
				{
					// 指定されたドライブ文字列がないときは中止
					return false;
				}
				// Blocks until RunWorkerCompleted closes the form.
				return this.ShowDialog() == DialogResult.OK;
			}
			finally
			{
				// Cleared in finally so the references are dropped after the dialog, after the
				// early false return and on an exception.
				_ctx = null;
				_problemCallback = null;
			}
		}

		/// <summary>
		/// Showedイベント処理
		/// </summary>
		/// <param name="e">イベント情報</param>
		protected override void OnShown( EventArgs e )
		{
			// まず、バックグラウンドワーカースレッドを開始する
			_backWarker.RunWorkerAsync();

			// The worker is started before the Shown handlers run, so the scan begins as soon as
			// the dialog is visible.
			base.OnShown( e );
		}

		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			// Rejects closing until the worker has completed; the Cancel button therefore cannot
			// dismiss the dialog directly and only requests cancellation through its Click
			// handler.
			if( !_allowFormClose )
			{
				e.Cancel = true;
			}

			base.OnFormClosing( e );
		}

		/// <summary>
		/// Cancelボタンのイベントハンドラ関数
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">情報</param>
		private void buttonCancel_Click( object sender, System.EventArgs e )
		{
			// Only sets CancellationPending; DoWork checks it once per file and reports Canceled
			// through e.Result, after which RunWorkerCompleted closes the form.
			_backWarker.CancelAsync();
		}

		/// <summary>
		/// バックグラウンドワーカースレッドを初期化する
		/// </summary>
		private void InitializeBackgroungWorker()
		{
			_backWarker.DoWork += new DoWorkEventHandler( BackWarker_DoWork );
			_backWarker.ProgressChanged += new ProgressChangedEventHandler( BackWarker_ProgressChanged );
			_backWarker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( BackWarker_RunWorkerCompleted );

			// Marquee style is kept until ProgressChanged reports a positive percentage.
			progressBarCratingDataBase.Minimum = 0;
			progressBarCratingDataBase.Maximum = 100;
			progressBarCratingDataBase.Value = 0;
			progressBarCratingDataBase.Style = ProgressBarStyle.Marquee;
			this.labelFileName.Text = string.Empty;
		}

		/// <summary>
		/// 指定フォルダを検索する
		/// </summary>
		private bool ExploreDirectory( DirectoryInfo dir, List<string> filePathList, bool cancellationPending )
		{
			bool result = true;

			// Files of a directory are collected before its subdirectories are visited, so a
			// parent's files come before its children's in the list.
			FileInfo[] fileList = dir.GetFiles();
			foreach( FileInfo fileInfo in fileList )
			{
				if( cancellationPending )
				{
					// 実行中止が発生した
					result = false;
					break;
				}

				// Only names that pass ConfirmExtension are collected.
				if( ConfirmExtension( fileInfo.Name ) == false )
				{
					// ここで拡張子のチェック
					continue;
				}

				string filePath = Path.Combine( dir.FullName, fileInfo.Name );
				filePathList.Add( filePath );
			}

			// このあと、再帰的に繰り返す
			if( cancellationPending == false )
			{
				DirectoryInfo[] dirList = dir.GetDirectories();
				foreach( DirectoryInfo directoryInfo in dirList )
				{
					if( cancellationPending )
					{
						// 実行中止が発生した
						result = false;
						break;
					}

					ExploreDirectory( directoryInfo, filePathList, cancellationPending );
				}
			}
			return result;
		}

		/// <summary>
		/// ファイルの拡張子を確認し、マージ対象のファイルの場合 true を返す
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private bool ConfirmExtension( string fileName )
		{
			bool result = false;

			// 拡張子の取得
			string fileExt = System.IO.Path.GetExtension( fileName );
			// Comparison is case-insensitive through ToLower; a name without an extension gives an
			// empty string and is rejected.
			switch( fileExt.ToLower() )
			{
				case ".mp3":
				case ".wma":
				case ".wav":
				case ".m4a":
					result = true;
					break;
			}
			return result;
		}

		/// <summary>
		/// 指定フォルダを検索開始のイベントハンドラ
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">情報</param>
		private void BackWarker_DoWork( object sender, DoWorkEventArgs e )
		{
			// Starts as NoMusicFile and becomes Success at the first readable, unprotected file; a
			// cancel sets Canceled, any exception sets Failed, and RunWorkerCompleted switches on
			// this value.
			e.Result = DataBaseOutputResult.NoMusicFile;
			// Holds the path being processed so the problem callback can name it; it is cleared
			// after the scan, so errors while writing the database files report an empty path.
			string _workPath = string.Empty;
			try
			{
				this.progressBarCratingDataBase.Minimum = 0;
				this.progressBarCratingDataBase.Maximum = 100;
				this.progressBarCratingDataBase.Value = 0;
				this.progressBarCratingDataBase.Style = ProgressBarStyle.Marquee;

				Zalnodor.Utility.STABackgroundWorker backWarker = ( Zalnodor.Utility.STABackgroundWorker )sender;

				this.StatuaMessagNotifyEvent( Resources.String_Progress_ScanMissingFiles );
				string[] searchPaths = new string[] { _rootDir };
				int allFileCount = 0;
				Zalnodor.Music.File.SongFinder.GetFind2CountDelegate getFind2Count = new Zalnodor.Music.File.SongFinder.GetFind2CountDelegate( Zalnodor.Music.File.SongFinder.GetFind2Count );
				// The total file count is computed asynchronously; until its callback stores it,
				// allFileCount stays 0, no percentage is computed and the bar stays in marquee
				// style.
				getFind2Count.BeginInvoke( searchPaths, ( ar ) =>
				{
					allFileCount = getFind2Count.EndInvoke( ar );
				}, null );

				Zalnodor.Utility.HiddenChecker hiddenChk = new Zalnodor.Utility.HiddenChecker();

				int progressValue = 0;
				Zalnodor.Utility.SafeTick progressTick = new SafeTick();

				// DAP ビルダーへ渡すファイルの組み立て用
				List<IDapTrack> dapTrackList = new List<IDapTrack>();
				List<IDapTrack> dapVideoTrackList = new List<IDapTrack>();
				DapExtensiblePlaylistEntry allVideoPlaylist = new DapExtensiblePlaylistEntry( "Video" );

				// The checker decides for each path whether the file counts as a song, a movie or
				// neither.
				IAvailableChecker availableChecker = AvailableMap.Default["11JJN"];

				string basePathLong = _rootDir;
				// The long and short (8.3, upper-cased) root forms both end in the directory separator. This lets the
				// Replace calls below strip the root from each path.
				string basePathShort = FileUtil.ToShortPathName( basePathLong ).ToUpper();
				if( !basePathLong.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				{
					basePathLong += Path.DirectorySeparatorChar.ToString();
				}
				if( !basePathShort.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				{
					basePathShort += Path.DirectorySeparatorChar.ToString();
				}

				// Example with root "E:\": "E:\Music\Pop\song.mp3" becomes "/Music/Pop/song.mp3";
				// the short 8.3 upper-case form is handled the same way against the short root.
				SubDelegate<DAPSongTrack, string> get_FolderAndFileName = delegate( DAPSongTrack track, string longPath )
				{
					string shortPath = FileUtil.ToShortPathName( longPath ).ToUpper(); // 8.3
					longPath = longPath.Replace( basePathLong, "\\" ).Replace( '\\', '/' );
					shortPath = shortPath.Replace( basePathShort, "\\" ).Replace( '\\', '/' );

					// For "/Music/Pop/song.mp3" the last slash is at 10, so ii is 11, the folder
					// is "/Music/Pop/" and the file name is "song.mp3".
					int ii = longPath.LastIndexOf( '/' ) + 1;
					track.FolderName = longPath.Substring( 0, ii );
					track.FileName = longPath.Substring( ii );

					ii = shortPath.LastIndexOf( '/' ) + 1;
					track.ShortFolderName = shortPath.Substring( 0, ii );
					track.ShortFileName = shortPath.Substring( ii );
				};

				// LoopContext.Counter wraps the enumeration, and LoopContext.Count below gives the
				// number of files reached so far.
				foreach( string filePath in LoopContext.Counter( SongFinder.enumFiles( searchPaths ) ) )
				{
					if( backWarker.CancellationPending )
					{
						// 実行中止が発生した
						e.Result = DataBaseOutputResult.Canceled;
						break;
					}
					System.Threading.Thread.Sleep( 1 );

					if( 0 < allFileCount )
					{
						// Example: 350 of 1000 files gives 70 * 350 / 1000 = 24 with integer
						// division; the scan fills 0 to 70, and the final report jumps to 100.
						progressValue = 70 * LoopContext.Count / allFileCount;
					}
					// Progress is reported only once the tick counter reaches 125 since its last
					// reset, which limits UI updates; the label shows the file's directory.
					if( 125 <= progressTick.TickCount )
					{
						progressTick.Reset();
						backWarker.ReportProgress( progressValue, Path.GetDirectoryName( filePath ) );
					}
					_workPath = filePath;

					if( hiddenChk.IsHidden( filePath ) )
					{
						// 隠しフォルダや隠しファイルの除外ここから
						continue;
					}
					// 隠しフォルダや隠しファイルの除外ここまで

					bool checkSong = availableChecker.CheckSong( filePath );
					bool checkMovie = availableChecker.CheckMovie( filePath );
					// A file the checker accepts as a movie goes to the video list even when it
					// also passes as a song.
					if( checkSong || checkMovie )
					{
						ISongFile songFile = SongFinder.GetSongFile( filePath );
						if( songFile != null )
						{
							//ファイルを解析し曲情報を取得
							ISongInfo songInfo = null;
							// A MusicFileException while reading song info only skips that file;
							// any other exception ends the whole run as Failed.
							try
							{
								songInfo = songFile.readSongInfo();
							}
							catch( Zalnodor.Music.Types.MusicFileException )
							{
								songInfo = null;
							}

							// Protected files and files without song info are left out of both
							// lists.
							if( ( songInfo != null ) && ( songInfo.IS_PROTECTED == false ) )
							{
								DAPSongTrack dapSongTrack = new DAPSongTrack();

								if( checkMovie == false )
								{
									dapSongTrack.TrackID = new DAPTrackID( filePath );
									dapSongTrack.TrackName = songInfo.SONG_NAME;
									dapSongTrack.GenreName = songInfo.GENRE_NAME;
									dapSongTrack.ArtistName = songInfo.ARTIST_NAME;
									dapSongTrack.AlbumName = songInfo.ALBUM_NAME;
									dapSongTrack.AlbumTrack = songInfo.ALBUM_TRACK;
									dapSongTrack.Duration = songInfo.DURATION;
									dapSongTrack.FileSize = songInfo.FILE_SIZE;
									get_FolderAndFileName( dapSongTrack, filePath );

									dapTrackList.Add( dapSongTrack );
								}
								else
								{
									dapSongTrack.TrackID = new DAPTrackID( filePath );
									dapSongTrack.TrackName = songInfo.SONG_NAME;
									dapSongTrack.GenreName = songInfo.GENRE_NAME;
									dapSongTrack.ArtistName = songInfo.ARTIST_NAME;
									dapSongTrack.AlbumName = songInfo.ALBUM_NAME;
									dapSongTrack.AlbumTrack = songInfo.ALBUM_TRACK;
									dapSongTrack.Duration = songInfo.DURATION;
									dapSongTrack.FileSize = songInfo.FILE_SIZE;
									get_FolderAndFileName( dapSongTrack, filePath );

									dapVideoTrackList.Add( dapSongTrack );

									// Each video also joins the single "Video" playlist, with its
									// root-relative slash path and its file name without extension
									// as the title.
									allVideoPlaylist.Tracks.Add( new DapExtensibleVideoTrack( filePath.Replace( basePathLong, "\\" ).Replace( '\\', '/' ), Path.GetFileNameWithoutExtension( filePath ) ) );
								}

								// The first accepted file shows the reading message once and moves
								// the result from NoMusicFile to Success.
								if( checkMovie == false )
								{
									// 読み込み中かどうか判定  読み込み中なら処理を抜ける
									if( ( DataBaseOutputResult )e.Result == DataBaseOutputResult.NoMusicFile )
									{
										this.StatuaMessagNotifyEvent( Resources.String_Progress_ReadingFileInfomation );
										e.Result = DataBaseOutputResult.Success;
									}
								}
								else
								{
									// 読み込み中かどうか判定  読み込み中なら処理を抜ける
									if( ( DataBaseOutputResult )e.Result == DataBaseOutputResult.NoMusicFile )
									{
										this.StatuaMessagNotifyEvent( Resources.String_Progress_ReadingFileInfomation );
										e.Result = DataBaseOutputResult.Success;
									}
								}
							}
						}
					}
				}

				_workPath = string.Empty;

				// The write phase is skipped after a cancel, so existing database files are left
				// untouched.
				if( !( e.Result is DataBaseOutputResult ) || ( DataBaseOutputResult )e.Result != DataBaseOutputResult.Canceled )
				{
					// More than 65535 entries in either list throws, and the catch turns this into
					// Failed with an IOError report.
					if( C_MAX_MUSIC_FILE < dapTrackList.Count || C_MAX_VIDEO_FILE < dapVideoTrackList.Count )
					{
						// DAP ビルダーは DAP 仕様に合わないファイル数があっても動作、通知はするが、
						// この MUSIC.UPA 作成では読み込めない DAP となるので検出して中止
						throw new ApplicationException( Resources.String_Message_TooManyFiles );
					}

					IManagedFilePath rootManagedPath = _ctx.GetManagedPath( _rootDir );
					StandardTargetDevice.CreateUSBDevice( string.Empty, rootManagedPath, 0, null, Zalnodor.Music.Types.FileMask.All );

					// Both database files go into a zalnodor.dap folder at the drive root.
					string dapSystemRoot = System.IO.Path.Combine( _rootDir, "zalnodor.dap" );
					string dapAudioPath = System.IO.Path.Combine( dapSystemRoot, "music.dap" );
					string dapVideoPath = System.IO.Path.Combine( dapSystemRoot, "video.dap" );

					// The folder is created only when there is at least one track to write.
					if( ( 0 < dapTrackList.Count ) || ( 0 < dapVideoTrackList.Count ) )
					{
						System.IO.DirectoryInfo DI = new System.IO.DirectoryInfo( dapSystemRoot );
						if( DI.Exists == false )
						{
							// 書き出し先のディレクトリがないとき
							DI.Create();	// ZALNODOR フォルダの作成
						}
					}

					// With no songs, an existing music.dap is deleted instead; a failed delete is
					// only logged and does not change the result.
					if( 0 < dapTrackList.Count )
					{
						using( System.IO.Stream dapStream = System.IO.File.Create( dapAudioPath ) )
						{
							DapWriter.Write( dapStream, DAPFeature.None, dapTrackList, null, null, DapBuilder.UnknownName_Song );
						}
					}
					else
					{
						try
						{
							System.IO.FileInfo FI = new System.IO.FileInfo( dapAudioPath );
							if( FI.Exists == true )
							{
								// MUSIC.DAP 中身の曲ファイルがないときファイルは削除
								FI.Delete();
							}
						}
						catch( Exception ex )
						{
							ExceptionLog.Write( ex, "DataBaseOutput.DeleteMusicDap" );
						}
					}

					// 動画 DAP
					if( 0 < dapVideoTrackList.Count )
					{
						// VIDEO.DAP から作成
						using( System.IO.Stream dapStream = System.IO.File.Create( dapVideoPath ) )
						{
							// The video file also carries an optional header that holds the Video
							// playlist built during the scan.
							DapExtensiblePlaylist_Video dapVideoOptionalHeader = new DapExtensiblePlaylist_Video();
							dapVideoOptionalHeader.Playlists.Add( allVideoPlaylist );
							DapWriter.Write( dapStream, DAPFeature.None, dapVideoTrackList, null, new DapExtensiblePlaylist[] { dapVideoOptionalHeader }, DapBuilder.UnknownName_Video );
						}
					}
					else
					{
						try
						{
							// VIDEO.DAP 中身の曲ファイルがないときファイルは削除
							System.IO.FileInfo FI = new System.IO.FileInfo( dapVideoPath );
							if( FI.Exists == true )
							{
								FI.Delete();
							}
						}
						catch( Exception ex )
						{
							ExceptionLog.Write( ex, "DataBaseOutput.DeleteVideoDap" );
						}
					}

					// Success and NoMusicFile both fill the bar to 100; this report carries no
					// user state.
					if( ( e.Result as DataBaseOutputResult? ) == DataBaseOutputResult.Success
						|| ( e.Result as DataBaseOutputResult? ) == DataBaseOutputResult.NoMusicFile )
					{
						progressValue = 100;
						backWarker.ReportProgress( progressValue );
					}
				}
			}
			catch( Exception exp )
			{
				// エラーログファイルの作成
				ExceptionLog.Write( exp, "DataBaseOutputProgress" );
				// Each subscriber is called separately. Targets that are controls needing
				// marshalling are invoked synchronously on their own thread, and the others run
				// directly on the worker thread. Each receives IOError, the last path and the
				// exception.
				if( _problemCallback != null )
				{
					foreach( var d in _problemCallback.GetInvocationList() )
					{
						// UI スレッドを持つコントロールの場合は、コントロールのスレッドで呼ぶ
						var s = d.Target as ISynchronizeInvoke;
						if( s != null && s.InvokeRequired )
						{
							s.Invoke( d, new object[] { FileSyncProblem.IOError, _workPath, string.Empty, exp } );
						}
						else
						{
							d.DynamicInvoke( new object[] { FileSyncProblem.IOError, _workPath, string.Empty, exp } );
						}
					}
				}
				// Set after the callbacks, so RunWorkerCompleted shows the failure message
				// whatever the callbacks did.
				e.Result = DataBaseOutputResult.Failed;
			}
		}

		/// <summary>
		/// ファイル検索の進捗状態表示
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">情報</param>
		private void BackWarker_ProgressChanged( object sender, ProgressChangedEventArgs e )
		{
			// Zero or less means no total count is known yet, so the bar stays in marquee style; a
			// positive value switches to a block bar at that percentage.
			if( e.ProgressPercentage <= 0 )
			{
				this.progressBarCratingDataBase.Style = ProgressBarStyle.Marquee;
			}
			else
			{
				this.progressBarCratingDataBase.Value = e.ProgressPercentage;
				this.progressBarCratingDataBase.Style = ProgressBarStyle.Blocks;
			}

			// For the final 100 report UserState is null, so the file label is set to null.
			this.labelFileName.Text = (string)e.UserState;
		}

		/// <summary>
		/// バックグラウンドワーカースレッドが完了したときに呼び出されます
		/// </summary>
		/// <param name="sender">送信者</param>
		/// <param name="e">情報</param>
		private void BackWarker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			string message = string.Empty;
			// This must be set before DialogResult (Mono raises the closing as soon as it is set)
			// and before Close, or OnFormClosing refuses the close.
			_allowFormClose = true;

			// e.Cancelled and a Canceled result both end with the same cancel message and
			// DialogResult.Cancel.
			if( e.Cancelled )
			{
				// キャンセルされた
				MessageBox.Show( Resources.String_Progress_DatabaseCreationWasCanceled, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information );
				this.DialogResult = DialogResult.Cancel;
			}
			else
			{
				// A value not listed here leaves the message empty and the DialogResult unchanged,
				// and the message box is still shown.
				switch( ( DataBaseOutputResult )e.Result )
				{
					case DataBaseOutputResult.Success:
						message = Resources.String_Progress_DatabaseCreated;
						this.DialogResult = DialogResult.OK;
						break;

					case DataBaseOutputResult.NoMusicFile:
						message = Resources.String_Progress_NoSongAndVideoFiles;
						this.DialogResult = DialogResult.No;
						break;

					case DataBaseOutputResult.Canceled:
						message = Resources.String_Progress_DatabaseCreationWasCanceled;
						this.DialogResult = DialogResult.Cancel;
						break;

					case DataBaseOutputResult.Failed:
					case DataBaseOutputResult.DataBaseOutputError:
						message = Resources.String_Progress_DatabaseCreateionFailed;
						this.DialogResult = DialogResult.No;
						break;
				}

				MessageBox.Show( message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information );
			}

			// Allowed because _allowFormClose is now set; this ends ShowDialog in Run.
			this.Close();
		}

		#region 状態通知イベント群

		/// <summary>
		/// メッセージを通知する
		/// </summary>
		/// <param name="mesage">メッセージ</param>
		private void StatuaMessagNotifyEvent( string mesage )
		{
			// BeginInvoke posts the update to the UI thread without waiting, so the worker keeps
			// scanning while the label changes.
			this.BeginInvoke( new StausMessageNotifyDelegate( StausMessageNotify ), mesage );
		}

		/// <summary>
		/// 状態メッセージを表示する
		/// </summary>
		/// <param name="message">メッセージ</param>
		private void StausMessageNotify( string message )
		{
			// Clears the file label so the previous directory is not shown under the new message.
			this.labelFileName.Text = string.Empty;
			this.labelMessage.Text = message;
		}

		#endregion

		#region Windows Form Designer generated code 

		/// <summary>
		/// Disposes the designer's component container along with the form.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager( typeof( DataBaseOutputProgressForm ) );
			this.labelMessage = new System.Windows.Forms.Label();
			this.progressBarCratingDataBase = new System.Windows.Forms.ProgressBar();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelFileName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelMessage
			// 
			resources.ApplyResources( this.labelMessage, "labelMessage" );
			this.labelMessage.Name = "labelMessage";
			// 
			// progressBarCratingDataBase
			// 
			resources.ApplyResources( this.progressBarCratingDataBase, "progressBarCratingDataBase" );
			this.progressBarCratingDataBase.Name = "progressBarCratingDataBase";
			// 
			// buttonCancel
			// 
			resources.ApplyResources( this.buttonCancel, "buttonCancel" );
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
			// 
			// labelFileName
			// 
			resources.ApplyResources( this.labelFileName, "labelFileName" );
			this.labelFileName.Name = "labelFileName";
			// 
			// DataBaseOutputProgressForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.buttonCancel;
			resources.ApplyResources( this, "$this" );
			this.ControlBox = false;
			this.Controls.Add( this.labelFileName );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.progressBarCratingDataBase );
			this.Controls.Add( this.labelMessage );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataBaseOutputProgressForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion
	}
}
