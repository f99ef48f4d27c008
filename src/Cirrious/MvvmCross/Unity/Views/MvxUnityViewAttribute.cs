/*
 * Class attribute that holds one URL string, set when declared and read-only afterwards.
 */
using System;

namespace Cirrious.MvvmCross.Unity.Views
{
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = false)]
	public class MvxUnityViewAttribute : Attribute
	{
		public MvxUnityViewAttribute(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }
	}
}
