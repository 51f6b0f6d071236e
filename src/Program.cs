/*
 * Starts the application as a single instance, using a named mutex keyed on the product name. The
 * first instance hosts a QuickTime ActiveX control once in a hidden form, starts QTThread, runs
 * MainFrameForm, and on the way out stops the form's worker threads, terminates QTThread and
 * releases the mutex. A later instance brings the earlier instance's window to the front and
 * exits.
 */
using Zalnodor.Win32;
using AxQTOControlLib;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Zalnodor
{
  static class Program
  {
    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    /// //1227_マルチインスタンス防止
    private static Mutex mutexObject;
    [STAThread]
    static void Main()
    {
      Zalnodor.Utility.ExceptionLog.FilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\kme_exception_log.txt";

      //1227_マルチインスタンス防止
      mutexObject = CreateMutexObject();
      // A null mutex means constructing it threw and the message was already shown.
      if (mutexObject == null)
        return;
      AxQTControl QuickTimeInit;
      ThreadExceptionEventHandler myHandler;
      // Timeout 0 makes this a non-blocking test; false means another process already owns the
      // mutex.
      if (mutexObject.WaitOne(0, false))
      {

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        // QuickTimeコントロールを初期化
        try
        {
          // This zero-size, borderless form hides itself when its handle is created and closes on
          // Load. ShowDialog therefore returns as soon as the QuickTime control has been created.
          Form initFrm = new Form();

          initFrm.Width = 0;
          initFrm.Height = 0;
          initFrm.ShowInTaskbar = false;
          initFrm.ControlBox = false;
          initFrm.MaximizeBox = initFrm.MinimizeBox = false;
          initFrm.FormBorderStyle = FormBorderStyle.None;

          QuickTimeInit = new AxQTControl();
          initFrm.Controls.Add(QuickTimeInit);
          initFrm.HandleCreated += delegate { initFrm.Visible = false; };
          initFrm.Load += delegate { initFrm.Close(); };

          myHandler = delegate(object sndr, ThreadExceptionEventArgs arg)
          {
            Zalnodor.Utility.ExceptionLog.Write(arg.Exception, "QuickTime Init Error.");
          };
          // This handler logs exceptions raised during that short modal loop only, and is always
          // detached afterwards.
          Application.ThreadException += myHandler;

          try
          {
            initFrm.ShowDialog();
          }
          finally
          {
            Application.ThreadException -= myHandler;
          }
        }
        catch (System.Runtime.InteropServices.COMException)
        {
        }

        Zalnodor.Music.File.QTThread.Initialize();

        // form is declared outside the try so that the finally block can stop its worker threads
        // even when Application.Run throws.
        MainFrameForm form = null;
        try
        {
          form = new MainFrameForm();
          Application.Run(form);
        }
        catch (Exception ex)
        {
          Zalnodor.Utility.ExceptionLog.Write(ex, "Exception Exit");

          StringWriter sw = new StringWriter();
          sw.Write(Properties.Resources.String_Message_ErrorHasOccurred);
          sw.WriteLine(Properties.Resources.String_Message_ApplicationWillBeTerminated);
          sw.WriteLine();
          sw.WriteLine(ex.Message);
          sw.Flush();

          string message = sw.ToString();

          MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          // The nested finally releases the mutex even if stopping threads or terminating QTThread
          // throws.
          try
          {
            if (form != null)
            {
              form.StopWorkerThreads();
            }

            Zalnodor.Music.File.QTThread.Terminate();
          }
          finally
          {
            mutexObject.ReleaseMutex();
          }
        }
      }
      else
      {
        try
        {
          Process previousProcess = GetPreviousProcess();
          // The earlier window is woken only when it was found and has a main window handle.
          if (previousProcess != null && previousProcess.MainWindowHandle != IntPtr.Zero)
            WakeupAlreadyStartedWindow(previousProcess.MainWindowHandle);
        }
        finally
        {
          // This instance never owned the mutex, so it only closes its handle.
          mutexObject.Close();
        }
      }
    }

    //1227_マルチインスタンス防止
    /// <summary>
    /// 相互排除用のMutexオブジェクトを作成する
    /// </summary>
    /// <returns></returns>
    public static Mutex CreateMutexObject()
    {
      Mutex m = null;
      try
      {
        // Because initiallyOwned is false, ownership is taken later by WaitOne.
        m = new Mutex(false, Application.ProductName);
      }
      catch (ApplicationException aex)
      {
        MessageBox.Show(aex.Message, Application.ProductName);
      }
      return m;
    }


    /// <summary>
    /// 以前起動された場合、そのプロセスを取得する
    /// </summary>
    /// <returns></returns>
    public static Process GetPreviousProcess()
    {
      Process current = Process.GetCurrentProcess();

      // 自分と同じ名前のプロセスを取得する。
      Process[] processes = Process.GetProcessesByName(current.ProcessName);

      // 自身と同じ絶対パスで実行されているかチェックする。
      // 違うパスならその候補から外す。
      foreach (Process process in processes)
      {
        // The first other process with the same name, a main window and the same executable path
        // (compared case-insensitively) is returned.
        if (process.Id != current.Id
          && process.MainWindowHandle != IntPtr.Zero
          && String.Compare(process.MainModule.FileName, current.MainModule.FileName, true) == 0)
        {
          return process;
        }
      }

      return null;
    }

    //1227_マルチインスタンス防止
    public static void WakeupAlreadyStartedWindow(IntPtr hWnd)
    {
      // アプリケーション復元
      if (Win32API.IsIconic(hWnd)) Win32API.ShowWindowAsync(hWnd, Win32API.SW_RESTORE);

      // 最前面に移動
      Win32API.SetForegroundWindow(hWnd);
    }
  }
}
