/*
 * Holds helpers for the main form: mouse handlers that pause or resume the background analysis
 * module, a check that shows or hides the video panel and picks a player control by file
 * extension, a builder for a signed search request URL, and small nested types. The progress bar's
 * colour doubles as the record of whether analysis is suspended. WordModeControl swaps many
 * control texts between a song wording and a video wording by running stored setter delegates.
 * LassoInit adds a callback to the static _PartialInitializer list, and that callback calls
 * lassoInit on the form passed to it.
 */
#define UseDotNetFramework

#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Net.Sockets;
using System.Threading;


using AMG.Lasso;

using Zalnodor.AppControls;

using Zalnodor.DataManager;

using Zalnodor.Music;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;

using Zalnodor.Properties;

using Zalnodor.Utility;

using QTOControlLib;
using WMPLib;

using DataGridViewRow = System.Windows.Forms.DataGridViewRow;

#endregion

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// Captures the managed thread id of whichever thread first triggers this class's static
        /// initialization. It is the main thread only if that thread touches MainFrameForm first.
        /// </summary>
        private static int MainThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// Static, so it is shared by every form instance. Each LassoInit construction appends one
        /// entry, so constructing LassoInit twice adds two callbacks.
        /// </summary>
        internal static List<SubDelegate<MainFrameForm>> _PartialInitializer = new List<SubDelegate<MainFrameForm>>();

        /// <summary>
        /// Toggles the background analysis on each click, reading the current state from the bar's
        /// colour rather than from the module.
        /// </summary>
        private void analysisProgressBar_MouseClick(object sender, MouseEventArgs e)
        {
            if (_backgroundAnalyzeModule != null)
            {
                // Color equality also compares the colour's name state, so a bar set to
                // Color.FromArgb(128,128,128) does not match Color.Gray and is treated as running.
                if(filelist.AnalysisProgressBar.ProgressBarColor == Color.Gray)
                {
                    //resume
                    _backgroundAnalyzeModule.Resume();
                    // Restores the running colour, which is anything other than Color.Gray.
                    // Suspend and resume must keep setting exactly these colours, or the next
                    // click picks the wrong branch.
                    filelist.AnalysisProgressBar.ProgressBarColor = Color.FromArgb(27, 91, 157);
                }
                else
                {
                    //suspend
                    _backgroundAnalyzeModule.Suspend();
                    filelist.AnalysisProgressBar.ProgressBarColor = Color.Gray;
                }

            }
        }

        /// <summary>自動解析の表示</summary>
        private void ButtonBackgroundAnalysisSetting_MouseClick_EventHandler(object sender, MouseEventArgs e)
        {
            // Only a left click acts.
            if (e.Button == MouseButtons.Left && _backgroundAnalyzeModule != null)
            {
                // The click inverts the current state. Like analysisProgressBar_MouseClick, this
                // handler ignores the click when _backgroundAnalyzeModule is null.
                if (_backgroundAnalyzeModule.IsSusspend)
                {
                    // The persisted setting (1 for resume, 0 for suspend) is saved before the
                    // state changes. When resuming, StopLassoBackgroundAnalysis runs before
                    // BackgroundAnalyzeResume.
                    _userSettingAccesser.SaveBackgroundAnalysisSetting(1);
                    StopLassoBackgroundAnalysis();
                    BackgroundAnalyzeResume();
                }
                else
                {
                    _userSettingAccesser.SaveBackgroundAnalysisSetting(0);
                    BackgroundAnalyzeSuspend();
                }
            }
        }

        private void InitializeBackgroundAnalysisContextMenu()
        {
        }

        private void ContextMenu_BackAnalysisSetting_Click(object sender, EventArgs e)
        {
        }

        //==================
        //==VideoPlayer
        //==================
        private void VideoCheck(object sender, EventArgs arg)
        {
            // Shaped like an EventHandler, so it can be attached to any event. It takes the
            // current play file from _musicPlayer on each call.
            MusicPlayer.PlayFileInfo info = _musicPlayer.GetPlayFileInfo();

            // The checker is looked up by key in AvailableMap.Default on every call and decides
            // whether the file path is a movie.
            IAvailableChecker video11JJN = AvailableMap.Default["11JJN"];

            // The panel is treated as showing video when Panel2 is expanded.
            bool isVideo = !splitTreeVideo.Panel2Collapsed;
            bool hasVideo = (!info.IsEmpty && video11JJN.CheckMovie(info.FilePath));
            // Panel2Collapsed is written only when the state must change. For example, if an audio
            // file plays while the panel is open, isVideo is true and hasVideo is false, so the
            // panel collapses.
            if (isVideo != hasVideo)
            {
                splitTreeVideo.Panel2Collapsed = !hasVideo;
            }

            // Index 0 enables the WMP control and index 1 the QT control. Both start false.
            bool[] enables = new bool[2];

            // Maps lower-case extensions to a player index: .wmv and .avi go to 0 and .mp4 goes to
            // 1. Any other extension leaves both entries false, which hides both controls.
            Dictionary<string, int> dic = new Dictionary<string, int>() {
                { ".wmv", 0 },
                { ".mp4", 1 },
                { ".avi", 0 }
            };

            // For example, a file named "Clip.MP4" gives ".mp4", so enables[1] becomes true and
            // only videoQT is shown.
            string ext = Path.GetExtension(info.FilePath).ToLower();

            if(dic.ContainsKey(ext))
                enables[dic[ext]] = true;

            // Each player control is null-checked, so the method also works when a control was
            // never created.
            if(videoWMP != null)
            {
                videoWMP.Visible = enables[0];
                // A shown control is sized to Panel2's client area. A hidden control keeps its old
                // size.
                if (videoWMP.Visible)
                    videoWMP.Size = splitTreeVideo.Panel2.ClientSize;
            }

            if(videoQT != null)
            {
                videoQT.Visible = enables[1];
                if(videoQT.Visible)
                    videoQT.Size = splitTreeVideo.Panel2.ClientSize;
            }
        }

        //==================
        //==AmazonJacket
        //==================
        private class AmazonConst
        {
            /// <summary>
            /// These constants become query parameters in MakeSearchURL. The access key goes out in
            /// the URL, while the secret key is used only to compute the signature.
            /// </summary>
            public const string SubscriptionId = @"YOUR_AMAZON_ACCESS_KEY_ID";
            public const string SecretAccessKey = @"YOUR_AMAZON_SECRET_ACCESS_KEY";
            public const string Service = @"AWSECommerceService";
            public const string Version = @"2009-03-31";
            public const string Operation = @"ItemSearch";
            public const string ContentType = @"text/xml";
            public const string SearchIndex = @"Music";
            public const string ResponseGroup = @"Images,Small";
            public const string NamespaceURI = @"http://webservices.amazon.com/AWSECommerceService/2009-03-31";

            /// <summary>
            /// Chooses the endpoint from the two-letter code of RegionInfo.CurrentRegion, which
            /// follows the user's regional settings. GB, DE, JP, FR and CA each get their own host,
            /// and every other code gets the default host. The code is computed again on each read.
            /// </summary>
            public static string URL{
                get{
                    string regionCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                    if (regionCode == @"GB")
                    {
                        return @"http://ecs.amazonaws.co.uk/onca/xml";
                    }
                    else if (regionCode == @"DE")
                    {
                        return @"http://ecs.amazonaws.de/onca/xml";
                    }
                    else if (regionCode == @"JP")
                    {
                        return @"http://ecs.amazonaws.jp/onca/xml";
                    }
                    else if (regionCode == @"FR")
                    {
                        return @"http://ecs.amazonaws.fr/onca/xml";
                    }
                    else if (regionCode == @"CA")
                    {
                        return @"http://ecs.amazonaws.ca/onca/xml";
                    }
                    else
                    {
                        return @"http://ecs.amazonaws.com/onca/xml";
                    }
                }
            }

            /// <summary>
            /// Writes the parameters in a fixed order, each value encoded by AmazonUrlEncode.
            /// Artist and Title are left out when null or empty, so both empty yields a search with
            /// neither. The signature is appended last over the finished string.
            /// </summary>
            public static string MakeSearchURL(string artist, string album){
                using (StringWriter s = new StringWriter())
                {
                    s.Write(AmazonConst.URL);
                    s.Write(@"?Service={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.Service));
                    s.Write(@"&Version={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.Version));
                    s.Write(@"&Operation={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.Operation));
                    s.Write(@"&ContentType={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.ContentType));
                    s.Write(@"&AWSAccessKeyId={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.SubscriptionId));
                    s.Write(@"&SearchIndex={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.SearchIndex));
                    if (!string.IsNullOrEmpty(artist))
                        s.Write(@"&Artist={0}", MainFrameForm.AmazonUrlEncode(artist));
                    if (!string.IsNullOrEmpty(album))
                        s.Write(@"&Title={0}", MainFrameForm.AmazonUrlEncode(album));
                    s.Write(@"&ResponseGroup={0}", MainFrameForm.AmazonUrlEncode(AmazonConst.ResponseGroup));
                    // The current UTC time in ISO 8601 format makes every call produce a different
                    // URL and signature.
                    s.Write(@"&Timestamp={0}", MainFrameForm.AmazonUrlEncode(StringFunctions.FormatISO8601DateTime(DateTime.UtcNow)));
                    s.Flush();

                    return MainFrameForm.AmazonAppendSignature(s.ToString(), AmazonConst.SubscriptionId, AmazonConst.SecretAccessKey);
                }
            }
        }

        //==================
        //==HDDScan
        //==================
        private class HDDScan : EventArgs{
            /// <summary>
            /// There is only one instance, because the constructor is private and this field is
            /// created once.
            /// </summary>
            private static readonly HDDScan _Singleton = new HDDScan();
            private HDDScan(){
            }
            /// <summary>
            /// Hides EventArgs.Empty with new. HDDScan.Empty returns the singleton typed as
            /// EventArgs, so a receiver can tell it apart from the base EventArgs.Empty by
            /// reference or with an is HDDScan check.
            /// </summary>
            public static new EventArgs Empty{
                get{
                    return _Singleton;
                }
            }
        }

        //==================
        //==SearchMode
        //==================
        private static bool _visibleContextMenuSearchType = false;

        //==================
        //==WordMode
        //==================
        private class WordModeControl
        {
            /// <summary>
            /// Selects which of the two texts stored in each WordItem is applied.
            /// </summary>
            public enum WordMode
            {
                Song,
                Video,
            }

            /// <summary>
            /// Holds the mode whose texts were last applied, or the initial mode when no texts have
            /// been applied yet.
            /// </summary>
            WordMode _currentMode;

            /// <summary>
            /// Pairs a song text and a video text with the setters that push the chosen text into
            /// one or more controls.
            /// </summary>
            class WordItem
            {
                readonly public Dictionary<WordMode, string> Words;
                readonly public IList< SubDelegate<string> > Setter;

                /// <summary>
                /// The params array is stored as the Setter list itself, so its length is fixed at
                /// construction.
                /// </summary>
                public WordItem(string wordSong, string wordVideo, params SubDelegate<string>[] setters)
                {
                    this.Words = new Dictionary<WordMode, string>{
                        {WordMode.Song, wordSong},
                        {WordMode.Video, wordVideo},
                    };
                    this.Setter = setters;
                }
            }

            /// <summary>
            /// Every item is applied on each mode change, in list order.
            /// </summary>
            IList<WordItem> _patternList;

            /// <summary>
            /// Several song texts are read from the controls' current Text or ToolTipText here, so
            /// this must run after those controls are initialised. The constructor stores the
            /// initial mode without running any setters, so the controls keep their existing texts
            /// until the mode changes.
            /// </summary>
            public WordModeControl(MainFrameForm form, WordMode initialMode)
            {
                this._currentMode = initialMode;

                this._patternList = new List<WordItem>{
                    new WordItem(
                        Resources.String_FileListColumn_ArtistName, Resources.String_Video_Artist,
                        s => form.filelist.ArtistLabel.Text = s,
                        s => form.searchBar_Condition_Artist.Text = s,
                        s => form.filelist.DataGridView.Columns["ARTIST_NAME"].HeaderText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.contextMenuDisplayItem_Artist.Text, Resources.String_Video_Artist_MenuText,
                        s => form.contextMenuDisplayItem_Artist.Text = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.searchBar_Condition_Artist.ToolTipText, Resources.String_Video_SearchByArtist_ToolTip,
                        s => form.searchBar_Condition_Artist.ToolTipText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.webSearchWikipediaToolStripMenuItem.Text, Resources.String_Video_WebSearchForArtist_MenuText,
                        s => form.contextMenu_ArtistAlbum_SearchArtist.Text = s,
                        s => form.webSearchWikipediaToolStripMenuItem.Text = s,
                        s=>{}
                    ),

                    new WordItem(
                        Resources.String_AllArtist, Resources.String_Video_AllArtist,
                        s => form.filelist.ArtistListBox.AllSelectionString = s,
                        s=>{}
                    ),

                    new WordItem(
                        Resources.String_FileListColumn_AlbumName, Resources.String_Video_Album,
                        s => form.filelist.AlbumLabel.Text = s,
                        s => form.searchBar_Condition_Album.Text = s,
                        s => form.filelist.DataGridView.Columns["ALBUM_NAME"].HeaderText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.contextMenuDisplayItem_Album.Text, Resources.String_Video_Album_MenuText,
                        s => form.contextMenuDisplayItem_Album.Text = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.searchBar_Condition_Album.ToolTipText, Resources.String_Video_SearchByAlbum_ToolTip,
                        s => form.searchBar_Condition_Album.ToolTipText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.webSearchAmazonToolStripMenuItem.Text, Resources.String_Video_WebSearchForAlbum_MenuText,
                        s => form.contextMenu_ArtistAlbum_SearchAlbum.Text = s,
                        s => form.webSearchAmazonToolStripMenuItem.Text = s,
                        s=>{}
                    ),

                    new WordItem(
                        Resources.String_AllAlbum, Resources.String_Video_AllAlbum,
                        s => form.filelist.AlbumListBox.AllSelectionString = s,
                        s=>{}
                    ),

                    new WordItem(
                        Resources.String_FileListColumn_GenreName, Resources.String_Video_Category,
                        s => form.searchBar_Condition_Genre.Text = s,
                        s => form.filelist.DataGridView.Columns["GENRE_NAME"].HeaderText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.contextMenuDisplayItem_Genre.Text, Resources.String_Video_Category_MenuText,
                        s => form.contextMenuDisplayItem_Genre.Text = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.searchBar_Condition_Genre.ToolTipText, Resources.String_Video_SearchByCategory_ToolTip,
                        s => form.searchBar_Condition_Genre.ToolTipText = s,
                        s=>{}
                    ),

                    new WordItem(
                        Resources.String_FileListColumn_SongName, Resources.String_Video_Title,
                        s => form.searchBar_Condition_Title.Text = s,
                        s => form.filelist.DataGridView.Columns["SONG_NAME"].HeaderText = s,
                        s=>{}
                    ),

                    new WordItem(
                        form.searchBar_Condition_Title.ToolTipText, Resources.String_Video_SearchByTitle_ToolTip,
                        s => form.searchBar_Condition_Title.ToolTipText = s,
                        s=>{}
                    ),
                };
            }

            /// <summary>モードを設定する</summary>
            public void SetWordMode(WordMode mode)
            {
                // Returns early when the mode is unchanged. Calling SetWordMode with the initial
                // mode right after construction therefore applies nothing.
                if (this._currentMode == mode) return;

                this._currentMode = mode;

                foreach (WordItem item in this._patternList)
                {
                    // Words holds both enum values as keys, so this lookup succeeds for Song and
                    // Video. An enum value cast from any other integer would throw
                    // KeyNotFoundException.
                    string text = item.Words[mode];

                    foreach (SubDelegate<string> setter in item.Setter)
                    {
                        // Each setter writes WinForms control properties, so this method must run
                        // on the thread that owns the form's controls.
                        setter(text);
                    }
                }
            }

            /// <summary>現在のモードを取得する</summary>
            public WordMode GetWordMode()
            {
                return this._currentMode;
            }
        }
        //==================
        //==Lasso
        //==================
        internal static class LassoConst
        {
            /// <summary>
            /// The environment variable is read on every access. When it is unset the getter
            /// returns the default server.
            /// </summary>
            public static string Server
            {
                get { return Environment.GetEnvironmentVariable("ZALNODOR_LASSO_SERVER") ?? "http://dmr.allmusic.com"; }
            }
            /// <summary>
            /// Assigned once, in the static constructor.
            /// </summary>
            public static readonly string SAK;

            static LassoConst()
            {
                // The key constant is rearranged below instead of being used as written.
                const String sak = "YOUR_LASSO_SERVICE_ACCESS_KEY";

                char[] sakchars = sak.ToCharArray();

                int leng = sakchars.Length;
                // Random is seeded with the string's length, so the rearrangement is the same on
                // every run for a given length and Random implementation.
                Random r = new Random(leng);

                // Each position is swapped with a random index, which may be the position itself.
                // The result is a permutation of the original characters, so the length and the
                // set of characters are unchanged.
                for (int x = 0; x < leng; x++)
                {
                    int y = r.Next(leng);
                    char tmp = sakchars[x];
                    sakchars[x] = sakchars[y];
                    sakchars[y] = tmp;
                }

                SAK = new string(sakchars);
            }
        }

        private class LassoInit
        {
            /// <summary>
            /// Constructing an instance has the side effect of registering the callback in the
            /// shared static list.
            /// </summary>
            public LassoInit()
            {
                _PartialInitializer.Add(new SubDelegate<MainFrameForm>(form_constructor));
            }

            /// <summary>
            /// Static, so the registered delegate keeps no reference to the LassoInit instance.
            /// </summary>
            private static void form_constructor(MainFrameForm f)
            {
                f.lassoInit();
            }
        }

        /// <summary>Table of contents and AlbumID and MediaNum.</summary>
        private class TocAlbumMedia
        {
            /// <summary>
            /// These three public fields are set only by the constructor below and can be
            /// reassigned later.
            /// </summary>
            public string Toc;
            public string AlbumID;
            public int MediaNum;

            public TocAlbumMedia(string toc, string albumID, int mediaNum)
            {
                this.Toc = toc;
                this.AlbumID = albumID;
                this.MediaNum = mediaNum;
            }
        }

        /// <summary>
        /// Tocs starts with the one TOC passed to the constructor. The list lets more TOCs be added
        /// under the same title and album id.
        /// </summary>
        private class LookupAlbumDisplayItem
        {
            public List<string> Tocs;
            public string Title;
            public string AlbumID;

            public LookupAlbumDisplayItem(string toc, string title, string albumID)
            {
                this.Tocs = new List<string>();

                this.Tocs.Add(toc);
                this.Title = title;
                this.AlbumID = albumID;
            }
        }
    }
}
