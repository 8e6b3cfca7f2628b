/*
 * Exception type that the serial device code throws for port and I/O failures.
 */
using System;

namespace JSD100MALib.Model
{
	public class JSDIOException : Exception
	{
		public JSDIOException() {}
		public JSDIOException(string message) : base(message) {}
		public JSDIOException(string message, Exception innerException) : base(message, innerException) { }
	}
}
