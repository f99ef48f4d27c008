/*
 * Formats the value with the parameter as the format string, using a clone of the current culture
 * whose group separator is a space, so "{0:N0}" renders 1234567 as "1 234 567".
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Globalization;


public class StringFormatValueConverter : MvxValueConverter
{
	#region implemented abstract members of MvxValueConverter

	public override object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		var currentCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone ();
		currentCulture.NumberFormat.NumberGroupSeparator = " ";
		return string.Format (currentCulture, (string)parameter, value);
	}

	#endregion
}
