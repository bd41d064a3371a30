/*
 * Exception named for service errors, with standard constructors that forward the message and
 * inner exception to Exception.
 */
using System;

namespace SistemaDeFarmaciasAPI.Exceptions
{
    public class ServicesException : Exception
    {
        public ServicesException() { }
        public ServicesException(string message) : base(message) { }
        public ServicesException(string message, Exception inner) : base(message, inner) { }
    }
}
