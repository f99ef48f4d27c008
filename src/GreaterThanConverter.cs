/*
 * Yields true when the bound value compares above the parameter, so 5 against 3 gives true; a null
 * value gives false.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class GreaterThanConverter : MvxValueConverter<IComparable, bool>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return value != null && value.CompareTo(parameter) > 0;
	}
}
