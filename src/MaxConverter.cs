/*
 * Returns the larger of value and parameter: 3 against 5 gives 5 converted to the value's type,
 * and a null value yields the parameter.
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Globalization;

public class MaxConverter : MvxValueConverter<IComparable, object>
{
	protected override object Convert (IComparable value, Type targetType, object parameter, CultureInfo culture)
	{
		return (value == null)
			? parameter
			: (value.CompareTo (parameter) <= 0)
				? System.Convert.ChangeType (parameter, value.GetType ())
				: value;
	}
}
