using System;
using System.Globalization;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Converters
{
    /// <summary>
    /// A score (float, double, decimal, or a number held in a string such as PunteoTotal) shown
    /// with at most two decimals.
    /// </summary>
    public class PuntuacionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            try
            {
                return System.Convert.ToDecimal(value, CultureInfo.CurrentCulture).ToString("0.##", CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
