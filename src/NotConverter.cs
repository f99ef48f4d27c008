/*
 * Negates a bool in both directions, so a two-way binding through it stores the inverse of what
 * the view shows.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
public class NotConverter : MvxValueConverter<bool, bool>
{
	protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
	{
		return !value;
	}
	
	protected override bool ConvertBack(bool value, Type targetType, object parameter, CultureInfo culture)
	{
		return !value;
	}
}
