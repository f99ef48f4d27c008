using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;
/// <summary>
/// Visibility of an object shown by its active state: true shows it, false hides it.
/// </summary>
public class BoolToVisibilityConverter : MvxValueConverter<bool, bool>
{
	protected override bool Convert(bool value, Type targetType, object parameter, CultureInfo culture)
	{
		return value;
	}
}
