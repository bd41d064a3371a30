/*
 * Exception named for ClaveUnica errors, with empty, message-only and message-with-inner-exception
 * constructors.
 */
using System;

namespace SistemaDeFarmaciasAPI.Exceptions
{
    public class ClaveUnicaException : Exception
    {
        public ClaveUnicaException() { }
        public ClaveUnicaException(string message) : base(message) { }
        public ClaveUnicaException(string message, Exception inner) : base(message, inner) { }
    }
}
