using System;
using System.Globalization;
using Xamarin.Forms;

namespace BRARITOR.Syvelix.App.Converters
{
    /// <summary>
    /// An hour of the day with a fraction, as Agenda.HoraInicio and HoraFin hold it, shown as a
    /// time: 13.5 shows "13:30". Nothing shows for null.
    /// </summary>
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "";
            var hours = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return TimeSpan.FromMinutes(Math.Round(hours * 60)).ToString(@"hh\:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
