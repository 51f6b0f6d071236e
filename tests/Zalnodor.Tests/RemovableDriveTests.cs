/*
 * Drives the main window through the shared helpers of MainFrameFormTests. WithWindow runs a test
 * body against the window and a home folder; some tests also pass a step that prepares home first
 * and a handler for each dialog that opens. A removable drive is a folder under home/drives named
 * by its letter. The tests register, create databases on, watch, update and measure such drives,
 * checking both the window's tree and the files written on the drive.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using LassoLocal;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP.WWN;
using Zalnodor.Music.Types;
using static Zalnodor.Tests.MainFrameFormTests;

namespace Zalnodor.Tests
{
    /// <summary>
    /// The removable drive E: is the folder drives/E: (README, "Removable drives"); its node is named by the folder's path.
    /// </summary>
    [Collection("WinForms")]
    public class RemovableDriveTests
    {
        /// <summary>
        /// Folder for a drive letter, e.g. home/drives/E:.
        /// </summary>
        static string Drive(string home, string letter) => Path.Combine(home, "drives", letter);

        static void EmptyDrive(string home) => Directory.CreateDirectory(Drive(home, "E:"));

        /// <summary>
        /// Confirms message boxes with OK and leaves other forms alone.
        /// </summary>
        static void Answer(Form f)
        {
            if (IsMessageBox(f)) { f.DialogResult = DialogResult.OK; }
        }

        [Fact]
        public Task RegisterOpensTheWizardAndWritesTheTarget() => WithWindow((form, home) =>
        {
            // The unregistered drive's node is named by its folder path.
            Select(form, Drive(home, "E:"));
            Click(form, "ButtonUnregistTarget_Regist_Click");

            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            // Devices are read again from the database so the registration just written is seen.
            db.ReadDevices();
            ITargetDevice stick = Assert.Single(db.TargetDevices.Values);
            Assert.Equal("Stick", stick.TargetName);
            Assert.NotEmpty(db.GetAllPlaylistNames(stick.TargetID, PlaylistContentsKind.All));
            string dap = Path.Combine(Drive(home, "E:"), "zalnodor.dap");
            Assert.Contains("Name=Stick", File.ReadAllText(Path.Combine(dap, "@config.ini")));
            using (Image icon = Image.FromFile(Path.Combine(dap, "@icon.png"))) { Assert.True(icon.Width > 0); }
            // Registration leaves only the zalnodor.dap folder on the drive matching *zalnodor*.
            Assert.Equal(new[] { dap }, Directory.GetFileSystemEntries(Drive(home, "E:"), "*zalnodor*"));
        }, EmptyDrive, f =>
        {
            // The wizard is filled in with the name Stick and confirmed; other dialogs are message
            // boxes answered OK.
            if (f is TargetInitWizardForm)
            {
                Field<TextBox>(f, "textBoxName").Text = "Stick";
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else { Answer(f); }
        });

        [Fact]
        public Task CreateDatabaseWritesMusicDapAndReportsSuccess() => WithWindow((form, home) =>
        {
            Select(form, Drive(home, "E:"));
            Click(form, "ButtonUnregistTarget_CreateDatabase_Click");

            Assert.True(File.Exists(Path.Combine(Drive(home, "E:"), "zalnodor.dap", "music.dap")));
            // what the window does when the database was created
            Assert.False(Tree(form).IsExistUnregistTarget("E:"));
            Assert.Same(Tree(form).GetLibraryAllSongsNode(), Tree(form).SelectedNode);
        }, home =>
        {
            EmptyDrive(home);
            // A song is moved onto the drive before the window opens.
            File.Move(Wav(home, "song"), Path.Combine(Drive(home, "E:"), "song.wav"));
        }, Answer);

        [Fact]
        public Task DriveFolderMadeOrRemovedWhileRunningShowsOrDropsItsNode() => WithWindow((form, home) =>
        {
            Directory.CreateDirectory(Drive(home, "F:"));
            // Drive folders that appear or vanish while the window runs are noticed; PumpUntil
            // keeps the UI loop running while waiting.
            Assert.True(Ui.PumpUntil(() => Tree(form).IsExistUnregistTarget("F:")));
            Directory.Delete(Drive(home, "F:"));
            Assert.True(Ui.PumpUntil(() => !Tree(form).IsExistUnregistTarget("F:")));
        }, home => Directory.CreateDirectory(Path.Combine(home, "drives")));

        /// <summary>
        /// An update request carrying serial SN1 and a disc TOC, the same TOC as the album in the
        /// catalogue used below.
        /// </summary>
        const string Request = "<dbUpdateRequest serialNumber='SN1'><toc>150 9000 20000</toc></dbUpdateRequest>";

        [Fact]
        public Task RegisteredDriveWithAnUpdateRequestIsShownWaiting() => WithWindow((form, home) =>
        {
            // The node named Stick sits on E: and is flagged for the update because of the request
            // on the drive.
            var stick = (IxdavoLibraryTargetTreeNode)Node(Tree(form).Nodes, "Stick");
            Assert.True(stick.IsFlashUpdateNode);
            Assert.Equal("E:", stick.DriveLetter);
        }, home =>
        {
            RegisteredStick(home);
            File.WriteAllText(Path.Combine(Drive(home, "E:"), "zalnodor.dap", "dbupdaterequest.xml"), Request);
        });

        [Fact]
        public Task RegisteredDriveArrivingWithAnUpdateRequestOffersTheUpdate()
        {
            bool offered = false;
            return WithWindow((form, home) =>
            {
                // The setup moved E: out of drives, so the drive is absent at start; putting it
                // back with a request acts as its arrival.
                File.WriteAllText(Path.Combine(home, "E:", "zalnodor.dap", "dbupdaterequest.xml"), Request);
                Directory.Move(Path.Combine(home, "E:"), Drive(home, "E:"));
                Assert.True(Ui.PumpUntil(() => ((IxdavoLibraryTargetTreeNode)Node(Tree(form).Nodes, "Stick")).IsFlashUpdateNode));
                Select(form, "Stick");
                // The handler saw the update offer and declined it with No.
                Assert.True(offered);
            }, home =>
            {
                RegisteredStick(home);
                Directory.Move(Drive(home, "E:"), Path.Combine(home, "E:"));
            }, f =>
            {
                offered |= f is ConfirmFlushUpdateForm;
                f.DialogResult = DialogResult.No;
            });
        }

        [Fact]
        public async Task FlashUpdateWritesTheResponseOnTheDrive()
        {
            // A one-album catalogue with a disc of two tracks and the same TOC as Request, served
            // locally.
            string catalogue = Path.GetTempFileName();
            File.WriteAllText(catalogue, "<catalogue><album><albumID>A1</albumID><title>First</title><artistName>Band</artistName><discs><disc>"
                + "<mediaNumber>1</mediaNumber><toc>150 9000 20000</toc><tracks count='2'><track><trackID>T11</trackID><title>One</title><time>120</time></track>"
                + "<track><trackID>T12</trackID><title>Two</title><time>150</time></track></tracks></disc></discs></album></catalogue>");
            using (var server = new LassoLocalServer(catalogue, 0))
            {
                // Points the window at the local server; the variable is cleared and the catalogue
                // removed in finally.
                Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", server.Url);
                try
                {
                    await WithWindow((form, home) =>
                    {
                        // The drive has a request but no registration, so its node is named by the
                        // folder path.
                        Assert.True(((IxdavoLibraryTargetTreeNode)Node(Tree(form).Nodes, Drive(home, "E:"))).IsFlashUpdateNode);
                        // Selecting the node starts the update; the handler confirms it and
                        // accepts the album choice.
                        Select(form, Drive(home, "E:"));

                        var written = Dap3TocMaster.Read(Path.Combine(Drive(home, "E:"), "zalnodor.dap", "dbupdateresponse.dap3"));
                        Assert.Equal("A1", Assert.Single(written).AlbumID);
                        Assert.Equal(new[] { "One", "Two" }, new[] { written[0].Tracks[0].Title, written[0].Tracks[1].Title });
                        // The window goes on with its library: a drive that arrives after the update is read against it
                        Directory.CreateDirectory(Drive(home, "F:"));
                        Assert.True(Ui.PumpUntil(() => Tree(form).IsExistUnregistTarget("F:")));
                    }, home =>
                    {
                        Directory.CreateDirectory(Path.Combine(Drive(home, "E:"), "zalnodor.dap"));
                        File.WriteAllText(Path.Combine(Drive(home, "E:"), "zalnodor.dap", "dbupdaterequest.xml"), Request);
                    }, f =>
                    {
                        if (f is ConfirmFlushUpdateForm) { f.DialogResult = DialogResult.Yes; }
                        else if (f is FlashUpdate_AlbumSelectForm) { f.DialogResult = DialogResult.OK; }
                        else { Answer(f); }
                    });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", null);
                    File.Delete(catalogue);
                }
            }
        }

        [Fact]
        public Task UsbTargetFreeSpaceIsTheDriveFolders() => WithWindow((form, home) =>
        {
            // Mounts an 8 MiB tmpfs on the drive folder so its free space is real; this needs the
            // rights to mount.
            Process mount = Process.Start("mount", "-t tmpfs -o size=8m tmpfs \"" + Drive(home, "E:") + "\"");
            mount.WaitForExit();
            Assert.Equal(0, mount.ExitCode);
            try
            {
                File.WriteAllBytes(Path.Combine(Drive(home, "E:"), "taken"), new byte[3 << 20]);
                var db = Field<IMasterDatabase2>(form, "_dbMaster");
                // The private GetRealTargetFreeArea is called for the single registered device. 8
                // MiB less the 3 MiB file gives about 5 MiB, with room down to 4 MiB for file
                // system use.
                ulong free = (ulong)Call(form, "GetRealTargetFreeArea", Assert.Single(db.TargetDevices.Values));
                Assert.InRange(free, 4UL << 20, 5UL << 20);
            }
            finally
            {
                // Unmounted in finally so the mount does not outlive the test even when an
                // assertion fails.
                Process.Start("umount", "\"" + Drive(home, "E:") + "\"").WaitForExit();
            }
        }, RegisteredStick);
    }
}
