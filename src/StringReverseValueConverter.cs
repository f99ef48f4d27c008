/*
 * Reverses a string one UTF-16 char at a time, so "abc" becomes "cba"; null, empty or non-string
 * values give an empty string.
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Linq;


public class StringReverseValueConverter : MvxValueConverter
{
	#region implemented abstract members of MvxValueConverter

	public override object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var s = value as string;
		if (string.IsNullOrEmpty (s))
			return string.Empty;
		return new string (s.ToCharArray ().Reverse ().ToArray());
	}

	#endregion
}
