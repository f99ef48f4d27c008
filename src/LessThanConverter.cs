/*
 * Yields true when the bound value compares below the parameter, so 2 against 3 gives true; a null
 * value gives false.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class LessThanConverter : MvxValueConverter<IComparable, bool>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return value != null && value.CompareTo(parameter) < 0;
	}
}
