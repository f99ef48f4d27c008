/*
 * Yields true when the bound value compares equal to the binding parameter; a null value matches
 * only a null parameter.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class EqualToConverter : MvxValueConverter<IComparable, bool>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null)
			return parameter == null;
		return value.CompareTo(parameter) == 0;
	}
}
