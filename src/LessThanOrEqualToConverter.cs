/*
 * Yields true when the bound value compares at or below the parameter, so 3 against 3 gives true;
 * a null value gives false.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class LessThanOrEqualToConverter : MvxValueConverter<IComparable, bool>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return value != null && value.CompareTo(parameter) <= 0;
	}
}
