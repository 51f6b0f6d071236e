/*
 * Runs the flash-memory database update and drives the background, pinpoint and fingerprint
 * analysis shown in the main window. The flash update reads the TOC request and looks up each disc
 * behind a progress dialog. It then lets the user pick albums in a grid, runs the album lookup and
 * writes the response file to the drive, leaving out albums whose write failed. The analysis
 * modules report through shared event handlers that update the file list grid, the progress bar,
 * the player panel and a one-second refresh timer, and background analysis is suspended while
 * fingerprint analysis runs. Smaller helpers show the splash screen on a worker thread, resolve a
 * song ID to its file, and read attribute rows from the song attribute table.
 */
namespace Zalnodor
{
	using Zalnodor.AppControls;
	using Zalnodor.Controls;
	using Zalnodor.DataManager;
	using Zalnodor.Music.Analyze;
	using Zalnodor.Music.Database;
    using Zalnodor.Music.Database.DAP;
    using Zalnodor.Music.Database.DAP.WWN;
    using Zalnodor.Music.File;
	using Zalnodor.Music.Player;
    using Zalnodor.Music.Types;
    using Zalnodor.Properties;
	using Zalnodor.Utility;
    using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Globalization;
    using System.IO;
    using System.Text;
	using System.Windows.Forms;
	using System.Xml;
	public partial class MainFrameForm : Form, IMessageFilter
	{
		/// <summary>
		/// SongIDから楽曲情報、楽曲ファイルを取得
		/// </summary>
		/// <param name="songID">楽曲ID</param>
		/// <param name="songInfo">楽曲情報(out)</param>
		/// <param name="songFile">楽曲ファイル(out)</param>
		/// <returns>取得結果(true:取得できた,false:失敗)</returns>
		private bool findSong(string songID, out ISongInfo songInfo, out ISongFile songFile)
		{
			// Resolves the song in three steps: a database lookup by ID, then the managed-to-real
			// path mapping of FILE_DIR plus FILE_NAME, then a file search whose first hit is
			// returned. Any failed step returns false with songFile left null, but songInfo stays
			// set once the database lookup has succeeded.
			string dir, path;

			// init outputs
			songFile = null;

			// search by songId
			songInfo = _dbMaster.FindSongByID(0, songID);
			// Both outputs are null on this path, so callers can rely on songInfo only when the ID
			// was found.
			if(songInfo==null)
			{
				return false;
			}
			
			// make full path
			dir = songInfo.FILE_DIR.ToString();
			path = songInfo.FILE_NAME;
			// The directory and file name are joined directly, with no separator added, before
			// mapping to a real path; an empty result means the managed path could not be mapped.
			string realPath = _managedPathContext.GetRealPath(new ManagedFilePath(dir + path));
			if (string.IsNullOrEmpty(realPath))
			{
				return false;
			}

			// search file
			IList<ISongFile> lstSongFile = SongFinder.find(realPath);
			// When the search finds several files, only the first one is returned.
			if (lstSongFile.Count<1)
			{
				return false;
			}

			// init output
			songFile = lstSongFile[0];

			return true;
		}

		/// <summary>
		/// Turns the menu item into a toggle: after this click the same item stops the analysis.
		/// The sender has to be a ToolStripMenuItem or the cast throws.
		/// </summary>
		private void fingerprintAnalysisMenu_Start_Click(object sender, EventArgs e)
		{

			ToolStripMenuItem fingerprintAnalysisMenu = (ToolStripMenuItem)sender;
			// The old handler is removed before the new one is added, so exactly one of the start
			// and stop handlers is attached at a time; with both attached, one click would start
			// and stop together.
			fingerprintAnalysisMenu.Click -= fingerprintAnalysisMenu_Start_Click;
			fingerprintAnalysisMenu.Click += fingerprintAnalysisMenu_Stop_Click;
			fingerprintAnalysisMenu.Text = "フィンガープリント解析の終了";

			// The lookup culture comes from the user's song lookup settings, falling back to the
			// UI culture.
			backgroundFP.Start(GetLookupCulture());
		}

		private void fingerprintAnalysisMenu_Stop_Click(object sender, EventArgs e)
		{
			// Reverses fingerprintAnalysisMenu_Start_Click: puts back the start handler and label,
			// then stops the fingerprint analysis.
			ToolStripItem fingerprintAnalysisMenu = (ToolStripItem)sender;
			fingerprintAnalysisMenu.Click -= fingerprintAnalysisMenu_Stop_Click;
			fingerprintAnalysisMenu.Click += fingerprintAnalysisMenu_Start_Click;
			fingerprintAnalysisMenu.Text = "全曲フィンガープリント解析";

			backgroundFP.Stop();
		}

		/// <summary>
		/// データベース更新
		/// </summary>
		/// <param name="tocs">Toc集合</param>
		/// <param name="chDrive">フラッシュメモリのドライブ文字</param>
		/// <returns></returns>
		private bool execFlushupdate(TocRequest tocs, char chDrive)
		{
			// Any exception escaping the update core is logged under the "FlushUpdate" tag and
			// shown as an error box owned by this form, and the method then reports false.
			try
			{
				return _execFlushUpdateCore(tocs, chDrive);
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex, "FlushUpdate");
				MessageBox.Show(this, ex.Message, this.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}

			return false;
		}

