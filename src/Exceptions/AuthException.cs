/*
 * Exception type named for auth errors, with the usual three constructors; the two-argument one
 * keeps the inner cause.
 */
using System;

namespace SistemaDeFarmaciasAPI.Exceptions
{
    public class AuthException : Exception
    {
        public AuthException() { }
        public AuthException(string message) : base(message) { }
        public AuthException(string message, Exception inner) : base(message, inner) { }
    }
}
