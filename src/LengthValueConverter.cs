/*
 * Yields the length of a bound string, and 0 for null, the empty string or any value that is not a
 * string.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class LengthValueConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string str = value as string;
		if (string.IsNullOrEmpty(str))
			return 0;
		return str.Length;
	}
}
