namespace Agilent.Aria.SQLServerInstallWrapper
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Represents the boolean to visibility converter.
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert.
        /// </summary>
        /// <param name="value">value.</param>
        /// <param name="targetType">targetType.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">culture.</param>
        /// <returns>Visibility.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var p = parameter as string;
            // value must be a bool or the cast throws. The parameter may be "Hidden", or
            // '|'-separated flags such as "Inverse|Hidden"; anything else gives the default of
            // Visible or Collapsed.
            var isVisible = (bool)value;

            // 2 alternatives: Visibility.Hidden or Visibility.Collapsed
            if (!string.IsNullOrEmpty(p))
            {
                // An exact "Hidden" only swaps Collapsed for Hidden; "Hidden" without "Inverse"
                // inside a '|' list falls through to Collapsed.
                if (p == "Hidden")
                {
                    return isVisible ? Visibility.Visible : Visibility.Hidden;
                }

                // possibly more parameters passed - return value is same as before
                var pars = p.Split('|');
                if (pars.Contains("Inverse"))
                {
                    if (pars.Contains("Hidden"))
                    {
                        return isVisible ? Visibility.Hidden : Visibility.Visible;
                    }

                    return isVisible ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// ConvertBack.
        /// </summary>
        /// <param name="value">value.</param>
        /// <param name="targetType">targetType.</param>
        /// <param name="parameter">parameter.</param>
        /// <param name="culture">culture.</param>
        /// <returns>not implemented exception.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way, or writing back throws.
            throw new NotImplementedException();
        }
    }
}
