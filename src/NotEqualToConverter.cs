/*
 * True when the value does not compare equal to the parameter; a null value counts as unequal to
 * any non-null parameter.
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Globalization;

public class NotEqualToConverter : MvxValueConverter<IComparable, Boolean>
{
	protected override bool Convert(IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return (value == null)
			? (parameter != null)
			: (value.CompareTo(parameter) != 0);
	}
}
