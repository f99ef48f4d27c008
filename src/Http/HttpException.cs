/*
 * Exception that carries only a message, which is passed unchanged to Exception.
 */
using System;

namespace Http
{
	public class HttpException : Exception {
		public HttpException (string message) : base(message) {
		}
	}
}
