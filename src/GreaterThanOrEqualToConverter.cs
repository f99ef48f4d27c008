/*
 * Yields true when the bound value compares at or above the parameter, so 3 against 3 gives true;
 * a null value gives false.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class GreaterThanOrEqualToConverter : MvxValueConverter<IComparable, bool>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return value != null && value.CompareTo(parameter) >= 0;
	}
}
