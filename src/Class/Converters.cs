using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Belvotix.Mobile.Class
{
    /// <summary>
    /// Shows a bound value with Persian digits.
    /// </summary>
    public class NumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return pubClass.En2Fa(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a comma separated service list one item a line.
    /// </summary>
    public class TextBrakeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Join(Environment.NewLine, System.Convert.ToString(value).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// An order's rating, 0 (not rated) to 5, as the name of its rating image.
    /// </summary>
    public class RatingLogConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "rate" + System.Convert.ToInt32(value) + ".png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the rating image only for the orders whose IsShowRate is true.
    /// </summary>
    public class ShowRatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool show && show;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
