/*
 * Creates FileDownloader subtypes through their parameterless constructor and sets the URL plus
 * either an output path or an output stream; no download starts here. The generic overloads let
 * the caller pick the subtype, and the flag overload picks one for them.
 */
using System.IO;

namespace EvdaFen.Net.FileDownloader
{
	public static class FileDownloaderFactory
	{
		public static TFileDownloader Create<TFileDownloader>(string Url, string OutputPath) where TFileDownloader : FileDownloader, new()
		{
			TFileDownloader fileDownloader = new TFileDownloader()
			{
				Url = Url,
				OutputPath = OutputPath
			};
			
			return fileDownloader;
		}
		
		public static TFileDownloader Create<TFileDownloader>(string Url, Stream OutputStream) where TFileDownloader : FileDownloader, new()
		{
			TFileDownloader fileDownloader = new TFileDownloader()
			{
				Url = Url,
				OutputStream = OutputStream
			};
			
			return fileDownloader;
		}
		
		
		public static FileDownloader Create(string Url, string OutputPath, bool AllowWWW = false)
		{
			FileDownloader fileDownloader;
			
			// False, the default, gives an HTTPRequestFileDownloader; true gives a
			// WWWFileDownloader.
			if(AllowWWW)
			{
				fileDownloader = Create<WWWFileDownloader>(Url, OutputPath);
			}
			else
			{
				fileDownloader = Create<HTTPRequestFileDownloader>(Url, OutputPath);
			}
			
			return fileDownloader;
		}
	}
}
