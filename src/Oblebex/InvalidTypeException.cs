/*
 * An exception type with the four usual constructors, each passing its arguments to the matching
 * System.Exception constructor, including the serialization one.
 */
using System;

namespace Oblebex
{
	public class InvalidTypeException : Exception { 
		public InvalidTypeException() : base() { }
		public InvalidTypeException(string message) : base(message) { }
		public InvalidTypeException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base( info, context ) { }
		public InvalidTypeException(string message, Exception innerException) : base(message, innerException) { }
	}
}
