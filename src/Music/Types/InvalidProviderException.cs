/*
 * Exception whose message is a fixed prefix followed by the given provider name.
 */
using System;

namespace Zalnodor.Music.Types
{
    public class InvalidProviderException : Exception
    {
        public InvalidProviderException(string providerName) : 
            base("Invalid Provider. provider=" + providerName)
        {}
    }
}
