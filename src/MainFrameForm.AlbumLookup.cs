/*
 * Looks up album and track data for a disc's table of contents and lets the user pick the matching
 * album. TocLookupContext holds the state shared by the two handler classes: the drive, the TOC
 * keys, per-album track counts, the TOC getter's results and the owning form. AlbumSelectHandler
 * fills a detail dialog from a TOC response document, keeping only albums whose tracks are all
 * complete, and writes the chosen album back into the selection grid row. AlbumLookupRunner starts
 * an AlbumTrackLookupManager, mirrors its progress into a ProgressForm, and closes the form when
 * the lookup completes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
	public partial class MainFrameForm : Form, IMessageFilter
	{
		/// <summary>
		/// State shared by AlbumSelectHandler and AlbumLookupRunner; each handler reaches the
		/// owning form and its lookup data through one instance of this class.
		/// </summary>
		private sealed class TocLookupContext
		{
			public DriveInfo driveInfo;
			public List<string> lstTocAlbum;
			public Dictionary<string, int> dictAlbumTrackCount;
			public TocGetterProgressGui tocApp;
			public MainFrameForm Owner;
			public TocRequest tocs;

			/// <summary>
			/// Returns false and shows an error box owned by Owner when the drive is not ready,
			/// otherwise true.
			/// </summary>
			public bool IsDriveReady()
			{
				if (!driveInfo.IsReady)
				{
					string message = Resources.String_Message_ErrorHasOccurred;
					try
					{
						// The label is read only so that an unready drive can report its own
						// exception message; if the read does not throw, the generic error text is
						// shown.
						string volumeLabel = driveInfo.VolumeLabel;
					}
					catch (Exception ex)
					{
						message = ex.Message;
					}
					MessageBox.Show(Owner, message, Owner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
				return true;
			}

			/// <summary>
			/// With no output filter every TOC counts as a target; otherwise only TOCs listed in
			/// the filter do.
			/// </summary>
			public bool IsOutputTarget(string toc)
			{
				return tocs.IsAvailableOutputFilter ? tocs.OutputFilter.Contains(toc) : true;
			}
		}

		private sealed class AlbumSelectHandler
		{
			public TocLookupContext Context;
			public FlashUpdate_AlbumSelectForm frmSelect;

			/// <summary>
			/// Builds a DataView RowFilter that matches one album, doubling single quotes so the ID
			/// stays one string literal. For example, a'b gives AlbumID='a''b', and null gives
			/// AlbumID=''.
			/// </summary>
			private static string BuildAlbumFilter(string albumId)
			{
				return string.Format("AlbumID='{0}'", (albumId ?? string.Empty).Replace("'", "''"));
			}

			public void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs args)
			{
				// Ignores clicks on the header row (index -1) and on every column except the
				// button column.
				if (args.RowIndex < 0 || args.ColumnIndex != frmSelect.dataGridView.Columns["Column_Button"].Index)
				{
					return;
				}

				DataGridViewRow row = frmSelect.dataGridView.Rows[args.RowIndex];
				string tocId = (string)row.Cells["Column_TocID"].Value;
				string sCurrentAlbumID = (string)row.Cells["Column_AlbumID"].Value;
				string sCurrentMediaNum = (string)row.Cells["Column_MediaNum"].Value;
				string sCurrentAlbumTitle = (string)row.Cells["Column_Title"].Value;
				int nCurrentAlbumTracks = (int)row.Cells["Column_TrackCount"].Value;
				string sCurrentArtistName = (string)row.Cells["Column_ArtistName"].Value;
				// The row's TOC ID selects which fetched response document supplies the candidate
				// albums.
				XmlDocument tocDocument = Context.tocApp.foundTocs[tocId];

				using (FlashUpdate_AlbumSelectDetailForm frmDetail = new FlashUpdate_AlbumSelectDetailForm())
				{
					DataTable tblTrack = frmDetail.tblTrack;

					frmDetail.Load += delegate(object sender1, EventArgs arg1)
					{
						frmDetail.dataGridView.Columns["TrackID"].Visible = false;
						frmDetail.dataGridView.Columns["AlbumID"].Visible = false;
						frmDetail.dataGridView.Columns["MediaNum"].Visible = false;
					};

					// Picking another album updates the captured current values and refilters the
					// track table. The track count is taken from the rows the filter leaves
					// visible.
					frmDetail.cmbAlbum.SelectedIndexChanged += delegate(object sender2, EventArgs arg2)
					{
						string[] album = ((ToStringableInstantObject<string[]>)frmDetail.cmbAlbum.Items[frmDetail.cmbAlbum.SelectedIndex]).Object;
						sCurrentAlbumTitle = album[0];
						sCurrentAlbumID = album[1];
						sCurrentMediaNum = album[2];
						sCurrentArtistName = album[3];
						tblTrack.DefaultView.RowFilter = BuildAlbumFilter(sCurrentAlbumID);
						nCurrentAlbumTracks = tblTrack.DefaultView.Count;
					};

					foreach (XmlNode albumNode in tocDocument.SelectNodes("/dmrResponse/album"))
					{
						string albumId = GetNodeValueIndirect(albumNode, "albumID/text()");
						string title = GetNodeValueIndirect(albumNode, "title/text()");
						string mediaNumber = GetNodeValueIndirect(albumNode, "discs/disc/mediaNumber/text()");
						string artistName = GetNodeValueIndirect(albumNode, "artistName/text()");
						bool valid = true;
						int discCount = 0;

						foreach (XmlNode discNode in albumNode.SelectNodes("discs/disc"))
						{
							discCount++;
							int trackNumber = 0;
							foreach (XmlNode trackNode in discNode.SelectNodes("tracks/track"))
							{
								trackNumber++;
								int time;
								// A missing time falls back to "0" and an unparsable one becomes
								// 0, so both are rejected by the check below.
								if (!int.TryParse(GetNodeValueIndirect(trackNode, "time/text()", "0"), out time))
								{
									time = 0;
								}
								string trackId = GetNodeValueIndirect(trackNode, "trackID/text()");
								string trackTitle = GetNodeValueIndirect(trackNode, "title/text()");
								// A single bad track drops the whole album. RejectChanges removes
								// only the rows added since the last AcceptChanges, which are this
								// album's tracks, so albums accepted earlier stay in the table.
								// Track numbers restart at 1 on each disc.
								if (time < 1 || string.IsNullOrEmpty(trackId) || string.IsNullOrEmpty(trackTitle))
								{
									tblTrack.RejectChanges();
									valid = false;
									break;
								}
								tblTrack.Rows.Add(new object[] { trackId, albumId, mediaNumber, trackNumber, trackTitle, time });
							}
							if (!valid)
							{
								break;
							}
						}

						if (valid)
						{
							// Commits this album's rows so that a later album's RejectChanges
							// cannot remove them.
							tblTrack.AcceptChanges();
							string[] albumValues = new string[] { title, albumId, mediaNumber, artistName };
							int index = frmDetail.cmbAlbum.Items.Add(new ToStringableInstantObject<string[]>(albumValues, delegate(string[] o)
							{
								// Shows "title / artist", or just the title when the artist name
								// is empty.
								return !string.IsNullOrEmpty(o[3]) ? string.Format("{0} / {1}", o[0], o[3]) : o[0];
							}));
							if (sCurrentAlbumID == albumId)
							{
								// Preselects the album the row already holds. This fires the
								// SelectedIndexChanged handler, which applies the filter and the
								// track count.
								frmDetail.cmbAlbum.SelectedIndex = index;
							}
						}
					}

					// Applies the filter even when no combo entry matched the row's album.
					tblTrack.DefaultView.RowFilter = BuildAlbumFilter(sCurrentAlbumID);
					if (frmDetail.ShowDialog() == DialogResult.OK)
					{
						// The grid row and the text boxes change only when the dialog returns OK;
						// a cancel leaves them untouched.
						frmSelect.dataGridView.Rows[args.RowIndex].Cells["Column_AlbumID"].Value = sCurrentAlbumID;
						frmSelect.dataGridView.Rows[args.RowIndex].Cells["Column_MediaNum"].Value = sCurrentMediaNum;
						frmSelect.dataGridView.Rows[args.RowIndex].Cells["Column_Title"].Value = sCurrentAlbumTitle;
						frmSelect.dataGridView.Rows[args.RowIndex].Cells["Column_TrackCount"].Value = nCurrentAlbumTracks;
						frmSelect.dataGridView.Rows[args.RowIndex].Cells["Column_ArtistName"].Value = sCurrentArtistName;
						frmSelect.albumNameTextBox.Text = sCurrentAlbumTitle;
						frmSelect.artistNameTextBox.Text = sCurrentArtistName;
					}
				}
			}

			public void WikipediaButton_Click(object sender, EventArgs args)
			{
				if (frmSelect.dataGridView.SelectedRows.Count < 1)
				{
					return;
				}
				// Works on the first selected row and does nothing when no row is selected.
				Context.Owner.requestWikipediaWithName((string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_ArtistName"].Value);
			}

			public void AmazonButton_Click(object sender, EventArgs args)
			{
				if (frmSelect.dataGridView.SelectedRows.Count < 1)
				{
					return;
				}
				Context.Owner.requestAmazonWithName((string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_ArtistName"].Value, (string)frmSelect.dataGridView.SelectedRows[0].Cells["Column_Title"].Value);
			}
		}

		private sealed class AlbumLookupRunner
		{
			public TocLookupContext Context;
			public ProgressForm frmProgress;
			public IList<string> failAlbums;

			public void CloseProgress(object sender, EventArgs e)
			{
				frmProgress.Close();
			}

			/// <summary>
			/// Sets up the lookup manager with the owner's info table and setter, wires its events
			/// to the progress form, then starts the album lookup for the context's TOC keys and
			/// track counts.
			/// </summary>
			public void StartLookup(object sender, EventArgs e)
			{
				AlbumTrackLookupManager lasso = new AlbumTrackLookupManager();
				lasso.SetupForAlbumLookup(LassoConst.Server, LassoConst.SAK, Context.Owner._dbMaster.GetInfoTable(), new AlbumTrackLookupManager.SetInfoTableDelegate(Context.Owner._dbMaster.SetInfoTableValue));

				lasso.NotifyProgressEvent += delegate(int percentage)
				{
					// Values above 100 are ignored, and the bar only moves forward. For example,
					// after 40 a report of 30 leaves it at 40.
					if (100 < percentage)
					{
						return;
					}
					if (frmProgress.fileImportProgressBar.Value < percentage)
					{
						frmProgress.fileImportProgressBar.Value = percentage;
					}
					frmProgress.fileImportProgressBar.Style = ProgressBarStyle.Continuous;
				};

				lasso.NotifyCompletedEvent += delegate(AlbumTrackLookupManager.AnalysisResut result)
				{
					switch (result)
					{
						case AlbumTrackLookupManager.AnalysisResut.OK:
							// Only a successful result sets DialogResult to OK. Every result,
							// including those with no case here, stops the lookup and closes the
							// form.
							frmProgress.DialogResult = DialogResult.OK;
							break;
						case AlbumTrackLookupManager.AnalysisResut.UnavailableNetwork:
							MessageBox.Show(Resources.String_Message_NotAvailableNetwork, Context.Owner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							break;
						case AlbumTrackLookupManager.AnalysisResut.UnavailableAmgServer:
							MessageBox.Show(Resources.String_Message_NotAvailableAmgServer, Context.Owner.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							break;
					}
					lasso.Stop();
					frmProgress.Close();
				};

				// Keeps a reference to the manager's failed-album list so it can be read after the
				// lookup.
				failAlbums = lasso.FailAlbums;
				lasso.StartAlbumsLookup(Context.Owner.GetLookupCulture(), Context.lstTocAlbum, Context.dictAlbumTrackCount);

				frmProgress.FormClosed += delegate(object s2, FormClosedEventArgs e2)
				{
					// Closing the form by any route stops the lookup.
					lasso.Stop();
				};
			}
		}

		private delegate void AsyncImportPlaylistDelegate(uint targetId, string playlistPath);

		private delegate void CancelLabelEditHandler(TreeView view, string editNodeText);

		private delegate bool ConfirmFalshUpdateFormDisplayDelegate(IxdavoLibraryTargetTreeNode node);

		public enum MusicSommelierDataType
		{
			None,
			MusicSommelier,
			UserData,
			PlaybackTimeData
		}

		public enum PlaybackSearchDirection
		{
			None,
			Forward,
			Backward
		}

		public enum PlaybackSongReady
		{
			Ok,
			NoSong,
			FileNotFount,
			CantPlay
		}

		[Serializable]
		public struct SyncProcWorkerThreadArgs
		{
			public uint TargetId;
		}

		[Serializable]
		public struct SyncProcWorkerThreadProgressResult
		{
			public int Now;
			public int Max;
		}
	}
}
