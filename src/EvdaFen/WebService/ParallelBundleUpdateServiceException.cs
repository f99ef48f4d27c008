/*
 * Exception that carries only a message string.
 */
using System;

namespace EvdaFen.WebService
{
	public class ParallelBundleUpdateServiceException : Exception
	{
		public ParallelBundleUpdateServiceException(string message)
			:base(message)
		{

		}
	}
}
