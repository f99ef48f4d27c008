/*
 * Exception type named for WWWFileDownloader errors; its three constructors only forward the
 * message and inner exception to Exception.
 */
using System;
using System.Net.Cache;

namespace EvdaFen.Net.FileDownloader
{
	public class WWWFileDownloaderException : Exception
	{
		public WWWFileDownloaderException() : base()
		{
			
		}
		
		public WWWFileDownloaderException(string Message) : base(Message)
		{
			
		}
		
		public WWWFileDownloaderException(string Message, Exception InnerException) : base(Message, InnerException)
		{
			
		}
		
	}
}
