/*
 * Converts between an enum value and its name, taking the enum Type as the binding parameter.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class StringToEnumConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The "g" format gives the member name when one matches, otherwise the number.
		string result = Enum.Format((Type)parameter, value, "g");
		return result;
	}
	
	public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Enum.Parse is case-sensitive here and throws if the text is neither a member name nor a
		// number.
		object result = Enum.Parse((Type)parameter, (string)value);
		return result;
	}
}
