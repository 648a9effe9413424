using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Converters
{
    /// <summary>
    /// The number of a position's identifier, shown under "Toldo": "Toldo 7" shows "7". An
    /// identifier without digits shows as it is.
    /// </summary>
    public class ToldoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var identificador = value as string;
            if (identificador == null)
                return "";
            var digits = new string(identificador.Where(char.IsDigit).ToArray());
            return digits.Length > 0 ? digits : identificador;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