		/// <summary>
		/// 指定リストの要素のみを抜き出した新Dictionaryを作成
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="dict"></param>
		/// <param name="list"></param>
		/// <returns></returns>
		private static Dictionary<string, T> excludeOther<T>(IDictionary<string, T> dict, IList<string> list)
		{
			// Builds a new dictionary holding only the keys named in the list that also exist in
			// dict, inserted in list order; a repeated name is added once and unknown names are
			// skipped. Example: dict {A,B,C} and list [B,X,B] give {B}.
			var ret = new Dictionary<string, T>();

			foreach (string val in list)
			{
				if (dict.ContainsKey(val) == true)
				{
					if (ret.ContainsKey(val) == false)
					{
						ret.Add(val, dict[val]);
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// データベース更新(実装部)
		/// </summary>
		/// <param name="tocs">Toc集合</param>
		/// <param name="chDrive">フラッシュメモリのドライブ文字</param>
		/// <returns>データベース更新の要否</returns>
		private bool _execFlushUpdateCore(TocRequest tocs, char chDrive)
		{
			// Runs the update as a chain of modal steps: read the DAP3 masters, look up each TOC,
			// let the user choose albums, look up album and track data, write the response file,
			// then drop failed albums and write again. Each step that the user cancels or that
			// fails returns false, and true is returned only once the final write has run.
			var driveInfo = Zalnodor.Win32.Win32API.GetDriveInfo(chDrive.ToString());

			// Re-evaluated after every modal dialog, because the user can close or disable the
			// main form or remove the drive while a dialog is open.
			FunctionDelegate<bool> IsAlive = delegate()
			{
				if (this.IsDisposed == true
					|| this.Visible == false
					|| this.Enabled == false
					|| driveInfo.IsReady == false
					)
				{
					return false;
				}
				return true;
			};
			if (IsAlive() == false)
			{
				return false;
			}

			IList<Dap3TocMaster> dap3toc;
			try
			{
				// A read failure is reported and ends the update before any network lookup starts.
				dap3toc = tocs.ReadDap3Masters();
			}
			catch (Exception ex)
			{
				
				MsgBoxUtility.ErrorAlert(ex.Message);
				return false;
			}

			//-------------------------------------------------------------------------------
			//-- Tocの取得
			//-------------------------------------------------------------------------------
			Dictionary<string, WWNDataBuilder.CDTocEntry> dictTocAlbum = new Dictionary<string, WWNDataBuilder.CDTocEntry>();
			// These collections go into the lookup context as references, so albums added after
			// the user's selection are visible to the album lookup step through that context.
			List<string> lstTocAlbum = new List<string>();
			var dictAlbumTrackCount = new Dictionary<string, int>();

			// Keyed by album ID, and one entry can gather several TOC IDs when an album spans more
			// than one disc.
			var dictAlbums				= new Dictionary<string, LookupAlbumDisplayItem>();		// GUIでの表示・ソート用:val={TOCID,タイトル,AlbumID}

			var tocApp					= new TocGetterProgressGui(GetLookupCulture());
			var context					= new TocLookupContext { driveInfo = driveInfo, lstTocAlbum = lstTocAlbum, dictAlbumTrackCount = dictAlbumTrackCount, tocApp = tocApp, Owner = this, tocs = tocs };
			// Cancel returns to the player. Abort shows a network message when the lookup failed
			// with a CommunicationException, and a server message for any other failure. Every
			// other result goes on to album selection.
			switch (tocApp.Run(tocs))
			{
				case DialogResult.Cancel	: return false;	// 操作戻る (メインプレイヤ画面)
				case DialogResult.Abort		:
				{										// エラー!
					if (tocApp.OccuredException is AMG.Lasso.CommunicationException)
					{
						MessageBox.Show(this, Resources.String_Message_NotAvailableNetwork, this.ProductName,
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						MessageBox.Show(this, Resources.String_Message_NotAvailableAmgServer, this.ProductName,
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					return false;
				}
				default:
				{
					if (IsAlive() == false)
					{
						return false;
					}

					FlashUpdate_AlbumSelectForm frmSelect = new FlashUpdate_AlbumSelectForm();
					// The selection form is disposed in the finally block on every exit, including
					// the early returns inside the try.
					try
					{
						//--- ボタン・クリック・イベントのサブスクライブ
						frmSelect.dataGridView.CellContentClick		+= new AlbumSelectHandler { Context = context, frmSelect = frmSelect }.DataGridView_CellContentClick;
						frmSelect.dataGridView.CellContentClick		+= delegate(object sender, DataGridViewCellEventArgs funcArgs) 
						{
							int nRowIdx		= funcArgs.RowIndex;
							// A negative row index means the header was clicked, and it is
							// ignored.
							if (nRowIdx >= 0)
							{
								// The column header text picks the search site, Wikipedia or the
								// Amazon header text; any other web search column does nothing.
								// The "{0}" placeholder in the URL format is replaced through
								// StringBuilder.Replace instead of string.Format.
								if (frmSelect.dataGridView.Columns[funcArgs.ColumnIndex].Name == "webSearchColumn")
								{
									var targetUrl = new StringBuilder();
									if (frmSelect.dataGridView.Columns[funcArgs.ColumnIndex].HeaderText == "Wikipedia")
									{
										targetUrl.Append(Resources.String_Url_HtmlWikipedia_Format);
										targetUrl.Replace("{0}", WebUtility.NormalizeForWikipedia(frmSelect.dataGridView["Title", nRowIdx].Value as string));
									}
									else if (frmSelect.dataGridView.Columns[funcArgs.ColumnIndex].HeaderText == Resources.String_Header_AmazonSearch)
									{
										targetUrl.Append(Resources.String_Url_HtmlAmazon_Format);
										targetUrl.Replace(
											"{0}",
											WebUtility.NormalizeForAmazon(
												frmSelect.dataGridView["ArtistName", nRowIdx].Value as string
												+ " "
												+ frmSelect.dataGridView["Title", nRowIdx].Value as string
											)
										);
									}
									else
									{
										return;
									}
									WebUtility.Search(frmSelect, targetUrl.ToString());
								}
							}
						};
						// The context menu searches use the grid's current row instead of the
						// clicked cell, and do nothing when no row is current.
						frmSelect.webSearchWikipediaToolStripMenuItem.Click		+= delegate(object sender, EventArgs funcArgs) 
						{
							if (frmSelect.dataGridView.CurrentRow != null)
							{
								var targetUrl = new StringBuilder();
								targetUrl.Append(Resources.String_Url_HtmlWikipedia_Format);
								targetUrl.Replace("{0}", WebUtility.NormalizeForWikipedia(frmSelect.dataGridView.CurrentRow.Cells["Column_Title"].Value as string));
								WebUtility.Search(frmSelect, targetUrl.ToString());
							}
						};
						frmSelect.webSearchAmazonToolStripMenuItem.Click	+= delegate(object sender, EventArgs funcArgs) 
						{
							if (frmSelect.dataGridView.CurrentRow != null)
							{
								var targetUrl = new StringBuilder();
								targetUrl.Append(Resources.String_Url_HtmlAmazon_Format);
								targetUrl.Replace(
									"{0}",
									 WebUtility.NormalizeForAmazon(
										frmSelect.dataGridView.CurrentRow.Cells["Column_ArtistName"].Value as string
										+ " "
										+ frmSelect.dataGridView.CurrentRow.Cells["Column_Title"].Value as string
									)
								);
								WebUtility.Search(frmSelect, targetUrl.ToString());
							}
						};
						//- ボタン・クリック・イベントのサブスクライブ

						foreach (string sTocID in tocs.RequestToc)
						{
							// Only TOCs that the context marks as output targets and that have a
							// lookup result with a root element become rows. Each row is built
							// from the first album node of that result.
							if (context.IsOutputTarget(sTocID) == false) continue;
							var xml = tocApp.foundTocs[sTocID];
							if (xml != null && xml.DocumentElement != null)
							{
								TocGetterProgressGui.GetSongCountFromAMGTocString(sTocID);
								var nodes = xml.SelectNodes("/dmrResponse/album");
								if (nodes.Count >= 1)
								{
									var node = nodes[0] as XmlElement;
									if (node != null)
									{
										try
										{
											// Each missing XML node becomes an empty string
											// through GetNodeValueIndirect, not null.
											string sAlbumID			= GetNodeValueIndirect(node, "albumID/text()");
											string sMediaNum		= GetNodeValueIndirect(node, "discs/disc/mediaNumber/text()");
											string sTitle			= GetNodeValueIndirect(node, "title/text()");
											string sTrackCount		= GetNodeValueIndirect(node, "discs/disc/tracks/@count");
											int nTrackCount = 0;
											// A disc whose track count attribute is missing or not
											// an integer is left out of the table; any other
											// exception while reading the node also silently drops
											// that row.
											if (int.TryParse(sTrackCount, out nTrackCount) == false)
											{
												continue;
											}
											string sArtistName		= GetNodeValueIndirect(node, "artistName/text()");
											// The array order has to match the tblTocs column
											// order, because Enabled, TocID, AlbumID, MediaNum,
											// AlbumArt, Title and trackCount are later read back
											// by name. The row starts checked with no album art,
											// and the candidate count is the number of album nodes
											// found.
											frmSelect.tblTocs.Rows.Add(new object[]
											{
												true,
												sTocID,
												sAlbumID,
												sMediaNum,
												null,
												sArtistName,
												sTitle,
												nTrackCount,
												nodes.Count,
												"..."
											}
											);
										}
										catch (Exception)
										{
										}
									}
								}
							}
						}
						frmSelect.tblTocs.AcceptChanges();
						// Shows how many grid rows were found against how many TOCs were
						// requested.
						frmSelect.lblMessage.Text	= string.Format(Resources.String_Format_Found_0_in_1, frmSelect.dataGridView.Rows.Count, tocs.RequestToc.Count);
						// Only OK collects the checked rows; any other result leaves lstTocAlbum
						// empty, so the method then falls through to return false.
						if (frmSelect.ShowDialog() == DialogResult.OK)
						{
							if (IsAlive() == false)
							{
								return false;
							}

							foreach (DataRow row in frmSelect.tblTocs.Rows)
							{
								if (((bool)row["Enabled"]) == true)
								{
									var sTocID				= ((string)row["TocID"]);
									var sAlbumID			= ((string)row["AlbumID"]);
									var sMediaNum			= ((string)row["MediaNum"]);
									int nMediaNum;
									// A media number that does not parse defaults to disc 1.
									if (int.TryParse(sMediaNum, out nMediaNum) == false)
									{
										nMediaNum			= 1;
									}
									var bmStatus			= (row["AlbumArt"]) as Bitmap;
									// Dictionary.Add throws when the same TOC ID appears in two
									// checked rows; execFlushupdate catches and reports that
									// exception.
									dictTocAlbum.Add(sTocID,	new WWNDataBuilder.CDTocEntry(sTocID, sAlbumID, nMediaNum, bmStatus));
									
									// A multi-disc album can be listed more than once here, and
									// its track count is taken from the last checked row for that
									// album.
									lstTocAlbum.Add(sAlbumID);
									dictAlbumTrackCount[sAlbumID] = (int)row["trackCount"];

									//2315:	ここから
									if (dictAlbums.ContainsKey(sAlbumID) == true)
									{
										// Grouping the TOCs under the album lets a failed album
										// later remove all of its discs from the write set.
										dictAlbums[sAlbumID].Tocs.Add(sTocID);	// 異なるディスク(TOC)に対応
									}
									else
									{
										dictAlbums.Add(
											sAlbumID,
											new LookupAlbumDisplayItem(sTocID, (string)row["Title"], sAlbumID)
										);
									}
									//2315:	ここまで
								}
							}
						}
					}
					finally
					{
						if (frmSelect != null)
						{
							frmSelect.Dispose();
						}
					}
				}
				//-- Tocの取得
				if (lstTocAlbum.Count != 0)
				{	//-- アルバム・トラック情報の取得 (情報テーブル 1004 を埋める)
					// The lookup starts from the dialog's Shown event, so it runs only once the
					// modal loop is up; the cancel button closes the dialog. Any result but OK, or
					// a dead form or drive, ends the update.
					var lookup = new AlbumLookupRunner { Context = context, frmProgress = new ProgressForm() };
					lookup.frmProgress.Shown += lookup.StartLookup;
					lookup.frmProgress.cancelButton.Click += lookup.CloseProgress;
					if (lookup.frmProgress.ShowDialog() != DialogResult.OK || IsAlive() == false)
					{
						return false;
					}
					//-------------------------------------------------------------------------------
					//-- Tocの書き込み
					//-------------------------------------------------------------------------------
					var frmProgress								= new ProgressForm();
					// A second progress dialog, with a marquee bar, covers the first write of the
					// response file.
					frmProgress.Text							= Application.ProductName;
					frmProgress.filePathLabel.Text				= Resources.String_Progress_CDInformation;
					frmProgress.fileImportProgressBar.Style		= ProgressBarStyle.Marquee;
					frmProgress.fileImportProgressBar.Minimum	= 0;
					frmProgress.fileImportProgressBar.Maximum	= 100;
					frmProgress.fileImportProgressBar.Value		= 0;

					// Replaced by the album IDs that the write reports as failed; it stays empty
					// if the write throws.
					IList<string> failAlbums					= new List<string>();

					//--- ボタン・クリック・イベントのサブスクライブ
					frmProgress.cancelButton.Click += delegate(object sender, EventArgs funcArgs)
					{
						// Cancel stops the background analysis worker through StopWorkerThreads;
						// it does not stop the write itself.
						Log.Debug("MainFrameForm::execFlushupdate->cancelButton.Click");
						this.StopWorkerThreads();
					};
					//- ボタン・クリック・イベントのサブスクライブ

					frmProgress.Shown += delegate (System.Object sender, System.EventArgs e)
					{
						// プログレスが出る前に出した WindowsAssociatedReader 消去動作に合わせるためコルーチンっぽくしておく
						Coroutine.New(delegate(Action funcRelease){
							try
							{
								// The database has to be closed before the response file on the
								// drive is written.
								_dbMaster.Close();	// WindowsAssociatedReader 開放 (→フラッシュアップ後 FormLoad で再読み込みされる)

								//-------------------------------------------------------------------------------
								//-- データベース完全版の書き込み (MPDB_WORKPLACE.dll WorkPlaceFlushUpdate.cs より）
								//-- ドライブE:\zalnodor.dap\dbupdateresponse.dap3に書き込む
								//-------------------------------------------------------------------------------
								failAlbums = WWNDataBuilder.Write(
									Zalnodor.Win32.Win32API.GetFullPathName(string.Format(@"{0}:\zalnodor.dap\dbupdateresponse.dap3", chDrive)),
									dictTocAlbum,
									this._dbMaster.GetInfoTable(),
									tocs.SerialNumber,
									delegate(
										string			sMessage
									)
									{
										// The write callback returns false once the progress form
										// has been disposed.
										return frmProgress.IsDisposed == false;
									},
									dap3toc
								);
							}
							catch (Exception ex)
							{
								// Write exceptions are only logged. The finally block still closes
								// the dialog with OK, so the caller goes on with whatever
								// failAlbums holds.
								Log.Error(ex);
							}
							finally
							{
								// OK での終了方法を似せて実装
								frmProgress.DialogResult = DialogResult.OK;	// 実行側で DialogResult を評価し終了するため
								frmProgress.Close();						// フォーム終了
								funcRelease();	// コルーチン終了
							}
						});
					};

					//-- ダイアログ表示
					if (frmProgress.ShowDialog() == DialogResult.OK)
					{
						if (IsAlive() == false)
						{
							return false;
						}
						//-- ダイアログ表示

						//---	更新に失敗したアルバムは、書き込み対象から外す
						var failSafeLookup			= excludeOther(dictAlbums, failAlbums);

						// failSafeLookup holds the selected albums that the write reported as
						// failed. Every TOC of each such album is removed before the second write.
						// Example: a failed album with TOCs t1 and t2 loses both entries, while
						// the other albums keep theirs.
						if (0 < failSafeLookup.Count)
						{
							foreach (var failAlbumID in failSafeLookup.Keys)
							{
								foreach (var failTocID in dictAlbums[failAlbumID].Tocs)
								{
									if (dictTocAlbum.ContainsKey(failTocID))
									{
										dictTocAlbum.Remove(failTocID);
									}
								}
							}
						}

						//-------------------------------------------------------------------------------
						//-- データベースの書き込み
						//-------------------------------------------------------------------------------
						WWNDataBuilder.Write(
							Zalnodor.Win32.Win32API.GetFullPathName(string.Format(@"{0}:\zalnodor.dap\dbupdateresponse.dap3", chDrive)),
							dictTocAlbum,
							this._dbMaster.GetInfoTable(),
							tocs.SerialNumber,
							delegate(
								string			sMessage
							)
							{
								// This write's callback only checks that the drive is still ready.
								return driveInfo.IsReady;
							},
							dap3toc
						);

						//--- 取得失敗リスト作成
						if (0 < failSafeLookup.Count)
						{	
							// Each failed album is listed by the title stored for it at selection
							// time, which is the title from its first checked disc.
							var failAlbumTitleList	= new List<string>();
							foreach (var album in failSafeLookup.Keys)
							{
								failAlbumTitleList.Add(failSafeLookup[album].Title);
							}
							var dlgWantToShowFailList = new FlashUpdate_FailListForm(failAlbumTitleList);
							dlgWantToShowFailList.ShowDialog();
						}
						//-- 取得失敗リスト作成
						return true;
					}
				}
				// Reached when no album was selected or a dialog did not end with OK.
				return false;
			}
		}

		//--- API をラップ
		private static string GetNodeValue(XmlNode nd, string sDefault) {return ((nd != null) && (nd.Value != null)) ? nd.Value : sDefault;}
		private static string GetNodeValue(XmlNode nd)					{return GetNodeValue(nd, string.Empty);}
		private static string GetNodeValueIndirect(XmlNode ndBase, string sXPath, string sDefault)
																		{return (ndBase == null) ? sDefault : GetNodeValue(ndBase.SelectSingleNode(sXPath), sDefault);}
		private static string GetNodeValueIndirect(XmlNode ndBase, string sXPath)
																		{return GetNodeValueIndirect(ndBase, sXPath, string.Empty);}
		//- API をラップ

		/// <summary>
		/// 指定楽曲IDのラッソ属性取得
		/// </summary>
		/// <param name="songID">楽曲ID</param>
		/// <param name="intValues">ラッソ属性int値(Out)</param>
		/// <param name="strValues">ラッソ属性str値(Out)</param>
		/// <returns>取得結果</returns>
		private bool GetLassoSongAtt(string songID, out int[] intValues, out string[] strValues)
		{
			// ret1 refers to the same array as intValues. Only the first two ints are filled from
			// the row, so indices 2 to 4 stay 0, and every string starts empty.
			int[] ret1 = intValues = new int[5];
			strValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

			string selectFilter;
			DataRow[] rows;

			//--- ラッソ属性を検索
			selectFilter = string.Format("{0}='{1}' and {2}={3} and {4}={5}",
				MasterDatabaseDefines.SONG_ID, songID,
				MasterDatabaseDefines.ATT_ID, 1004,
				MasterDatabaseDefines.ATT_SUB_ID, 1);
			// The filter matches attribute ID 1004 with sub ID 1 for this song. Only the first
			// matching row is read; with no match the method returns false and the outputs keep
			// their zero and empty defaults.
			rows = this._dbMaster.GetSongAttTable().Select(selectFilter);

			if (0 < rows.Length)
			{
				//--- レコード取得
				var row		= rows[0];
				ret1[0]		= (int)	row[MasterDatabaseDefines.INT_VALUE1];
				ret1[1]		= (int)	row[MasterDatabaseDefines.INT_VALUE2];
				strValues[0]	= (string)row[MasterDatabaseDefines.STR_VALUE1];
				strValues[1]	= (string)row[MasterDatabaseDefines.STR_VALUE2];
				strValues[2]	= (string)row[MasterDatabaseDefines.STR_VALUE3];
				strValues[3]	= (string)row[MasterDatabaseDefines.STR_VALUE4];
				strValues[4]	= (string)row[MasterDatabaseDefines.STR_VALUE5];
				return true;
			}
			return false;
		}


		private void ButtonLassoBackAnalysis_Click_EventHandler(object sender, System.EventArgs e)
		{
			// While fingerprint analysis is stopped, a click suspends the other analysis first so
			// the two do not run together, and the button animates only if Start succeeds.
			// Otherwise the click stops fingerprint analysis and resumes the other analysis.
			if (backgroundFP.IsStopped == true)
			{
				BackgroundAnalyzeSuspend();
				if (backgroundFP.Start(GetLookupCulture()))
				{
					SetLassoBackgroundStartStopButtonImage(true);
				}
			}
			else
			{
				StopLassoBackgroundAnalysis();
				BackgroundAnalyzeResume();
			}
		}

		private void StopLassoBackgroundAnalysis()
		{
			backgroundFP.Stop();
			SetLassoBackgroundStartStopButtonImage(false);
			UpdateLassoBackAnalysisButtonEnebled();
		}


		private void SetLassoBackgroundStartStopButtonImage(bool start)
		{
			// true shows the Stop tooltip and animates the button, and false shows the Start
			// tooltip and stops the animation.
			if (start)
			{
				this.filelist.toolTip.SetToolTip(this.filelist.ButtonLassoBackAnalysis, Resources.String_Tooltip_LassoBackgroundAnalysisStop);
                this.filelist.ButtonLassoBackAnalysis.StartAnimation();
			}
			else
			{
				this.filelist.toolTip.SetToolTip(this.filelist.ButtonLassoBackAnalysis, Resources.String_Tooltip_LassoBackgroundAnalysisStart);
                this.filelist.ButtonLassoBackAnalysis.StopAnimation();
			}
		}

		private CultureInfo GetLookupCulture()
		{
			// CreateSpecificCulture turns a neutral name into a specific culture, for example "en"
			// into en-US. When it throws, the current UI culture is kept.
			CultureInfo cultureInfo = CultureInfo.CurrentUICulture;

			// 楽曲検索設定のLanguageプロパティを取得する
			LookupSongSettingInfo lssi = this._userSettingAccesser.LoadLookupSongSettingInfo();
			string language = lssi.Language;

			try
			{
				cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(language);
			}
			catch (Exception)
			{
				// モジュールテストで出た Exception を楽観的に握りつぶしちゃいます。
			}

			return cultureInfo;
		}

		/// <summary>
		/// スプラッシュ画面を表示
		/// </summary>
		private void SplashScreenShow()
		{
			// The splash form is created, shown and refreshed every 50 ms on the worker's own
			// thread until CancelAsync is requested. It is disposed by the using block, and
			// _splash points to it only while it is alive.
			_backgroundWorkerSplash = new BackgroundWorker();
			_backgroundWorkerSplash.WorkerSupportsCancellation = true;
			_backgroundWorkerSplash.DoWork += new DoWorkEventHandler(
				(object sender, DoWorkEventArgs e) =>
				{
					BackgroundWorker worker = (BackgroundWorker)sender;

					using (SplashScreenForm splashScreen = new SplashScreenForm(
					   AssemblyInfoAccesser.ProductName,
					   AssemblyInfoAccesser.Version != null ? AssemblyInfoAccesser.Version : string.Empty,
					   AssemblyInfoAccesser.Copyright
					   ))
					{
						splashScreen.Show();
						splashScreen.Refresh();

						//-- 上位でスプラッシュをコントロールできるように変更
						_splash = splashScreen;

						while (worker.CancellationPending.Equals(false))
						{
							System.Threading.Thread.Sleep(50);
							splashScreen.Refresh();
						}
					}

					//-- 上位でスプラッシュをコントロールできるように変更
					_splash = null;
				}
			);

			// Clearing the field on completion means SplashScreenClose has to be called once,
			// after SplashScreenShow and before the worker finishes, or it would dereference null.
			_backgroundWorkerSplash.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				(object sender, RunWorkerCompletedEventArgs e) => { _backgroundWorkerSplash = null; }
			);

			_backgroundWorkerSplash.RunWorkerAsync();
		}

		/// <summary>
		/// スプラッシュ画面を閉じる
		/// </summary>
		private void SplashScreenClose()
		{
			_backgroundWorkerSplash.CancelAsync();
		}

        /// <summary>
		/// バックグラウンド解析モジュールを初期化し解析開始
		/// </summary>
		private void InitializeBackgroundAnalizeModule()
		{
			//--- 表示のリセット
			this.UpdateAnalysisFileName(null, 0);
			// The arguments null, 0, -1 and -1 are the hidden state used by
			// HideAnalysisStatusDisplay.
			this.UpdateAnalysisProgressBar(-1, -1);

			// クラス初期化
			_backgroundAnalyzeModule	= new BackgroundAnalyze(this,_dbMaster);
			// Both modules share the finished-file and status handlers, which tell them apart by
			// sender. Only the background module reports analysis start, and each module has its
			// own completion handler.
			_pinpointAnalyzeModule = new PinpointAnalyze(this, _dbMaster);
			_backgroundAnalyzeModule.OnAnalyzeStartNotify			+= new BackgroundAnalyze.AnalyzeStartNotifyEventHandler(BackgroundAnalyzeModule_OnAnalyzeStartNotify);
			_backgroundAnalyzeModule.OnAnalizeFinishedFilesNotify	+= new BackgroundAnalyze.AnalizFinishedFileNotifyEventhandler(BackgroundAnalyzeFilsFinishNotifyEvent);
			_backgroundAnalyzeModule.OnStatusNotify					+= new BackgroundAnalyze.StatusNotifyEventHandler(BackgroundAnalyze_StatusNotifyEvent);
			_backgroundAnalyzeModule.OnAnalyzeCompleted				+= new BackgroundAnalyze.AnalyzeCompletedEventHandler(BackgroundAnalyzeModule_OnAnalyzeCompleted);

			_pinpointAnalyzeModule.OnAnalizeFinishedFilesNotify		+= new BackgroundAnalyze.AnalizFinishedFileNotifyEventhandler(BackgroundAnalyzeFilsFinishNotifyEvent);
			_pinpointAnalyzeModule.OnStatusNotify					+= new BackgroundAnalyze.StatusNotifyEventHandler(BackgroundAnalyze_StatusNotifyEvent);
			_pinpointAnalyzeModule.OnAnalyzeCompleted += new BackgroundAnalyze.AnalyzeCompletedEventHandler(PinpointAnalyzeModule_OnAnalyzeCompleted);	// 26555


			// コンテキストメニューをセットアップ
			InitializeBackgroundAnalysisContextMenu();
		}

		/// <summary>
		/// バックグラウンド解析開始通知イベント
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">通知イベント引数</param>
		private void BackgroundAnalyzeModule_OnAnalyzeStartNotify(
			object sender,
			AnalyzeStartNotifyEventArgs e)
		{
			// A new file always shows 0% until its first status notification arrives.
			this.UpdateAnalysisFileName(e.FileName, 0);
			this.UpdateAnalysisProgressBar(e.ProgressNow, e.ProgressMax);
		}

        /// <summary>
        /// Lazily created one-shot throttle for grid refreshes. A tick runs the delegate parked in
        /// Tag, if any, and then disables the timer and clears Tag.
        /// </summary>
        private System.Windows.Forms.Timer tmRefreshBGAnalyze
        {
            get
            {
                if (null == this._tmRefreshBGAnalyze)
                {
                    this._tmRefreshBGAnalyze = new System.Windows.Forms.Timer();
                    this._tmRefreshBGAnalyze.Interval = 1000;
                    this._tmRefreshBGAnalyze.Tag = null;
                    this._tmRefreshBGAnalyze.Tick += (s, a) =>
                    {
                        try
                        {
                            var proc = this._tmRefreshBGAnalyze.Tag as SubDelegate;
                            if (null != proc)
                            {
                                proc();
                            }
                        }
                        finally
                        {
                            // In finally, so a refresh that throws still re-arms the throttle;
                            // otherwise the timer would keep ticking and the Enabled check would
                            // park every later refresh.
                            this._tmRefreshBGAnalyze.Enabled = false;
                            this._tmRefreshBGAnalyze.Tag = null;
                        }
                    };
                }
                return this._tmRefreshBGAnalyze;
            }
        }
		
		/// <summary>
		/// バックグラウンド解析終了通知イベント
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">通知イベント引数</param>
		private void BackgroundAnalyzeFilsFinishNotifyEvent(
			object sender,
			AnalizFinishedFileNotifyEventArgs e)
		{
			// A fatal analysis error shows a two-line message and closes the main form without
			// applying any result.
			if (e.Result == BackAnalyisResult.FatalError)
			{
				string message;
				using (var writer = new StringWriter())
				{
					// エラーメッセージ
					writer.WriteLine(Resources.String_Message_SystemIsUnstable);	// 複数行になるのを想定しているので行と明記.
					writer.WriteLine(Resources.String_Message_ApplicationWillBeTerminated);	// 複数行になるのを想定しているので行と明記.
					writer.Flush();
					message = writer.ToString();
				}

				MessageBox.Show(message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);

				// 終了
				Close();
				return;
			}

			// 26555: ここから
			if (sender == this._pinpointAnalyzeModule)
			{
				// 再解析でなく解析に成功した場合は、プログレスバーの進捗を増加させる.
				if ((e.Result == BackAnalyisResult.Successed) && !e.IsReAnalyze)
				{
					// A successful first-time pinpoint analysis also advances the background
					// module's progress count; re-analysis does not.
					_backgroundAnalyzeModule.AddProgressValue(1);	// ピンポイント解析から呼び出す
				}
			}
			// 26555: ここまで

			// 解析結果反映
			if (PlayerPanelInfo.IsReady == true)
			{
				// The result is applied to the player panel when the song matches by song ID or by
				// master song ID.
				if (PlayerPanelInfo.SongID.Equals(e.SongId) == true || (PlayerPanelInfo.MasterSongID != null && PlayerPanelInfo.MasterSongID == e.masterSongID))
				{
					UpdatePlayerPanelInfoByPropertySetting();

					// ZAP再生中のZAP設定時間反映
					if ((playerPanel.ButtonZapPlaybackChange.Checked == true)
						&& (!PlayerPanelInfo.IsUserZapSetting)
						&& (this._musicPlayer.PlayState == PlayState.ZapPlaying))
					{
						// 現在再生中
						this._musicPlayer.ZapPlay(PlayerPanelInfo.ZapTime, PlayerPanelInfo.ZapPlayTime);
					}
				}
			}

			// バックグラウンド解析の設定を取得
			int setting = this._userSettingAccesser.LoadBackgroundAnalysisSetting();
			// A setting of 0 means background analysis is off, so the status display is hidden
			// after each finished file.
			if (0 == setting)
			{
				// [OFF]の場合
				HideAnalysisStatusDisplay();
			}

            // Marks the song in the grid, re-selects the song snapshot with the current filters,
            // and refreshes the view.
            SubDelegate applyResults = delegate()
            {
                filelist.DataGridView.SetAnalyzingStatus(e.SongId, 101);
                this._dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                //-- 指定されてた楽曲フィルタ、ソートを DGV に反映
                this.RefreshViewWithoutTargetView();
            };
            // Limits refreshes to about one per second. Example: results at 0, 0.3 and 0.6
            // seconds; the first is applied at once and starts the timer, the second is parked in
            // Tag, the third replaces it, and at 1 second only the third runs.
            if (true == this.tmRefreshBGAnalyze.Enabled)
            {
                //-- 直前のものを後で実行する
                this.tmRefreshBGAnalyze.Tag = applyResults;
            }
            else
            {
                applyResults();
                this.tmRefreshBGAnalyze.Tag = null;
                this.tmRefreshBGAnalyze.Start();
            }
            return;
		}

		/// <summary>
		/// バックグラウンド解析状態通知イベント
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">通知イベント引数</param>
		private void BackgroundAnalyze_StatusNotifyEvent(
			object sender,
			StatusNotifyEventArgs e)
		{
			// Remembers the song being analyzed so that BackgroundAnalyzeSuspend can reset its
			// grid status.
			this.analyzingSongID								= e.SongId;
			this.filelist.DataGridView.SetAnalyzingStatus(e.SongId, e.Percentage);

			// Pinpoint status updates only the grid, while background status also drives the file
			// name and the progress bar.
			if (sender == this._backgroundAnalyzeModule)
			{
				this.UpdateAnalysisFileName(e.FilePath, e.Percentage);
				if (filelist.AnalysisProgressBar.ProgressBarColor == Color.Gray)
				{
					// A gray bar is switched to a fixed blue color on the first status it
					// receives.
					filelist.AnalysisProgressBar.ProgressBarColor = Color.FromArgb(27, 91, 157);
				}
				this.UpdateAnalysisProgressBar(e.ProgressNow, e.ProgressMax);
			}
		}

		/// <summary>
		/// バックグラウンド解析完了通知
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベントデータ</param>
		private void BackgroundAnalyzeModule_OnAnalyzeCompleted(object sender, EventArgs e)
		{
			HideAnalysisStatusDisplay();
		}

		/// <summary>
		/// ピンポイント解析完了通知
		/// </summary>
		/// <param name="sender">イベント送信元</param>
		/// <param name="e">イベントデータ</param>
		private void PinpointAnalyzeModule_OnAnalyzeCompleted(object sender, EventArgs e)
		{
			// After a pinpoint analysis, a suspended fingerprint analysis takes priority;
			// otherwise the regular analysis resumes.
			if (backgroundFP.IsSuspended == true)
			{
				backgroundFP.Resume();
			}
			else
			{
				BackgroundAnalyzeResume();
			}
		}

		/// <summary>
		/// バックグラウンド解析中断処理
		/// </summary>
		private void BackgroundAnalyzeSuspend()
		{
			// Both modules are created together in InitializeBackgroundAnalizeModule, so checking
			// the background module covers the pinpoint module as well. The display is hidden even
			// when the modules do not exist yet.
			if (_backgroundAnalyzeModule != null)
			{
				_backgroundAnalyzeModule.Suspend();
				_pinpointAnalyzeModule.Suspend();
				filelist.DataGridView.SetAnalyzingStatus(analyzingSongID, 101);
			}
			HideAnalysisStatusDisplay();
		}

		/// <summary>
		/// バックグラウンド解析再開処理
		/// </summary>
		private void BackgroundAnalyzeResume()
		{
			// The pinpoint module always resumes, and the background module resumes only when the
			// background analysis setting is not 0.
			if (_backgroundAnalyzeModule != null)
			{
				// 一曲指定の解析は設定によらず再開する
				_pinpointAnalyzeModule.Resume();
				// バックグラウンド解析設定を取得
				int setting = this._userSettingAccesser.LoadBackgroundAnalysisSetting();

				if (0 != setting)
				{
					_backgroundAnalyzeModule.Resume();
				}
			}
		}
		/// <summary>
		/// ワーカースレッド停止
		/// </summary>
		internal void StopWorkerThreads()
		{
			// Stops only the background module; the pinpoint module is left running.
			if (this._backgroundAnalyzeModule != null)
			{
				this._backgroundAnalyzeModule.Stop();
			}
		}

		/// <summary>
		/// 解析状態のデータビューを更新
		/// </summary>
		/// <param name="songId">楽曲ID</param>
		/// <param name="result">解析結果</param>
		/// <param name="category">カテゴリ(呼び出し元で独自解釈する値,Category)</param>
		/// <param name="zapTime">ZAP再生時間</param>
		private void UpdateAnalysisState(string songId, BackAnalyisResult result, int category, int zapTime)
		{
            // Finds the rows by SONG_ID through a sorted view and walks forward from the found
            // index while the ID still matches, updating each matching row. Find returns -1 when
            // the song is not shown, and nothing changes.
            DataTable table = filelist.DataGridView.DataSource as DataTable;
            if (null != table)
            {
                // 楽曲IDで検索

                using (DataView searchView = new DataView())
                {
                    searchView.Table = table;
                    searchView.Sort = "SONG_ID";
                    int rowIndex = searchView.Find(songId);
                    if (0 <= rowIndex)
                    {
                        while (rowIndex < searchView.Count)
                        {
                            DataRowView rowView = searchView[rowIndex];
                            if (false == ((string)rowView["SONG_ID"] == songId))
                            {
                                break;
                            }

                            // Successed maps to Analyzed and Failed to Failure, Canceled keeps the
                            // row's current status, and any other result resets it to NotYet.
                            AnalzeStatus status = AnalzeStatus.NotYet;
                            switch (result)
                            {
                                case BackAnalyisResult.Successed:
                                    status = AnalzeStatus.Analyzed;
                                    break;
                                case BackAnalyisResult.Failed:
                                    status = AnalzeStatus.Failure;
                                    category = -1;
                                    break;
                                case BackAnalyisResult.Canceled:
                                    status = (AnalzeStatus)rowView["_SOM_STAT"];
                                    break;
                            }

                            rowView.BeginEdit();
                            rowView["_SOM_STAT"] = (int)status;
                            // Only success writes the category, sets _ANA_F to 0x2, and writes the
                            // ZAP time, the last only when the _ZAP_S column is visible.
                            if (result == BackAnalyisResult.Successed)
                            {
                                rowView["_SOM_X"] = category;
                                rowView["_ANA_F"] = 0x2;

                                if (filelist.DataGridView.Columns["_ZAP_S"].Visible)
                                {
                                    rowView["_ZAP_S"] = zapTime;
                                }
                            }
                            rowView.EndEdit();
                            rowIndex++;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// ZAP設定情報取得
		/// </summary>
		/// <param name="musicSommelierDataType">Music Sommelier情報のタイプ</param>
		/// <param name="valueX">Music Sommelier情報X値(Out)</param>
		/// <param name="valueY">Music Sommelier情報Y値(Out)</param>
		/// <param name="zapTime">ZAP再生時間(Out)</param>
		/// <returns>取得したMusic Sommelier情報のタイプ</returns>
		private MusicSommelierDataType GetZapTime(string searchSongId, out int valueX, out int valueY, out int zapTime, MusicSommelierDataType musicSommelierDataType)
		{
			// 戻り値
			MusicSommelierDataType retMusicSommelierDataType = MusicSommelierDataType.None;

			// 検索forの初期設定値
			int i = 0;
			// The i..max range selects which filters are tried: MusicSommelier tries only index 1,
			// UserData only index 0, and any other type tries both with user data first. The first
			// filter that matches a row wins.
			int max = 2;

			// 検索条件
			string[] selectFilter = new string[2];
			selectFilter[0] = string.Format("{0}='{1}' and {2}={3} and {4}={5}",
										MasterDatabaseDefines.SONG_ID, searchSongId,
										MasterDatabaseDefines.ATT_ID, 1001,
										MasterDatabaseDefines.ATT_SUB_ID, 1);
			// Both filters look up attribute ID 1001; index 0 uses sub ID 1, and index 1 uses sub
			// ID 0 and requires a non-zero INT_VALUE4.
			selectFilter[1] = string.Format("{0}='{1}' and {2}={3} and {4}={5} and {6}<>0",
										MasterDatabaseDefines.SONG_ID, searchSongId,
										MasterDatabaseDefines.ATT_ID, 1001,
										MasterDatabaseDefines.ATT_SUB_ID, 0,
										MasterDatabaseDefines.INT_VALUE4);

			// #14637対応 引数の値により、検索対象を変える
			MusicSommelierDataType[] musicSommelierTypes = new MusicSommelierDataType[2];
			musicSommelierTypes[0] = MusicSommelierDataType.UserData;
			musicSommelierTypes[1] = MusicSommelierDataType.MusicSommelier;

			if ( musicSommelierDataType == MusicSommelierDataType.MusicSommelier )
			{
				// Music Sommelier
				i = 1;
			}
			else if ( musicSommelierDataType == MusicSommelierDataType.UserData )
			{
				// ユーザーデータ
				max = 1;
			}

			// 楽曲ZAP情報検索
			var songAttTable = this._dbMaster.GetSongAttTable();

			// 初期化
			valueX = 0;
			valueY = 0;
			zapTime = 0;

			for (; i < max; i++)
			{
				IList<DataRow> rows = songAttTable.Select(selectFilter[i]);

				if (0 < rows.Count)
				{
					// X and Y are read only from a MusicSommelier row and stay 0 for user data,
					// while the ZAP time always comes from INT_VALUE3.
					if ( musicSommelierTypes[i] == MusicSommelierDataType.MusicSommelier )
					{
						valueX = (int)rows[0][MasterDatabaseDefines.INT_VALUE1];
						valueY = (int)rows[0][MasterDatabaseDefines.INT_VALUE2];
					}
					zapTime = (int)rows[0][MasterDatabaseDefines.INT_VALUE3];
					retMusicSommelierDataType = musicSommelierTypes[i];
					break;
				}
			}
			// Returns None with all outputs at 0 when no tried filter matches.
			return retMusicSommelierDataType;
		}

		/// <summary>
		/// ZAP再生時間取得
		/// </summary>
		/// <param name="songId">楽曲ID</param>
		/// <param name="zapPlaybackTime">ZAP再生時間(Out)</param>
		///<returns>値を取得できたかどうかのbool値</returns>
		private bool GetZapPlaybackTime(string songId, out int zapPlaybackTime)
		{
			// Reads INT_VALUE4 from the row with attribute ID 1001 and sub ID 2. If several rows
			// match, the last one's value is kept; with none, the method returns false and 0.
			bool bRet = false;
			zapPlaybackTime = 0;

			//--- 入力チェック
			if (string.IsNullOrEmpty(songId) == true)
			{
				return false;	// ← 入力チェック
			}

			// 楽曲ZAP情報検索
			var songAttTable = this._dbMaster.GetSongAttTable();

			// ZAP情報ユーザー設定レコードの取得
			string selectFilter = string.Format("{0}='{1}' and {2}={3} and {4}={5}",
				MasterDatabaseDefines.SONG_ID, songId,
				MasterDatabaseDefines.ATT_ID, 1001,
				MasterDatabaseDefines.ATT_SUB_ID, 2);
			var tab = songAttTable.Select(selectFilter);

			foreach (var si in tab)
			{
				zapPlaybackTime = (int)si[MasterDatabaseDefines.INT_VALUE4];
				bRet = true;
			}

			return bRet;
		}

		/// <summary>
		/// 解析状況表示を隠す
		/// </summary>
		private void HideAnalysisStatusDisplay()
		{
			// max = -1 is the value UpdateAnalysisProgressBar treats as hide.
			UpdateAnalysisFileName(null, 0);
			UpdateAnalysisProgressBar(-1, -1);
		}

		/// <summary>
		/// 解析状況ファイルパスを更新
		/// </summary>
		/// <param name="fileName">ファイルパス</param>
		private void UpdateAnalysisFileName(string fileName, int percentage)
		{
			// A null or empty name clears the label and leaves the tooltip unchanged. Otherwise
			// the label reads, for example, "a.mp3 (42%)", and the tooltip holds the full name.
			if (fileName == null || fileName == string.Empty)
			{
				this.filelist.AnalysisFileName.Text = string.Empty;
				this.filelist.AnalysisFileName.Refresh();
			}
			else
			{
				this.filelist.AnalysisFileName.Text = string.Format("{0} ({1}%)", fileName, percentage);

				// ツールチップ設定
				this.filelist.toolTip.SetToolTip(this.filelist.AnalysisFileName, fileName);
			}
		}

		/// <summary>
		/// 解析状況バーを更新
		/// </summary>
		/// <param name="now">現在数値</param>
		/// <param name="max">最大数値</param>
		private void UpdateAnalysisProgressBar(int now, int max)
		{
			// max = -1 hides the bar, resets it to 0 and detaches the click handler.
			if (max == -1)
			{
				this.filelist.AnalysisProgressBar.MouseClick -= new MouseEventHandler(analysisProgressBar_MouseClick);
				this.filelist.AnalysisProgressBar.Visible = false;
				this.filelist.AnalysisProgressBar.ProgressValue = 0;
				this.filelist.AnalysisProgressBar.Refresh();
			}
			else
			{
				// ProgressBar.Valueの最大値を超えないように再代入
				if (this.filelist.AnalysisProgressBar.Visible == false)
				{
					this.filelist.AnalysisProgressBar.Visible = true;
					// A click on the shown bar pauses or resumes the analysis (attached once).
					this.filelist.AnalysisProgressBar.MouseClick -= new MouseEventHandler(analysisProgressBar_MouseClick);
					this.filelist.AnalysisProgressBar.MouseClick += new MouseEventHandler(analysisProgressBar_MouseClick);
				}
				// now is clamped to max, so now 120 with max 100 shows "100 / 100". Each property
				// is assigned only when its value changes.
				if (now > max)
				{
					now = max;
				}
				if (this.filelist.AnalysisProgressBar.ProgressValue != now)
				{
					this.filelist.AnalysisProgressBar.ProgressValue = now;
				}
				if (this.filelist.AnalysisProgressBar.ProgressMaximumValue != max)
				{
					this.filelist.AnalysisProgressBar.ProgressMaximumValue = max;
				}

				this.filelist.AnalysisProgressBar.DisplayText = string.Format("{0} / {1}", now, max);
			}
		}
	}
}
