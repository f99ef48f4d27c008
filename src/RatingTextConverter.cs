/*
 * Turns an integer rating into a string of marker tokens, one per slot up to the maximum: a filled
 * token for each slot below the rating and an empty token for the rest.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

public class RatingTextConverter : MvxValueConverter {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        int rating = (int)value;
        string result = string.Empty;
        // With no parameter there are 5 slots. For example, rating 3 with 5 slots gives three
        // "[rating]" tokens followed by two "[rating_none]" tokens.
        int max = parameter == null ? 5 : (int)parameter;
        for (int i = 0; i < max; i++) {
            if (rating > i)
                result += "[rating]";
            else
                result += "[rating_none]";
        }
        return result;
    }
}
