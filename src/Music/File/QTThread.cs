/*
 * Starts and stops QuickTime (QTML) for the whole application through QTMLWrapper. Terminate
 * checks Initialized first, so calling it when startup never ran or failed does nothing.
 */
using Zalnodor.Music.File.QTML;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// アプリケーション全体の QuickTime (QTML) の初期化と終了
    /// </summary>
    public static class QTThread
    {
        public static void Initialize()
        {
            QTMLWrapper.InitializeQuickTime();
        }

        public static void Terminate()
        {
            if (QTMLWrapper.Initialized)
            {
                QTMLWrapper.TerminateQuickTime();
            }
        }
    }
}
