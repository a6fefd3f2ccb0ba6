using Xamarin.Forms;

namespace Belvotix.Mobile
{
    /// <summary>
    /// An Editor with a rounded border; the platform renderer draws the border from these values.
    /// </summary>
    public class RoundedEditor : Editor
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedEditor), Color.Gray);

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(int), typeof(RoundedEditor), 1);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public int BorderSize
        {
            get { return (int)GetValue(BorderSizeProperty); }
            set { SetValue(BorderSizeProperty, value); }
        }
    }
}
