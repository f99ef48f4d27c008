/*
 * Two-way converter between an int and its text in the current UI culture; ConvertBack throws on
 * text that is not a whole number within int range.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class IntConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return ((int)value).ToString(CultureInfo.CurrentUICulture);
	}
	
	public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		string str = (string)value;
		return int.Parse(str, CultureInfo.CurrentUICulture);
	}
}
