using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using LassoLocal;
using Xunit;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP.WWN;

namespace Zalnodor.Tests
{
    // フラッシュアップデート: 要求ファイル、TOC の問い合わせ、アルバムの選択、応答ファイル
    [Collection("WinForms")]
    public class FlashUpdateTests : IDisposable
    {
        const string Catalogue = @"<catalogue>
  <album><albumID>A1</albumID><title>First</title><artistName>Band</artistName><discs><disc><mediaNumber>1</mediaNumber>
    <toc>150 9000 20000</toc><tracks count='2'><track><trackID>T11</trackID><title>One</title><time>120</time></track>
    <track><trackID>T12</trackID><title>Two</title><time>150</time></track></tracks></disc></discs></album>
  <album><albumID>A2</albumID><title>Second</title><artistName>Solo</artistName><discs><disc><mediaNumber>1</mediaNumber>
    <toc>150 5000</toc><tracks count='1'><track><trackID>T21</trackID><title>Alone</title><time>60</time></track></tracks></disc></discs></album>
</catalogue>";

        readonly string dir = Path.Combine(Path.GetTempPath(), "flash_" + Guid.NewGuid().ToString("N"));
        readonly string request;

        public FlashUpdateTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "zalnodor.dap"));
            request = Path.Combine(dir, "zalnodor.dap", "dbupdaterequest.xml");
            File.WriteAllText(request, "<dbUpdateRequest serialNumber='SN1'><toc>150 9000 20000</toc><toc>150 5000</toc>"
                + "<toc>150 777</toc><outputFilter><toc>150 9000 20000</toc><toc>150 5000</toc></outputFilter><master file='old.dap3'/></dbUpdateRequest>");
            var old = new Dap3TocMaster { Toc = "150 3000", AlbumID = "A0", MediaNum = 1, Title = "Old", ArtistName = "Was" };
            Dap3TocMaster.Write(Path.Combine(dir, "zalnodor.dap", "old.dap3"), "SN1", new[] { old });
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RequestFileGivesItsTocsFilterAndDeviceMasters()
        {
            var req = new TocRequest(request);

            Assert.Equal(new[] { "150 9000 20000", "150 5000", "150 777" }, req.RequestToc);
            Assert.Equal("SN1", req.SerialNumber);
            Assert.True(req.IsAvailableOutputFilter);
            Assert.True(req.OutputFilter.Contains("150 5000"));
            Assert.False(req.OutputFilter.Contains("150 777"));
            Assert.Equal("A0", Assert.Single(req.ReadDap3Masters()).AlbumID);
            Assert.Equal(2, TocGetterProgressGui.GetSongCountFromAMGTocString("150 9000 20000"));

            req.DeleteInputFiles(null);
            Assert.False(File.Exists(Path.Combine(dir, "zalnodor.dap", "old.dap3")));

            File.WriteAllText(request, "<other/>");
            Assert.ThrowsAny<Exception>(() => new TocRequest(request));
        }

        [Fact]
        public async Task ChosenAlbumsAreWrittenAndOnesWithoutAnswerFail()
        {
            string catalogue = Path.Combine(dir, "catalogue.xml");
            File.WriteAllText(catalogue, Catalogue);
            using (var server = new LassoLocalServer(catalogue, 0))
            {
                Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", server.Url);
                try
                {
                    var req = new TocRequest(request);
                    var tocApp = new TocGetterProgressGui(CultureInfo.InvariantCulture);
                    var chosen = new Dictionary<string, WWNDataBuilder.CDTocEntry>();
                    await Ui.Run(() =>
                    {
                        Assert.Equal(DialogResult.OK, tocApp.Run(req));
                        Assert.Null(tocApp.foundTocs["150 777"].SelectSingleNode("/dmrResponse/album"));
                        using (var form = new FlashUpdate_AlbumSelectForm())
                        {
                            foreach (string toc in req.RequestToc)
                            {
                                var album = tocApp.foundTocs[toc].SelectSingleNode("/dmrResponse/album");
                                if (album != null && req.OutputFilter.Contains(toc))
                                {
                                    form.tblTocs.Rows.Add(true, toc, album["albumID"].InnerText, "1", null,
                                        album["artistName"].InnerText, album["title"].InnerText, 1, 1, "...");
                                }
                            }
                            Assert.Equal(2, form.dataGridView.Rows.Count);
                            foreach (DataRow row in form.tblTocs.Rows)
                            {
                                if ((bool)row["Enabled"])
                                {
                                    chosen.Add((string)row["TocID"], new WWNDataBuilder.CDTocEntry((string)row["TocID"], (string)row["AlbumID"], 1, null));
                                }
                            }
                        }
                    });

                    // アルバムの問い合わせ (MainFrameForm の AlbumLookupRunner と同じ) は、A2 に答えの無いサーバーへ
                    string catalogue2 = Path.Combine(dir, "catalogue2.xml");
                    File.WriteAllText(catalogue2, Catalogue.Substring(0, Catalogue.IndexOf("  <album><albumID>A2")) + "</catalogue>");
                    DatabaseUpdater.CreateDatabase(Path.Combine(dir, "z.db"));
                    var db = DatabaseObjectBuilder.CreateMasterDBObject2();
                    db.OpenDatabase(Path.Combine(dir, "z.db"));
                    using (var server2 = new LassoLocalServer(catalogue2, 0))
                    {
                        await Ui.Run(() =>
                        {
                            bool done = false;
                            var lasso = new AlbumTrackLookupManager();
                            lasso.SetupForAlbumLookup(server2.Url, "", db.GetInfoTable(), db.SetInfoTableValue);
                            lasso.NotifyCompletedEvent += r => done = true;
                            lasso.StartAlbumsLookup(CultureInfo.InvariantCulture, new List<string> { "A1", "A2" }, new Dictionary<string, int> { { "A1", 2 }, { "A2", 1 } });
                            Assert.True(Ui.PumpUntil(() => done, 30000));
                        });
                    }
                    var info = db.GetInfoTable();
                    string response = Path.Combine(dir, "zalnodor.dap", "dbupdateresponse.dap3");
                    var fails = WWNDataBuilder.Write(response, chosen, info, req.SerialNumber, s => true, req.ReadDap3Masters());

                    Assert.Equal(new[] { "A2" }, fails);
                    var written = Dap3TocMaster.Read(response);
                    Assert.Equal(new[] { "A1", "A0" }, new[] { written[0].AlbumID, written[1].AlbumID });
                    Assert.Equal("150 9000 20000", written[0].Toc);
                    Assert.Equal(new[] { "One", "Two" }, new[] { written[0].Tracks[0].Title, written[0].Tracks[1].Title });
                    Assert.Equal(150, written[0].Tracks[1].Time);

                    // 書き込みを止めるとファイルは作らない。サーバーに届かなければ問い合わせは Abort
                    File.Delete(response);
                    Assert.Throws<OperationCanceledException>(() => WWNDataBuilder.Write(response, chosen, info, "SN1", s => false, req.ReadDap3Masters()));
                    Assert.False(File.Exists(response));
                    db.CloseDatabase();
                    server.Dispose();
                    await Ui.Run(() =>
                    {
                        Assert.Equal(DialogResult.Abort, tocApp.Run(req));
                        Assert.IsType<AMG.Lasso.CommunicationException>(tocApp.OccuredException);
                    });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", null);
                }
            }
        }
    }
}
