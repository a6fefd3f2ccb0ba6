// Stand-in for the two Android.Views types that Active.tbNum4_KeyPress names; on a phone the
// Android platform hands them in.
namespace Android.Views
{
    public enum Keycode
    {
        Del = 67
    }

    public class View
    {
        public class KeyEventArgs : System.EventArgs
        {
            public Keycode KeyCode { get; set; }
        }
    }
}
