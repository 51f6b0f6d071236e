/*
 * Runs web searches for artists and albums and drives the artist and album list boxes of the main
 * window's file list. Menu clicks take names either from the list boxes or from the selected grid
 * row. They then open a Wikipedia search URL, or load an Amazon search URL as XML and open its
 * first detail page, with a one-second timer spacing out the Amazon requests. Failures are
 * appended to a log file in the user's documents folder. Selection changes in the list boxes
 * rewrite the song filter, refresh the snapshot and refresh the views, and drags from them carry a
 * DataObject with a captured item image. Further methods write a target device config file, delete
 * leftover audio files from an older target layout, and check crossfade playlists before a sync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Controls;
using Zalnodor.Common;
using Zalnodor.Music;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using static Zalnodor.Win32.Win32API;
using AxWMPLib;
using System.Security.Cryptography;
using System.Collections;

namespace Zalnodor
{
  public partial class MainFrameForm : Form, IMessageFilter
  {
    #region Frofile
    /// <summary>
    /// Both the Amazon menu items and the artist/album context menu land here, and the owning menu
    /// decides where the names come from.
    /// </summary>
    private void webSearchAmazonToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ToolStripMenuItem item = (ToolStripMenuItem)sender;

      string sArtist = null;
      string sAlbumName = null;
      // In the artist/album context menu the album name is read from the first grid row, not from
      // the album list box. The artist is set only when exactly one item other than index 0 is
      // selected; otherwise sArtist stays null.
      if ( item.Owner.Name == contextMenu_ArtistAlbum.Name )
      {
        if ( filelist.DataGridView.Rows.Count <= 0 ) return;
        DataGridViewRow row = filelist.DataGridView.Rows[0];
        sAlbumName = (string)row.Cells["ALBUM_NAME"].Value;
        // artist list?
        if ( filelist.ArtistListBox.SelectedIndex != 0 && filelist.ArtistListBox.SelectedIndices.Count == 1 )
          sArtist = filelist.ArtistListBox.SelectedItem.ToString();
      }
      else
      {
        // For other menus both names come from the first selected grid row, and nothing happens
        // when no row is selected.
        DataGridView dataGridView = filelist.DataGridView;
        if ( dataGridView.SelectedRows.Count <= 0 ) return;

        DataGridViewRow row = dataGridView.SelectedRows[0];
        sArtist = (string)row.Cells["ARTIST_NAME"].Value;
        sAlbumName = (string)row.Cells["ALBUM_NAME"].Value;
      }
      requestAmazonWithName( sArtist, sAlbumName );
    }

    /// <summary>
    /// Uses one shared timer so that the first call runs at once and starts a 1000 ms timer. Calls
    /// made while the timer runs only store their URL and title in Tag, and each call replaces any
    /// earlier pending one. Each tick runs and clears the pending request and keeps the timer
    /// going, while a tick with nothing pending stops it. Example: clicks at 0, 0.3 and 0.6 s run
    /// the first request at once and the third at the next tick, and the second is dropped.
    /// </summary>
    void requestAmazonWithName( string sArtist, string sAlbumName )
    {
      string szTitle = Resources.String_WebSearchAlbum;
      string tURL = AmazonConst.MakeSearchURL( sArtist, sAlbumName );
      // タイマー間隔を変え、アクセスしています
      if ( _amazonTimer == null )
      {
        // The timer is created once and reused, so every later call shares its Tick handler and
        // its Tag slot.
        _amazonTimer      = new System.Windows.Forms.Timer();
        _amazonTimer.Interval  = 1000;  // ms
        _amazonTimer.Tag = null;
        _amazonTimer.Tick += new EventHandler((s1,e1) =>
        {
          // work?
          string[] sSave = _amazonTimer.Tag as string[];
          // Tag is cleared before the request runs so the same request is not repeated on the next
          // tick.
          _amazonTimer.Tag = null;
          if (sSave != null)
          {
            requestAmazon(sSave[0], sSave[1]);
            return;
          }
          _amazonTimer.Stop();
        });
      }
      if (!_amazonTimer.Enabled)
      {
        // execute immediately
        requestAmazon( tURL, szTitle );
        // requestAmazon runs synchronously, so the one-second spacing is counted from when it
        // returns.
        _amazonTimer.Start();
        return;
      }
      // execute laiter, but not busy.
      _amazonTimer.Tag = new string[] { tURL, szTitle };
    }

    /// <summary>
    /// Loads the search response synchronously from the URL and checks it in steps. First it checks
    /// for a root element, then for a request marked valid, then for at least one DetailPageURL.
    /// Each failing step logs or shows a message and returns.
    /// </summary>
    void requestAmazon( string restURL, string messageTitle )
    {
      // 規定されたメッセージ出し
      SubDelegate<string> msgBox = new SubDelegate<string>(message =>
      {
        // Every message box here is owned by the form and carries the caller's title.
        MessageBox.Show( this, message, messageTitle,
          MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
      });

      try
      {
        XmlDocument res = new XmlDocument();
        res.XmlResolver = null;
        res.Load( restURL );
        if ( res.DocumentElement == null )
        {
          // write message
          using ( TextWriter sw = GetLogWriter() )
          {
            sw.WriteLine( "--------------------------------------" );
            sw.WriteLine( "Amazon ESC Response is not a XML Document." );
            sw.WriteLine( "--------------------------------------" );
          }

          msgBox(Resources.String_Message_ErrorHasOccurred);
          return;
        }
        // The response elements live in a namespace, so XPath needs the "a" prefix bound to it,
        // and unprefixed names would match nothing.
        XmlNamespaceManager ns = new XmlNamespaceManager( res.NameTable );
        ns.AddNamespace( "a", "http://webservices.amazon.com/AWSECommerceService/2009-03-31" );

        // check validation
        XmlNode nod = res.SelectSingleNode( "/a:ItemSearchResponse/a:Items/a:Request[a:IsValid = 'True']", ns );
        // When no Request has IsValid 'True', the request was rejected, and every error message
        // text under Errors/Error/Message is copied into the log.
        if ( nod == null )
        {
          // write message
          using (TextWriter sw = GetLogWriter())
          {
            sw.WriteLine( "--------------------------------------" );
            sw.WriteLine( "Amazon ESC Result Error" );
            foreach ( XmlNode node in res.SelectNodes( "/a:ItemSearchResponse/a:Items/a:Request/a:Errors/a:Error/a:Message/text()", ns ) )
            {
              sw.WriteLine( node.Value );
            }
            sw.WriteLine( "--------------------------------------" );
          }

          msgBox( Resources.String_Message_ErrorHasOccurred );
          return;
        }
        XmlNodeList node_lst = res.SelectNodes( "/a:ItemSearchResponse/a:Items/a:Item/a:DetailPageURL/text()", ns );
        // A valid request with no item is reported as "not available" rather than as an error.
        if ( node_lst.Count < 1 )
        {
          msgBox( Resources.String_Propertye_NotAvailable );
          return;
        }
        // Only the first item's detail page URL is used.
        string url = string.Format( node_lst[0].Value );
        Uri detailUri;
        // The URL is opened only when it parses as an absolute http or https URI, because
        // Process.Start hands a file name to the shell, which would also launch other schemes or
        // local paths.
        if ( !Uri.TryCreate( url, UriKind.Absolute, out detailUri ) ||
          ( detailUri.Scheme != Uri.UriSchemeHttp && detailUri.Scheme != Uri.UriSchemeHttps ) )
        {
          msgBox( Resources.String_Message_ErrorHasOccurred );
          return;
        }
        Process proc = new Process();
        proc.StartInfo.FileName = url;
        proc.Start();
      }
      catch (Exception ex)
      {
        // Any exception, including network and XML parse failures, is logged and shown with the
        // generic error message.
        WriteExceptionLog("Exception on Amazon ECS.", ex);
        msgBox( Resources.String_Message_ErrorHasOccurred );
      }
    }

    /// <summary>
    /// Percent-encodes the UTF-8 bytes of the string. ASCII letters, digits, '-', '_', '.', '~' and
    /// backslash pass through, and every other byte becomes %XX in uppercase hex. Each byte is
    /// handled alone, so "a+b/" becomes "a%2Bb%2F" and "é" (bytes C3 A9) becomes "%C3%A9".
    /// </summary>
    private static string AmazonUrlEncode( string sOrg )
    {
      StringBuilder sb = new StringBuilder();
      foreach ( byte b in Encoding.UTF8.GetBytes( sOrg ) )
      {
        char c = (char)b;
        bool unreserved =
          ( 'A' <= c && c <= 'Z' ) ||
          ( 'a' <= c && c <= 'z' ) ||
          ( '0' <= c && c <= '9' ) ||
          c == '-' || c == '_' || c == '.' || c == '~' || c == '\\';
        if ( unreserved )
          sb.Append( c );
        else
          sb.AppendFormat( "%{0:X2}", b );
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns the URL unchanged when sak is null or empty. Otherwise it decrypts sak with awsID as
    /// the key and sorts the query parameters ordinally. It then signs "GET", host, path and sorted
    /// query, joined by newlines, with HMAC-SHA256 and appends the encoded Base64 result as
    /// Signature. The URL is rebuilt from scheme, host, path and query only, so "?b=2&amp;a=1"
    /// returns as "a=1&amp;b=2&amp;Signature=...", and any port or fragment is not carried over.
    /// </summary>
    private static string AmazonAppendSignature( string sUrlOrg, string awsID, string sak )
    {
      if ( string.IsNullOrEmpty( sak ) )
        return sUrlOrg;

      sak = DecryptoString( awsID, sak );
      HMACSHA256 hmac = new HMACSHA256( Encoding.UTF8.GetBytes( sak ) );

      Uri uri = new Uri( sUrlOrg );
      string query = uri.Query;
      // Uri.Query keeps its leading '?', which would otherwise stay on the first parameter and
      // change both its sort position and the signed text.
      if ( 0 < query.Length && query[0] == '?' )
        query = query.Substring( 1 );

      // sort parameters in byte order
      string[] queryParams = query.Split( new char[] { '&' } );
      // Ordinal comparison sorts by character code, so "Z=1" comes before "a=1". A culture-aware
      // sort could order them differently and give another signature.
      Array.Sort<string>( queryParams, ( x, y ) => string.Compare( x, y, StringComparison.Ordinal ) );
      query = string.Join( "&", queryParams );

      string toSign = string.Format( "{0}\n{1}\n{2}\n{3}", "GET", uri.Host, uri.LocalPath, query );
      byte[] toSignBytes = Encoding.UTF8.GetBytes( toSign );
      string signature = Convert.ToBase64String( hmac.ComputeHash( toSignBytes ) );
      query += string.Format( "&Signature={0}", AmazonUrlEncode( signature ) );

      return string.Format( "{0}://{1}{2}?{3}", uri.Scheme, uri.Host, uri.LocalPath, query );
    }

    /// <summary>
    /// Derives an 8-byte DES key and an 8-byte IV from the first and second halves of the key's MD5
    /// hash. It encrypts the UTF-8 value and returns Base64. DecryptoString uses the same
    /// derivation, so a value round-trips only with the same key string. Disposing the CryptoStream
    /// writes the final padded block before output.ToArray is read, and ToArray still works on the
    /// closed MemoryStream.
    /// </summary>
    public static string EncryptoString( string key, string value )
    {
      MD5 md5 = MD5.Create();
      byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( key ) );
      byte[] desKey = new byte[ 8 ];
      byte[] desIV = new byte[ 8 ];
      Array.ConstrainedCopy( hash, 0, desKey, 0, 8 );
      Array.ConstrainedCopy( hash, 8, desIV, 0, 8 );

      DESCryptoServiceProvider des = new DESCryptoServiceProvider();
      using ( MemoryStream output = new MemoryStream() )
      {
        using ( ICryptoTransform encryptor = des.CreateEncryptor( desKey, desIV ) )
        {
          using ( CryptoStream cs = new CryptoStream( output, encryptor, CryptoStreamMode.Write ) )
          {
            byte[] data = Encoding.UTF8.GetBytes( value );
            cs.Write( data, 0, data.Length );
            cs.Flush();
          }
        }
        return Convert.ToBase64String( output.ToArray() );
      }
    }

    /// <summary>
    /// Reverses EncryptoString by streaming the Base64-decoded bytes through a decrypting
    /// CryptoStream into a buffer and reading it as UTF-8. Invalid Base64 throws FormatException,
    /// and a different key can fail with a CryptographicException on the padding.
    /// </summary>
    public static string DecryptoString( string key, string value )
    {
      MD5 md5 = MD5.Create();
      byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( key ) );
      byte[] desKey = new byte[ 8 ];
      byte[] desIV = new byte[ 8 ];
      Array.ConstrainedCopy( hash, 0, desKey, 0, 8 );
      Array.ConstrainedCopy( hash, 8, desIV, 0, 8 );

      DESCryptoServiceProvider des = new DESCryptoServiceProvider();
      using ( MemoryStream input = new MemoryStream( Convert.FromBase64String( value ) ) )
      {
        using ( MemoryStream output = new MemoryStream() )
        {
          using ( ICryptoTransform decryptor = des.CreateDecryptor( desKey, desIV ) )
          {
            using ( CryptoStream cs = new CryptoStream( input, decryptor, CryptoStreamMode.Read ) )
            {
              StreamUtility.Copy( cs, output );
              output.Flush();
            }
          }
          return Encoding.UTF8.GetString( output.ToArray() );
        }
      }
    }

    /// <summary>
    /// In the artist/album menu the artist is taken only when exactly one item other than index 0
    /// is selected; otherwise it comes from the first selected grid row.
    /// </summary>
    private void webSearchWikipediaToolStripMenuItem_Click( object sender, EventArgs e )
    {
      ToolStripMenuItem item = (ToolStripMenuItem)sender;

      string sArtist = null;
      if ( item.Owner.Name == contextMenu_ArtistAlbum.Name )
      {
        // artist list?
        if ( filelist.ArtistListBox.SelectedIndex != 0 && filelist.ArtistListBox.SelectedIndices.Count == 1 )
          sArtist = filelist.ArtistListBox.SelectedItem.ToString();
      }
      else
      {
        DataGridView dataGridView = filelist.DataGridView;
        if ( dataGridView.SelectedRows.Count <= 0 ) return;

        DataGridViewRow row = dataGridView.SelectedRows[0];
        sArtist = (string)row.Cells["ARTIST_NAME"].Value;
      }
      // Only the empty string is checked here, and a null name is stopped by the IsNullOrEmpty
      // check in requestWikipediaWithName.
      if ( sArtist == string.Empty )
        return;
      requestWikipediaWithName( sArtist );
    }

    void requestWikipediaWithName( string sArtist )
    {
      // not selected album or artist, then cancel.
      if (string.IsNullOrEmpty(sArtist))
        return;

      // The artist is URL-encoded and the language is the current culture's two-letter code, so
      // artist "A B" under a Japanese culture gives search=A+B&language=ja.
      string url = string.Format( "http://www.wikipedia.org/search-redirect.php?search={0}&language={1}&go=Go",
        System.Web.HttpUtility.UrlEncode( sArtist ),
        System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName );
      try
      {
        Process proc = new Process();
        proc.StartInfo.FileName = url;
        proc.Start();
      }
      catch ( Exception ex )
      {
        WriteExceptionLog( ex.Message, ex );
        MessageBox.Show( this, Resources.String_Message_ErrorHasOccurred, Resources.String_WebSearchArtist,
          MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
      }
    }

    /// <summary>
    /// Appends a block to the log with a timestamp, the caller's message, and the exception's
    /// message, type name and stack trace. It then writes the same details for each inner exception
    /// down the chain, and the outer stack trace also goes to Trace.
    /// </summary>
    private static void WriteExceptionLog( string message, System.Exception ex )
    {
      using ( TextWriter writer = GetLogWriter() )
      {
        writer.WriteLine( "========================" );
        writer.WriteLine( "Exception {0:yyyy/MM/dd HH:mm:ss}", DateTime.Now );
        writer.WriteLine( message );
        writer.WriteLine( ex.Message );
        writer.WriteLine( ex.GetType().Name );
        writer.WriteLine( ex.StackTrace );
        for ( Exception inner = ex.InnerException; inner != null; inner = inner.InnerException )
        {
          writer.WriteLine( "...................." );
          writer.WriteLine( "InnerException" );
          writer.WriteLine( inner.Message );
          writer.WriteLine( inner.GetType().Name );
          writer.WriteLine( inner.StackTrace );
        }
        writer.WriteLine( "========================" );
      }
      System.Diagnostics.Trace.WriteLine( ex.StackTrace );
    }

    private static TextWriter GetLogWriter()
    {
      // The log lives in the Personal (documents) folder. FileMode.Append creates the file if it
      // is missing and writes at its end, so entries build up across runs, and each caller
      // disposes the writer to flush and close it.
      string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      string logPath = string.Format("{0}\\kme_exception_log.txt", folder);
      return new StreamWriter(new FileStream(logPath, FileMode.Append));
    }

    /// <summary>
    /// Renders the whole control to a bitmap and copies the item's rectangle into a new bitmap of
    /// at most 256x256. The copied rectangle is moved to x = 2 and down 2 pixels, with width set to
    /// the control width minus 22. The bitmap goes into a new ImageList in _dragImage, whose handle
    /// is passed to DragHelper's begin and enter calls at the mouse position. The result is true
    /// only when both calls return true, and any exception gives false. Example: a 300-pixel-wide
    /// control with an 18-pixel row gives a 256x18 image.
    /// </summary>
    bool BeginDragImage( Control ctl, Rectangle itemRect )
    {
      bool result = false;

      // experiment "Amineo drag and drop image"
      try
      {
        // trim
        itemRect.X = 2;
        itemRect.Y += 2;
        // A control narrower than 22 pixels gives a width of zero or less, so the Bitmap
        // constructor throws and the method returns false.
        itemRect.Width = ctl.Width - 22; // vertical scroll bar width?
        itemRect.Width = Math.Min( itemRect.Width, 256 );
        itemRect.Height = Math.Min( itemRect.Height, 256 );

        // capture!
        Bitmap dragBitmap = new Bitmap( itemRect.Width, itemRect.Height );
        // DrawToBitmap renders the control from its origin, so the item area is cut out afterwards
        // through the source rectangle in DrawImage.
        using ( Bitmap wholeBitmap = new Bitmap( ctl.Width, ctl.Height ) )
        {
          ctl.DrawToBitmap( wholeBitmap, new Rectangle( 0, 0, wholeBitmap.Width, wholeBitmap.Height ) );
          using ( Graphics g = Graphics.FromImage( dragBitmap ) )
          {
            g.DrawImage( wholeBitmap, 0, 0, itemRect, GraphicsUnit.Pixel );
          }
        }

        _dragImage = new ImageList();
        _dragImage.ColorDepth = ColorDepth.Depth32Bit;
        _dragImage.ImageSize = new Size( itemRect.Width, itemRect.Height );
        _dragImage.Images.Add( dragBitmap );
        if ( ( result = DragHelper.ImageList_BeginDrag( _dragImage.Handle, 0, 0, 0 ) ) == true )
        {
          result = DragHelper.ImageList_DragEnter( IntPtr.Zero, Control.MousePosition.X, Control.MousePosition.Y );
        }
      }
      catch ( Exception )
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Ends the drag image and invalidates the form so it repaints, and any exception is ignored.
    /// </summary>
    private void EndDragImage()
    {
      try
      {
        DragHelper.ImageList_EndDrag();
        Invalidate();
      }
      catch ( Exception )
      {
      }
    }

    /// <summary>
    /// Reads the _dragImage set by BeginDragImage and, while it holds an image, moves the drag
    /// image to the current mouse position.
    /// </summary>
    private void EachViewQueryContinueDrag_EventHandler( object sender, QueryContinueDragEventArgs e )
    {
      if ( _dragImage.Images.Count > 0 )
      {
        Point point = Control.MousePosition;
        DragHelper.ImageList_DragMove( point.X, Control.MousePosition.Y );
      }
    }
    #endregion

    /// <summary>
    /// ファイルリストビューの初期化
    /// </summary>
    /// <param name="managedPathContext"></param>
    private void InitializeFileListViewControl( ManagedPathContext managedPathContext )
    {
      // The play, analyze and album art status columns are always added, and the track lookup
      // column only when the AMGEnabled setting is on.
      filelist.DataGridView.AddPlayStatusColumn();
      filelist.DataGridView.AddMusicSommelierAnalyzeStatusColumn();
      filelist.DataGridView.AddAlbumArtStatusColumn();
      if ( Settings.Default.AMGEnabled )
        filelist.DataGridView.AddTrackLookupStatusColumn();
      filelist.DataGridView.DataGridManagedPathContext = managedPathContext;
      filelist.DataGridView.MasterDataBase = _dbMaster;

      IntilaizeDisplayItemContextMenu();

      // Wires the Enter key, play-state header click and song category image callbacks to this
      // form.
      filelist.DataGridView.OnEnterKeyDown += new IxdavoDataGridView.EnterKeyDownEventHandler( fileListDataGridView_OnEnterKeyDown );
      filelist.DataGridView.PlayStateColumnHeaderClick += new EventHandler( fileListDataGridView_PlayStateColumnHeaderClick );
      filelist.DataGridView.GetSongCategotyImage = GetSongCategoryImage;

      // ステータスカラムの Show
      SetupShowStatusColumn();
    }

    /// <summary>
    /// ステータスカラムの表示
    /// ※開発用
    /// </summary>
    void SetupShowStatusColumn()
    {
      // Each listed name becomes a hidden text column bound to the field of the same name. The
      // same list is captured by the toggle and formatting handlers below, so editing it changes
      // all three together.
      IList<string> sCols = new string[]{ // 表示可能なカラムたち。ここを修正すれば増減する。
        "_AMG_TRK_STS", "_AMG_TRK_STS_SORT", "_AMG_TRK_ID",
        "_AMG_ART_STS", "_AMG_ART_ID",
        "_AMG_ALB_STS", "_AMG_ALB_ID",
        "_AMG_INF_TRK_STS", "_AMG_INF_TRK_NAM",
        "_AMG_INF_ART_STS", "_AMG_INF_ART_NAM",
        "_AMG_INF_ALB_STS", "_AMG_INF_ALB_NAM",
        "_ANA_F", "_SOM_X", "_SOM_Y", "_ZAP_S",
      };

      // カラム追加
      foreach ( string col in sCols )
      {
        DataGridViewColumn newCol = new DataGridViewTextBoxColumn();
        newCol.HeaderText = col;
        newCol.Visible = false;
        newCol.Name = col;
        newCol.DataPropertyName = col;
        filelist.DataGridView.Columns.Add(newCol);
      }

      this.pictureBoxZalnodorLogo.DoubleClick += new EventHandler((sender, arg)=> {
        MouseEventArgs e = arg as MouseEventArgs;
        // Plain EventArgs from a non-mouse double click fail the cast and are ignored.
        if (e == null)
          return;
        if (e.Button != MouseButtons.Middle)
          return;

        Keys mod = Control.ModifierKeys;
        Keys sht = Keys.Shift | Keys.Control;
        // Both Shift and Ctrl must be held, and extra modifiers such as Alt do not block the
        // toggle.
        if ((mod & sht) != sht)
          return;

        // カラムの表示切替
        foreach ( string col in sCols )
        {
          // Each column is flipped on its own, so the columns stay in step only because they all
          // start hidden.
          DataGridViewColumn target = filelist.DataGridView.Columns[col];
          target.Visible = !target.Visible;
        }
      });

      filelist.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler((sender, arg) =>
      {
        // Header cells report index -1 and are skipped, and the bounds check drops events for rows
        // or columns that are no longer there.
        if (arg.ColumnIndex < 0 || arg.RowIndex < 0)
          return;

        if (filelist.DataGridView.Columns.Count <= arg.ColumnIndex || 
          filelist.DataGridView.RowCount <= arg.RowIndex)
          return;

        DataGridViewColumn DGVC = filelist.DataGridView.Columns[arg.ColumnIndex];

        // Only the debug columns are rewritten, and every other column keeps its normal
        // formatting.
        if (!sCols.Contains(DGVC.Name))
          return;

        // DBNull, null and empty strings are shown as distinct markers so they can be told apart
        // on screen, while other values appear unchanged.
        if (arg.Value is DBNull)
        {
          arg.Value = "(DBNull)";
          return;
        }
        else if (arg.Value == null)
        {
          arg.Value = "(null)";
          return;
        }
        if (arg.Value is string)
        {
          string str = (string)arg.Value;
          if (str == string.Empty)
          {
            arg.Value = "(Empty)";
          }
        }
      });

    }

    /// <summary>
    /// Both boxes receive their "all" caption and the shared state image lookup. They also share
    /// the selection and drag handlers, which tell them apart with IsArtistListBox.
    /// </summary>
    private void InitializeArtistAlbumListBox()
    {
      filelist.ArtistListBox.Initialize( Resources.String_AllArtist, 0, GetAlbumArtistStateImage );
      filelist.ArtistListBox.ValidSelectedIndexChanged += artistAlbumListBox_SelectedIndexChanged;
      filelist.ArtistListBox.ItemDrag += artistAlbumListBox_ItemDrag;
      filelist.AlbumListBox.Initialize( Resources.String_AllAlbum, 0, GetAlbumArtistStateImage );
      filelist.AlbumListBox.ValidSelectedIndexChanged += artistAlbumListBox_SelectedIndexChanged;
      filelist.AlbumListBox.ItemDrag += artistAlbumListBox_ItemDrag;

      filelist.ArtistListBox.DrawItemImage = true;
      filelist.AlbumListBox.DrawItemImage = true;
    }

    /// <summary>
    /// The selected item texts become the filter names. An empty selection, or any selection that
    /// includes index 0, leaves the list empty, so selecting index 0 together with two artists
    /// gives the same filter as index 0 alone.
    /// </summary>
    void artistAlbumListBox_SelectedIndexChanged( object sender, EventArgs e )
    {
      IxdavoMultiSelectableListBox listbox = (IxdavoMultiSelectableListBox)sender;
      string[] sels = new string[ 0 ];
      if ( 0 < listbox.SelectedIndices.Count && !listbox.SelectedIndices.Contains( 0 ) )
      {
        sels = new string[ listbox.SelectedIndices.Count ];
        for ( int is_idx = 0; is_idx < sels.Length; is_idx++ )
        {
          int item_idx = listbox.SelectedIndices[ is_idx ];
          sels[ is_idx ] = ((IxdavoMultiSelectableListBoxItemData)listbox.Items[ item_idx ]).Text;
        }
      }
      if ( IsArtistListBox( listbox ) )
      {
        // Clearing before AddRange makes the new selection replace the names instead of adding to
        // them. The snapshot is refreshed before any view reads it.
        _songFilterParams.ArtistNames.Clear();
        _songFilterParams.ArtistNames.AddRange( sels );
        _songSnapshot.Refresh( _songFilterParams );
        RefreshFileListAndAlbumList();
      }
      else
      {
        // An album change refreshes only the file list and the all-selected flag, while an artist
        // change also refreshes the album list.
        _songFilterParams.AlbumNames.Clear();
        _songFilterParams.AlbumNames.AddRange( sels );
        _songSnapshot.Refresh( _songFilterParams );
        UpdateIsAllArtistAlbumSelected();
        RefreshFileListView();
      }
    }

    /// <summary>
    /// The target id and playlist name are set only in the listed display modes and otherwise stay
    /// 0 and empty. The payload carries one name, e.Name. The drag image is taken from the
    /// rectangle of SelectedIndex.
    /// </summary>
    void artistAlbumListBox_ItemDrag( object sender, IxdavoListBoxDragEventArgs e )
    {
      IxdavoMultiSelectableListBox listbox = (IxdavoMultiSelectableListBox)sender;

      DataObject draggingData = new DataObject();
      uint targetId = 0;
      string playlistName = string.Empty;

      switch ( filelist.DataGridView.DisplayMode )
      {
      case DISPLAY_MODE.LIBRARY_ALLSONGS:
      case DISPLAY_MODE.LIBRARY_PLAYLIST:
      case DISPLAY_MODE.TARGET_ALLSONGS:
      case DISPLAY_MODE.TARGET_PLAYLIST:
      case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
      case DISPLAY_MODE.TARGET_ALLVIDEOS:
        targetId = _songSelectParams.TargetDevice;
        playlistName = _songSelectParams.PlaylistName;
        break;
      }
      draggingData.SetData( DragDropDataFormats.TargetId, targetId );

      if ( IsArtistListBox( listbox ) )
      {
        var ddao = new DragDropDataArtistAlbum( targetId, playlistName );
        ddao.ArtistName = new string[] { e.Name };
        draggingData.SetData( DragDropDataFormats.ArtistName, ddao );
      }
      else
      {
        var ddao = new DragDropDataArtistAlbum( targetId, playlistName );
        ddao.AlbumName = new string[] { e.Name };
        draggingData.SetData( DragDropDataFormats.AlbumName, ddao );
      }

      // The drag starts only when the image drag began, and DoDragDrop blocks until the drop or
      // cancel, after which EndDragImage clears the image.
      if ( BeginDragImage( listbox, listbox.GetItemRectangle( listbox.SelectedIndex ) ) )
      {
        listbox.DoDragDrop( draggingData, DragDropEffects.Copy );
        EndDragImage();
      }
    }

    /// <summary>
    /// Compares by reference, so any other list box counts as the album list.
    /// </summary>
    private bool IsArtistListBox( IxdavoMultiSelectableListBox listbox )
    {
      if ( listbox == filelist.ArtistListBox )
        return true;
      return false;
    }

    /// <summary>
    /// Enables items by which list box has focus. Artist search needs exactly one artist, album
    /// search exactly one album, and slide show exactly one album on a non-video node. Song lookup
    /// is off for video nodes. With neither box focused only slide show is changed, and opening is
    /// cancelled when the focused box disallows context menus.
    /// </summary>
    void ContextMenu_ArtistAlbum_Opening_EventHandler( object sender, CancelEventArgs e )
    {
      IxdavoMultiSelectableListBox selListBox = null;
      contextMenu_ArtistAlbum_SlideShow.Enabled = false;
      if ( filelist.ArtistListBox.Focused )
      {
        selListBox = filelist.ArtistListBox;

        // Websearch Artist only one select.
        if ( selListBox.SelectedIndices.Count == 1 )
          contextMenu_ArtistAlbum_SearchArtist.Enabled = true;
        else
          contextMenu_ArtistAlbum_SearchArtist.Enabled = false;

        // Websearch Album No
        contextMenu_ArtistAlbum_SearchAlbum.Enabled = false;

        if ( nodeIsVideo( _selectedTargetNode ) )
        {
          contextMenu_ArtistAlbum_LookupSong.Enabled = false;
        }
        else
        {
          contextMenu_ArtistAlbum_LookupSong.Enabled = true;
        }
      }
      else if ( filelist.AlbumListBox.Focused )
      {
        selListBox = filelist.AlbumListBox;

        // Websearch Artist No
        contextMenu_ArtistAlbum_SearchArtist.Enabled = false;

        // Websearch Album only one select.
        if ( selListBox.SelectedIndices.Count == 1 )
        {
          contextMenu_ArtistAlbum_SearchAlbum.Enabled = true;
          if ( !nodeIsVideo( _selectedTargetNode ) )
          {
            contextMenu_ArtistAlbum_SlideShow.Enabled = true;
          }
        }
        else
        {
          contextMenu_ArtistAlbum_SearchAlbum.Enabled = false;
        }

        if ( nodeIsVideo( _selectedTargetNode ) )
        {
          contextMenu_ArtistAlbum_LookupSong.Enabled = false;
        }
        else
        {
          contextMenu_ArtistAlbum_LookupSong.Enabled = true;
        }
      }
      if ( selListBox != null && !selListBox.AllowContextMenu )
      {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Selecting all grid rows makes the property command cover every song currently listed for the
    /// artist or album filter.
    /// </summary>
    void ContextMenu_ArtistAlbum_Property_Click_EventHandler( object sender, EventArgs e )
    {
      filelist.DataGridView.SelectAll();
      mainMenu_EditMenu_Property_Click( sender, e );
    }

    /// <summary>
    /// Selects every grid row so the lookup runs on all songs currently listed.
    /// </summary>
    void contextMenu_ArtistAlbum_LookupSong_Click_EventHandler(object sender, EventArgs e)
    {
      filelist.DataGridView.SelectAll();
      fileListContext_LookupSong_Click( sender, e );
    }

    /// <summary>
    /// Maps the state number to an image name and searches the image list linearly for it. Null is
    /// returned for an unknown state, a name that is not found, or a missing image list.
    /// </summary>
    private Image GetAlbumArtistStateImage( int state )
    {
      Image stateImage = null;
      if ( imgaeListArtistAlbumList != null )
      {
        string stateName = string.Empty;
        switch ( (ListBoxAMGRequestState)state )
        {
        case ListBoxAMGRequestState.NotYet:
          stateName = "StateNotYet";
          break;
        case ListBoxAMGRequestState.LookingUp:
          stateName = "StateLookingUp";
          break;
        case ListBoxAMGRequestState.Finished:
          stateName = "StateFinished";
          break;
        case ListBoxAMGRequestState.NoData:
          stateName = "StateNoData";
          break;
        case ListBoxAMGRequestState.NoFinished:
          stateName = "StateNoFinished";
          break;
        }
        if ( !string.IsNullOrEmpty( stateName ) )
        {
          int length = imgaeListArtistAlbumList.Items.Count;
          for ( int i = 0; i < length; i++ )
          {
            if ( imgaeListArtistAlbumList.Items[i].Name == stateName )
            {
              stateImage = imgaeListArtistAlbumList.Items[i].IconImage;
              break;
            }
          }
        }
      }
      return stateImage;
    }
    #region La-Grande-Valise

    /// <summary>
    /// 与えられたテンプレートファイルを書き込みます。
    /// </summary>
    /// <param name="basePath"></param>
    /// <param name="deviceSetup"></param>
    public void WriteOnlyTargetDeviceConfigSetting( string basePath, ITargetDevice deviceSetup )
    {
      // Paths are joined with a backslash. The management folder is created when missing, and
      // File.Create replaces any existing config file with the serialized setup.
      string managementFolderPath = basePath + @"\" + TargetDeviceSettingDefines.ManagementFolderName;
      string targetDeviceconfigPath = managementFolderPath + @"\" + TargetDeviceSettingDefines.ConfigSettingFileName;

      if ( !Directory.Exists( managementFolderPath ) )
      {
        Directory.CreateDirectory( managementFolderPath );
      }
      System.Runtime.Serialization.IFormatter converter = new ConfigSettingsFormatter();
      using ( var stream = System.IO.File.Create( targetDeviceconfigPath ) )
      {
        converter.Serialize( stream, deviceSetup );
      }
    }

    /// <summary>
    /// 旧バージョンのターゲットに残った楽曲ファイルを削除します。
    /// </summary>
    /// <param name="basePath"></param>
    /// <returns></returns>
    private bool recoverV20Target( string basePath )
    {
      // The deletion runs in the wait form's Shown handler on the UI thread, calling DoEvents per
      // file to keep the form responsive. Closing the form ends ShowDialog, so the method returns
      // only after the scan finishes, and res is returned unchanged as true.
      bool res = true;
      WaitModalForm frm = new WaitModalForm();
      frm.Text = this.ProductName;
      frm.Label.Text = Resources.String_Message_Wait;
      frm.Shown += new EventHandler( ( sender, e ) =>
      {
        string musicRoot = Path.Combine( basePath, "MyMusic" );
        for ( int i = 0; i <= 255; i++ )
        {
          // The 256 folders are named with two lowercase hex digits, so 10 gives "0a" and 255
          // gives "ff".
          string subFolderName = i.ToString( "x2" );
          string subFolder = Path.Combine( musicRoot, subFolderName );
          if ( !Directory.Exists( subFolder ) )
            continue;

          foreach ( string filePath in Directory.GetFiles( subFolder ) )
          {
            Application.DoEvents();
            try
            {
              FileInfo info = new FileInfo( filePath );
              // Read-only files are kept, and IO, security or access errors skip only the current
              // file.
              if ( info.IsReadOnly )
                continue;

              // Lower-casing the extension lets ".MP3" match as well.
              string ext = info.Extension.ToLower();
              if ( ext == ".m4a" || ext == ".mp3" || ext == ".wav" || ext == ".wma" )
              {
                info.Delete();
              }
            }
            catch ( IOException )
            {
            }
            catch ( System.Security.SecurityException )
            {
            }
            catch ( UnauthorizedAccessException )
            {
            }
          }
        }
        frm.Close();
      } );
      frm.ShowDialog( this );
      return res;
    }
    #endregion

    #region crossfade check
    /// <summary>
    /// target のクロスフェード可能状態のチェックを行います。
    /// クロスフェード不可の場合は、Resetを行います。
    /// </summary>
    /// <returns></returns>
    private bool ComfirmCrossfadeSettings( uint targetId )
    {
      bool res = true;
      bool hasM4aSong = false;

      // 使えない Target かどうかをみる
      if ( !IsAvailableCrossfadeOnSelectedTarget() )
      {
        return true;
      }

      List<string> overPlaylist = new List<string>();
      List<string> emptyPlaylist = new List<string>();
      using ( DataView plAtts = new DataView() )
      {
        plAtts.Table = _dbMaster.GetPlaylistAttTable();
        // The filter picks this target's crossfade fading-state rows, and the enums are cast to
        // int to form the expression.
        plAtts.RowFilter = string.Format( "TARGET_ID={0} and ATT_ID={1} and ATT_SUB_ID={2}", (int)targetId, (int)PlaylistAttributeType.CROSSFADE, (int)PlaylistCrossfadeAttributeType.FADING_STATE );
        if ( plAtts.Count > 0 )
        {
          for ( int i = 0; i < plAtts.Count; i++ )
          {
            DataRow row = plAtts[ i ].Row;
            // Any INT_VALUE1 above zero counts as fading on.
            bool fadingState = (int)row[ "INT_VALUE1" ] > 0 ? true : false;
            if ( fadingState )
            {
              // playlist single attribute.
              string plId = (string)row[ "PLAYLIST_ID" ];
              // Songs are read by playlist name, which is looked up from the id in the attribute
              // row.
              string plName = _dbMaster.GetPlaylistName( targetId, plId );

              // プレイリスト内の各楽曲の長さも確認する
              var songs = _dbMaster.ReadPlaylistSong( targetId, plName );
              int length = 0;
              if ( songs.Count > 0 )
              {
                foreach ( string songId in songs )
                {
                  var song = _dbMaster.FindSongByID( targetId, songId );
                  length += song.DURATION;

                  // M4Aならば
                  if(song.ENC_TYPE.ToUpper() == "M4A")
                  {
                    hasM4aSong = true;
                  }
                }
              }
              else
              {
                emptyPlaylist.Add( plName );
              }

              // 80分 = 4800秒のチェック
              if ( length > 80 * 60 )
              {
                overPlaylist.Add( plId );
              }
            }
          }
        }
      }

      // On Yes only over-length playlists have fading reset, and playlists with M4A songs keep it.
      // Any other answer returns false.
      if ( overPlaylist.Count > 0 || ( hasM4aSong && !IsQuickTimeAvailable ) )
      {
        ConfirmSyncContinueForm form = new ConfirmSyncContinueForm();
        try
        {
          DialogResult dr = form.ShowDialog();
          if ( dr == DialogResult.Yes )
          {
            res = true;
            foreach ( string plId in overPlaylist )
            {
              // リセット
              PlaylistAttTableInfo fading = _dbMaster.GetPlaylistTableInfo( targetId, plId, (int)PlaylistAttributeType.CROSSFADE, (int)PlaylistCrossfadeAttributeType.FADING_STATE );
              // Only INT_VALUE1 is changed to 0, and every other stored value is written back as
              // read.
              fading.INT_VALUE1 = 0;
              _dbMaster.SetPlaylistAtt( targetId, plId, (int)PlaylistAttributeType.CROSSFADE, (int)PlaylistCrossfadeAttributeType.FADING_STATE, fading.IntValues, fading.StrValues );
            }
          }
          else
          {
            res = false;
          }
        }
        finally
        {
          // The form is disposed even when ShowDialog throws.
          if ( form != null )
            form.Dispose();
        }
      }
      return res;
    }
#endregion crossfade check
  }
}
