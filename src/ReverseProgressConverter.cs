/*
 * Maps a progress fraction to its complement in both directions, so 0.25 becomes 0.75 and
 * converting back gives 0.25 again.
 */
using Cirrious.CrossCore.Converters;
using System;
using System.Globalization;

public class ReverseProgressConverter : MvxValueConverter<float, float>
{
    protected override float Convert(float value, Type targetType, object parameter, CultureInfo culture)
    {
        return 1f - value;
    }

    protected override float ConvertBack(float value, Type targetType, object parameter, CultureInfo culture)
    {
        return 1f - value;
    }
}
