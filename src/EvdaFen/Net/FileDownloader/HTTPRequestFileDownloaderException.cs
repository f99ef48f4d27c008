/*
 * Exception type named for HTTPRequestFileDownloader errors; its three constructors pass the
 * message and inner exception straight to Exception, and it adds no fields.
 */
using System;
using System.Net.Cache;

namespace EvdaFen.Net.FileDownloader
{
	public class HTTPRequestFileDownloaderException : Exception
	{
		public HTTPRequestFileDownloaderException() : base()
		{
			
		}
		
		public HTTPRequestFileDownloaderException(string Message) : base(Message)
		{
			
		}
		
		public HTTPRequestFileDownloaderException(string Message, Exception InnerException) : base(Message, InnerException)
		{
			
		}
		
	}
}
