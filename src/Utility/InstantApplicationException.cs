/*
 * T is not used inside the class. Each type argument yields a separate exception type, so catch
 * clauses can tell them apart.
 */
using System;

namespace Zalnodor.Utility
{
    public class InstantApplicationException<T> : ApplicationException
    {
        public InstantApplicationException()
            : base()
        { }

        public InstantApplicationException( String message )
            : base( message )
        { }

        public InstantApplicationException( String message, Exception exception )
            : base( message, exception )
        { }
    }
}
