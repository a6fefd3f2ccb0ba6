using Xamarin.Forms;

namespace Belvotix.Mobile
{
    /// <summary>
    /// An Entry with a rounded border; the platform renderer draws the border from these values.
    /// </summary>
    public class RoundedEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundedEntry), Color.Gray);

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(int), typeof(RoundedEntry), 1);

        public static readonly BindableProperty BackColorProperty =
            BindableProperty.Create(nameof(BackColor), typeof(Color), typeof(RoundedEntry), Color.Transparent);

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

        public Color BackColor
        {
            get { return (Color)GetValue(BackColorProperty); }
            set { SetValue(BackColorProperty, value); }
        }
    }

    /// <summary>
    /// The second look of the rounded Entry, drawn by its own renderer.
    /// </summary>
    public class RoundedEntry2 : RoundedEntry
    {
    }
}
