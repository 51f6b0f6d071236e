/*
 * Defines two exceptions for playback: PlayerException, whose Reason stays UNKNOWN_ERROR unless
 * the reason constructor is used, and FatalException, which carries an ExceptionSource and an
 * integer error code from that source.
 */
using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Player全般でスローする例外クラス.
    /// </summary>
    public class PlayerException : ApplicationException
    {
        /// <summary>
        /// 例外の原因の種別.
        /// </summary>
        public enum Reason
        {
            LIB_IMPORT_ERROR,
            OPERATION_ERROR,
            STATUS_ERROR,
            /// <summary>
            /// Set to -1 explicitly, so the other members keep 0, 1 and 2.
            /// </summary>
            UNKNOWN_ERROR = -1,
        }

        public Reason ErrorReason
        {
            get { return _errorReason; }
        }

        private Reason _errorReason = Reason.UNKNOWN_ERROR;

        public PlayerException(string message) : base(message)
        {}

        public PlayerException(string message, Reason reason) : base(message)
        {
            _errorReason = reason;
        }
        
        /// <summary>
        /// The inner-exception constructor leaves the reason at UNKNOWN_ERROR.
        /// </summary>
        public PlayerException(string message, Exception e) : base(message, e)
        {}
    }

    public class FatalException : Exception
    {
        public enum ExceptionSource
        {
            XAudio2
        };

		private ExceptionSource _type;
        private int _error;
		public FatalException(string message, ExceptionSource type, int error) : base(message)
		{
            _type = type;
            _error = error;
		}

        public ExceptionSource Type
        {
            get { return _type; }
        }

        public int ErrorCode
        {
            get { return _error; }
        }
    }
}
