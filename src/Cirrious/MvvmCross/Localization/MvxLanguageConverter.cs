/*
 * Converts a bound language binder into localized text, using the converter parameter as the
 * lookup key.
 */
using System;
using System.Globalization;
using Cirrious.CrossCore.Converters;

namespace Cirrious.MvvmCross.Localization
{
	public class MvxLanguageConverter : MvxValueConverter
	{
		public MvxLanguageConverter ()
		{
		}

		public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			var binder = value as IMvxLanguageBinder;
			// A value that is not a language binder, or a missing parameter, gives null instead of
			// throwing.
			if (binder == null) {
				return null;
			}
			if (parameter == null) {
				return null;
			}
			return binder.GetText (parameter.ToString ());
		}
	}
}
