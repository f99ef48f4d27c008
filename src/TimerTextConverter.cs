/*
 * Formats a number of seconds as compact "h", "m" and "s" text, stopping after the first unit
 * shown when the parameter is null, 0 or 1. With 1, the shown unit rounds up: 5400 s gives "2h".
 * With 2, later units are added: 3725 s gives "1h2m5s". An input of zero gives "0s".
 */
using System;
using System.Globalization;
using System.Text;
using Cirrious.CrossCore.Converters;

public class TimerTextConverter : MvxValueConverter {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
        TimeSpan timeSpan = TimeSpan.FromSeconds(System.Convert.ToDouble(value));
        int paramStartIndex = 0;
        int parameterLength = (parameter == null ? 0 : (int)parameter);

        StringBuilder builder = new StringBuilder();
        if (paramStartIndex > 0 && paramStartIndex <= parameterLength || paramStartIndex == 0 && timeSpan.TotalHours >= 1) {
            int hours = (int)timeSpan.TotalHours;
            // Rounds the hours up when at least 30 minutes remain, but only when a single unit is
            // requested.
            if (parameterLength == 1 && timeSpan.Minutes >= 30)
                hours += 1;
            builder.AppendFormat("{0}h", hours);
            if (parameterLength <= 1)
                return builder.ToString();
            paramStartIndex++;
        }

        // Minutes are the 0–59 component, not the total. Once hours were printed and the parameter
        // is above 1, minutes are added even when zero, so 3600 s gives "1h0m".
        if (paramStartIndex > 0 && paramStartIndex <= parameterLength || paramStartIndex == 0 && timeSpan.Minutes > 0) {
            int minutes = timeSpan.Minutes;
            if (parameterLength == 1 && timeSpan.Seconds > 0)
                minutes += 1;
            builder.AppendFormat("{0}m", minutes);
            if (parameterLength <= 1)
                return builder.ToString();
            paramStartIndex++;
        }

        // Seconds are added only when non-zero, so 125 s with parameter 2 gives "2m5s".
        if ((paramStartIndex > 0 && paramStartIndex <= parameterLength && timeSpan.Seconds > 0) || (paramStartIndex == 0 && timeSpan.Seconds > 0)) {
            builder.AppendFormat("{0}s", timeSpan.Seconds);
            if (parameterLength > 0)
                paramStartIndex++;
            return builder.ToString();
        }

        if (builder.Length == 0)
            return "0s";
        
        return builder.ToString();
    }

    
}
