/*
 * Converts an int to a float for a binding and rounds back to an int.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class IntToFloatConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		int val = (int)value;
		return (float)val;
	}
	
	public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		float val = (float)value;
		// Math.Round sends halves to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
		return (int)Math.Round(val);
	}
}
