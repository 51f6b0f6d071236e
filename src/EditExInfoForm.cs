/*
 * Lets the user assign one artist ID and one album ID to a set of song IDs. ShowDialog first runs
 * setupForm, which fills two combo boxes with artists and albums and preselects the ones shared by
 * all target songs, and fills the song grid from the song master table. Each change in either
 * combo box restarts a timer whose tick filters the grid by the chosen IDs. After OK, the chosen
 * IDs go to UpdateHandler, which by default is StandardUpdateHandler and writes them into each
 * target song's attribute row inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Zalnodor.Music.Database;

namespace Zalnodor {
    /// <summary>
    /// EditExInfoForm is the form that assigns the artist and album information to songs.
    ///</summary>
    public partial class EditExInfoForm : Controls.IxdavoForm {
        public class ListItem : Utility.ToStringableInstantObject<string[]> {
            /// <summary>
            /// Combo box entry that holds an ID and a display name; ToString returns the name, so
            /// the combo box shows names while ID stays reachable. A null value becomes an empty
            /// name.
            /// </summary>
            public ListItem(string key, object value) : base(new string[] { key, value?.ToString() ?? "" }, (string[] o) => o[1]) { }

            public string ID    => Object[0];
            public string Name  => Object[1];
        }

        public delegate void UpdateDelegate(IMasterDatabase2 db, IList<string> targetSongs, string amgArtistID, string amgAlbumID);

        /// <summary>
        /// Public and replaceable; when it is null, ShowDialog skips writing after OK.
        /// </summary>
        public UpdateDelegate UpdateHandler = StandardUpdateHandler;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EditExInfoForm() {
            this.InitializeComponent();
            this.gridSongs.BorderStyle = BorderStyle.FixedSingle;
            // These header texts come from the resources and replace the ones the designer
            // applied.
            this.gridSongs.Columns["Column_SongName"].HeaderText = Properties.Resources.String_FileListColumn_SongName;
            this.gridSongs.Columns["Column_ArtistName"].HeaderText = Properties.Resources.String_FileListColumn_ArtistName;
            this.gridSongs.Columns["Column_AlbumName"].HeaderText = Properties.Resources.String_FileListColumn_AlbumName;
        }

        /// <summary>
        /// A Helper method that displays EditExInfo form.
        /// </summary>
        /// <param name="db">Music database object</param>
        /// <param name="targetSongs">The IDs of the songs to be edited</param>
        /// <returns>Returns DialogResult</returns>
        public DialogResult
        ShowDialog(IMasterDatabase2 db, IList<string> targetSongs) {
            this.setupForm(db, targetSongs);
            DialogResult result = this.ShowDialog();
            // With the blank entry selected, the ID passed to the handler is an empty string.
            if (result == DialogResult.OK && this.UpdateHandler != null) {
                string amgArtistID = this.SelectedArtist.ID;
                string amgAlbumID = this.SelectedAlbum.ID;
                this.UpdateHandler.Invoke(db, targetSongs, amgArtistID, amgAlbumID);
            }
            return result;
        }

        /// <summary>
        /// Yields the rows of table whose SONG_ID is in targetSongs, in table order; the dictionary
        /// serves only as a set for lookups, and a duplicate ID in targetSongs makes Add throw.
        /// </summary>
        IEnumerable<DataRow>
        selectSongs(DataTable table, IList<string> targetSongs) {
            Dictionary<string, Object> dictSong = new Dictionary<string, Object>();
            foreach (string song in targetSongs) {
                dictSong.Add(song, null);
            }

            foreach (DataRow row in table.Rows) {
                string songID = (string)row["SONG_ID"];
                if (dictSong.ContainsKey(songID)) {
                    yield return row;
                }
            }
        }

        void
        setupForm(IMasterDatabase2 db, IList<string> targetSongs) {
            string selectString = string.Format("{0}={1} and ({2}={3} or {2}={4})",
                        "ATT_ID", (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE,
                        "ATT_SUB_ID", 
                        (int)MusicDatabaseTags.ExInfoAttributeSubType.ALBUM, (int)MusicDatabaseTags.ExInfoAttributeSubType.ARTIST);

            DataTable attrib = db.GetInfoTable();
      
            // find the details of the selected artist/album
            DataTable master = db.GetTable("T_SONG_MASTER");
            // null means no target row has been seen yet, and String.Empty means the rows
            // disagree. Example: artist IDs A, A, B give A, then A, then empty; once both values
            // are empty the loop stops early. With no matching rows, both end up empty.
            string commonArtistID = null, commonAlbumID = null;
            foreach (DataRow row in selectSongs(master, targetSongs)) {
                string artistID = (string)row["_AMG_ART_ID"];
                string albumID = (string)row["_AMG_ALB_ID"];

                if (commonArtistID == null) {
                    commonArtistID = artistID;
                } else if (commonArtistID != artistID) {
                    commonArtistID = String.Empty;
                } 
                if (commonAlbumID == null) {
                    commonAlbumID = albumID;
                } else if (commonAlbumID != albumID) {
                    commonAlbumID = String.Empty;
                }
                if (commonArtistID == String.Empty && commonAlbumID == String.Empty)
                    break;
            }
            if (commonArtistID == null)
                commonArtistID = String.Empty;
            if (commonAlbumID == null)
                commonAlbumID = String.Empty;

            // setup form items
            List<ListItem> artistList = new List<ListItem>();
            List<ListItem> albumList = new List<ListItem>();
            // Index 0 is the blank entry added below, so when there is no shared ID the blank item
            // stays selected.
            int cur_a = 0, cur_b = 0;
            artistList.Add(new ListItem(String.Empty, String.Empty));
            albumList.Add(new ListItem(String.Empty, String.Empty));
            // Rows come sorted by STR_VALUE2, so each list is in that order after its blank entry.
            foreach (DataRow row in attrib.Select(selectString, "STR_VALUE2")) {
                int subTypeId = (int)row["ATT_SUB_ID"];
                string atrId    = (string)row["KEY"];
                string atrValue = (string)row["STR_VALUE2"];
                switch ((MusicDatabaseTags.ExInfoAttributeSubType)subTypeId) {
                case MusicDatabaseTags.ExInfoAttributeSubType.ARTIST:
                    // Count taken before Add is the index the item is about to get; with the blank
                    // entry plus two artists already added, a match gets index 3.
                    if (commonArtistID == atrId)
                        cur_a = artistList.Count;
                    artistList.Add(new ListItem(atrId, atrValue));
                    break;
                case MusicDatabaseTags.ExInfoAttributeSubType.ALBUM:
                    if (commonAlbumID == atrId)
                        cur_b = albumList.Count;
                    albumList.Add(new ListItem(atrId, atrValue));
                    break;
                default:
                    break;
                }
            }

            this.cmbArtist.BeginUpdate();
            this.cmbAlbum.BeginUpdate();
            this.cmbArtist.Items.Clear();
            this.cmbAlbum.Items.Clear();
            this.cmbArtist.Items.AddRange(artistList.ToArray());
            this.cmbAlbum.Items.AddRange(albumList.ToArray());
            // Setting SelectedIndex raises SelectedIndexChanged, which starts the timer; the grid
            // filter is applied on its tick, not here.
            this.cmbArtist.SelectedIndex = cur_a;
            this.cmbAlbum.SelectedIndex = cur_b;
            this.cmbArtist.EndUpdate();
            this.cmbAlbum.EndUpdate();

            // create data-source for grid
            InstantDataTable work = new InstantDataTable("SongWork",
                new StrColumn("SONG_ID", ColumnKindType.PrimaryKey),
                new StrColumn("SONG_NAME"),
                new StrColumn("_AMG_ART_ID"),
                new StrColumn("_AMG_INF_ART_NAM", ColumnKindType.AllowNull),
                new StrColumn("_AMG_ALB_ID"),
                new StrColumn("_AMG_INF_ALB_NAM", ColumnKindType.AllowNull),
                new IntColumn("ALBUM_TRACK")
                );

            string order = String.Format("{0},{1},{2}", "_AMG_INF_ALB_NAM", "ALBUM_TRACK", "SONG_NAME");
            // Copies every row of the master table, not only the target songs, by column name, so
            // the master table must have each column of work.
            foreach (DataRow row in master.Select(String.Empty, order)) {
                DataRow newRow = work.NewRow();
                foreach (DataColumn column in work.Columns) {
                    newRow[column] = row[column.ColumnName];
                }
                work.Rows.Add(newRow);
            }
            // Leaves all copied rows in the Unchanged state.
            work.AcceptChanges();

            DataView view = new DataView();
            view.Table = work;

            this.Column_SongName.DataPropertyName = "SONG_NAME";
            this.Column_ArtistName.DataPropertyName = "_AMG_INF_ART_NAM";
            this.Column_AlbumName.DataPropertyName = "_AMG_INF_ALB_NAM";
            this.Column_SongID.DataPropertyName = "SONG_ID";
            this.Column_AlbumTrack.DataPropertyName = "ALBUM_TRACK";
            this.Column_ArtistID.DataPropertyName = "_AMG_ART_ID";
            this.Column_AlbumID.DataPropertyName = "_AMG_ALB_ID";
            this.gridSongs.AutoGenerateColumns = false;
            this.gridSongs.DataSource = view;
            // Sorting by the album column sets the order the grid displays, in place of the order
            // used for the copy.
            this.gridSongs.Sort(this.Column_AlbumName, System.ComponentModel.ListSortDirection.Ascending);
        }
  
        static void
        StandardUpdateHandler(IMasterDatabase2 db, IList<String> targetSongs, string amgArtistID, string amgAlbumID) {
            // The song's lookup attribute 1004/1 keeps the artist ID in STR_VALUE2 and the album ID in
            // STR_VALUE4; its other values are kept.
            Dictionary<string, DataRow> atts = new Dictionary<string, DataRow>();
            // If a song has more than one matching row, the later row overwrites the earlier one
            // in the map.
            foreach (DataRow row in db.GetSongAttTable().Rows) {
                if ((int)row["ATT_ID"] == 1004 && (int)row["ATT_SUB_ID"] == 1) {
                    atts[(string)row["SONG_ID"]] = row;
                }
            }
            using (IDbTransaction transaction = db.BeginTrans()) {
                foreach (string song in targetSongs) {
                    // Index i maps to INT_VALUE(i+1) and STR_VALUE(i+1). With no existing row, all
                    // ints are 0 and all strings empty; a non-int value reads as 0 and a
                    // non-string value as empty.
                    int[] ints = new int[5];
                    string[] strs = new string[] { "", "", "", "", "" };
                    DataRow row;
                    if (atts.TryGetValue(song, out row)) {
                        for (int i = 0; i < 5; i++) {
                            ints[i] = row["INT_VALUE" + (i + 1)] is int ? (int)row["INT_VALUE" + (i + 1)] : 0;
                            strs[i] = row["STR_VALUE" + (i + 1)] as string ?? "";
                        }
                    }
                    strs[1] = amgArtistID;
                    strs[3] = amgAlbumID;
                    db.SetSongAtt(song, 1004, 1, ints, strs);
                }
                // Commit is reached only after every target song has been written.
                transaction.Commit();
            }
        }

        void
        btnClear_Click(object sender, EventArgs e){
            // Selecting the blank entries leads, through the timer, to a filter that shows no
            // songs.
            this.cmbArtist.SelectedIndex = 0;
            this.cmbAlbum.SelectedIndex = 0;
        }

        /// <summary>
        /// The property that returns the selected artist from the artist combo box.
        /// </summary>
        public ListItem SelectedArtist {
            get {
                return (ListItem)this.cmbArtist.SelectedItem;
            }
        }

        /// <summary>
        /// The property that returns the selected album from the album combo box.
        /// </summary>
        public ListItem SelectedAlbum {
            get {
                return (ListItem)this.cmbAlbum.SelectedItem;
            }
        }

        private void tmrInputDelay_Tick(object sender, EventArgs e) {
            // Stopping first makes each restart produce only one tick.
            this.tmrInputDelay.Stop();

            DataView view = (DataView)this.gridSongs.DataSource;
            if (view == null)
                return;

            string artistID = ((ListItem)this.cmbArtist.SelectedItem).ID;
            string albumID = ((ListItem)this.cmbAlbum.SelectedItem).ID;

            // SONG_ID<>SONG_ID matches no row, so when both IDs are blank the grid shows nothing.
            string filter = String.Format("{0}<>{0}", this.Column_SongID.DataPropertyName);
            if (!string.IsNullOrEmpty(artistID)) {
                // Single quotes are doubled for the filter literal, so O'Neil becomes 'O''Neil'.
                // Example with a blank album: artist A1 gives _AMG_ART_ID='A1'.
                if (!string.IsNullOrEmpty(albumID))
                    filter = String.Format("{0}='{1}' and {2}='{3}'", this.Column_ArtistID.DataPropertyName, artistID.Replace("'", "''"), this.Column_AlbumID.DataPropertyName, albumID.Replace("'", "''"));
                else
                    filter = String.Format("{0}='{1}'", this.Column_ArtistID.DataPropertyName, artistID.Replace("'", "''"));
            } else if (!string.IsNullOrEmpty(albumID)) {
                filter = String.Format("{0}='{1}'", this.Column_AlbumID.DataPropertyName, albumID.Replace("'", "''"));
            }

            // A new filter is assigned only when it differs, so the view is not refiltered for the
            // same selection.
            if (view.RowFilter != filter)
                view.RowFilter = filter;
        }

        private void
        cmbArtist_cmbAlbum_SelectedIndexChanged(object sender, EventArgs e) {
            // Stop followed by Start restarts the 1 ms interval, so changes that arrive before the
            // tick, such as both combo boxes being set in setupForm, produce a single filter pass.
            this.tmrInputDelay.Stop();
            this.tmrInputDelay.Start();
        }
    }
}
