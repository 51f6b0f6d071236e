/*
 * Checks the song grid's column sort on both a DataTable source and a DataView source. The grid
 * must append fixed tie-breaker columns to the sort, raise OnColumnSorted, keep the selected songs
 * selected and report song IDs in the order shown. Songs builds four rows whose artist, album and
 * track values leave the order to the tie-breakers; Grid binds a source to a new grid of text
 * columns on a created form.
 */
using System.Threading.Tasks;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class SongGridTests
    {
        static readonly string[] Columns = { "SONG_ID", "LISTSONG_ID", "ARTIST_NAME", "ALBUM_NAME", "ALBUM_TRACK", "SONG_NAME" };

        static DataTable Songs()
        {
            var table = new DataTable();
            foreach (var c in Columns)
            {
                // Track and list numbers are int columns so that they sort as numbers, not as
                // text.
                table.Columns.Add(c, c == "LISTSONG_ID" || c == "ALBUM_TRACK" ? typeof(int) : typeof(string));
            }
            table.Rows.Add("s_1", 1, "B", "x", 2, "one");
            table.Rows.Add("s_2", 2, "A", "y", 1, "two");
            table.Rows.Add("s_3", 3, "B", "x", 1, "three");
            table.Rows.Add("s_4", 4, "A", "x", 5, "four");
            return table;
        }

        static IxdavoDataGridView Grid(Form form, object source)
        {
            var grid = new IxdavoDataGridView { AutoGenerateColumns = false, Dock = DockStyle.Fill };
            foreach (var c in Columns)
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = c, DataPropertyName = c });
            }
            form.Controls.Add(grid);
            // The form's handle is created before DataSource is set, so the grid binds as soon as
            // the source is assigned.
            form.CreateControl();
            grid.DataSource = source;
            return grid;
        }

        static string[] Shown(IxdavoDataGridView grid)
        {
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["SONG_ID"].Value).ToArray();
        }

        [Fact]
        public Task SortUsesTieBreakersOnTableAndViewSourcesAndKeepsSelection()
        {
            return Ui.Run(() =>
            {
                using (var form = new Form())
                {
                    var table = Songs();
                    var grid = Grid(form, table);
                    int sorted = 0;
                    grid.OnColumnSorted += (s, e) => sorted++;

                    grid.ClearSelection();
                    grid.ClearRowSelectionChangingState();      // 結び付け直後の状態を捨てる
                    grid.Rows[1].Selected = true;               // s_2
                    grid.Rows[3].Selected = true;               // s_4
                    // Artist A holds s_2 (album y) and s_4 (album x), so the album tie-breaker
                    // puts s_4 first; artist B's s_1 and s_3 are both album x, so track 1 puts s_3
                    // before s_1.
                    grid.Sort(grid.Columns["ARTIST_NAME"], System.ComponentModel.ListSortDirection.Ascending);

                    Assert.Equal("ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK", table.DefaultView.Sort);
                    Assert.Equal(new[] { "s_4", "s_2", "s_3", "s_1" }, Shown(grid));
                    Assert.Equal(SortOrder.Ascending, grid.SortOrder);
                    // SelectedRows has no fixed order, so the IDs are sorted before they are
                    // compared.
                    Assert.Equal(new[] { "s_2", "s_4" }, grid.SelectedRows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["SONG_ID"].Value).OrderBy(x => x).ToArray());
                    Assert.Equal(new[] { "s_4", "s_2", "s_3", "s_1" }, grid.GetSongIds());

                    var view = new DataView(Songs());
                    var viewGrid = Grid(form, view);
                    viewGrid.Sort(viewGrid.Columns["ALBUM_NAME"], System.ComponentModel.ListSortDirection.Descending);
                    Assert.Equal("ALBUM_NAME DESC, ALBUM_TRACK, ARTIST_NAME", view.Sort);
                    Assert.Equal(SortOrder.Descending, viewGrid.SortOrder);
                    // Album y sorts first in descending order, and only s_2 belongs to it.
                    Assert.Equal("s_2", Shown(viewGrid)[0]);
                    // Only the first grid has the handler attached, so exactly one sort is
                    // counted.
                    Assert.Equal(1, sorted);
                }
            });
        }
    }
}
