/*
 * Not-found exception whose constructors only pass their message and inner exception to the base
 * Exception.
 */
using System;

namespace SistemaDeFarmaciasAPI.Exceptions
{
    public class NotFoundException : Exception
    {
        public NotFoundException() { }
      public NotFoundException(string message) : base(message) { }
      public NotFoundException(string message, Exception inner) : base(message, inner) { }
    }
}
