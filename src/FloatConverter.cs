/*
 * Two-way converter between a float and its text, formatting and parsing with the current UI
 * culture rather than the culture argument.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class FloatConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return ((float)value).ToString(CultureInfo.CurrentUICulture);
	}
	
	public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string str = (string)value;
		// Throws FormatException on text that is not a number in that culture.
		return float.Parse(str, CultureInfo.CurrentUICulture);
	}
}
