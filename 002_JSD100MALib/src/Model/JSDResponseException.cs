/*
 * An exception subclass with no members of its own. Each constructor hands its arguments straight
 * to Exception.
 */
using System;

namespace JSD100MALib.Model
{
    public class JSDResponseException : Exception
    {
        public JSDResponseException() : base()
        {
        }
        public JSDResponseException(string message) : base(message)
        {
        }
        public JSDResponseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
