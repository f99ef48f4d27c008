/*
 * Yields true only when the bound value is null.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class IsNullConverter : MvxValueConverter
{
	public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value == null;
	}
}
