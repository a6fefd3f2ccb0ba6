using Xamarin.Forms;

namespace Belvotix.Mobile.View
{
    /// <summary>
    /// The picker the delivery day and time choosers use.
    /// </summary>
    public class PickerView : Picker
    {
    }
}
