/*
 * Wraps an exception under a fixed message but reports the inner message and stack trace.
 */
using System;

public class StateException : Exception
{
	public StateException(Exception OGException):base("State exception", OGException) {
	}

	public override string StackTrace {
		get { return InnerException.StackTrace; }
	}

	public override string Message {
		get { return InnerException.Message; }
	}
}
