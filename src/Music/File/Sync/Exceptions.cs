/*
 * Exception types the sync process raises: one for a full disk that keeps two numbers alongside
 * the failing exception, one for user cancellation, and one that halts work with a resource-based
 * write-error message while keeping the cause.
 */
using System;

using Zalnodor.Music.File;

namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// ディスクの空き容量が不足して書き込めなかったときに発生します。
    /// </summary>
    public class DiskFullException : System.ApplicationException
    {
        public readonly long Count;
        public readonly long Size;
        /// <summary>
        /// The message is read from innerException, so innerException must not be null.
        /// </summary>
        public DiskFullException( long count, long size, Exception innerException )
            : base( innerException.Message, innerException )
        {
            Count = count;
            Size = size;
        }
    }
    /// <summary>
    /// ユーザーのキャンセル操作がありました。
    /// </summary>
    public class UserCancelException : System.ApplicationException
    {
        public UserCancelException()
        {
        }
    }
    /// <summary>
    /// なんらかのエラーがあったので、続行が不可能になった。
    /// </summary>
    public class ErrorStopException : System.ApplicationException
    {
        public ErrorStopException( Exception innerException )
            : base( Zalnodor.Properties.Resources.String_SyncProc_WriteError ,innerException )
        {
        }
    }
}
