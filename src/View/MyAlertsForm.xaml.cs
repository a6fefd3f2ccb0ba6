/*
 * Shows a modal popup with a title, a message and one button, colored by a type string, and closes
 * it when the button's handler runs. The constructor loads the XAML before setting the controls.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAlertsForm : PopupPage
    {
        
		public MyAlertsForm(string title, string message, string caption, string type)
        {
            // Must run first, since the named controls are created when the XAML loads.
            InitializeComponent();
             
            lblTitle.Text = title;
            lblMessage.Text = message;
            btnAction.Text = caption;

            // Matching is exact and case-sensitive, so a value such as "Error" keeps the XAML's
            // colors.
            if (type == "error")
            {
                btnAction.BackgroundColor = Color.Transparent;
                btnAction.TextColor = Color.Red;
                lblTitle.TextColor = Color.Red;
            }

            if (type == "success")
            {
                btnAction.BackgroundColor = Color.Green;
                lblTitle.TextColor = Color.Green;
            }

            if (type == "warning")
            {
                btnAction.BackgroundColor = Color.Orange;
                lblTitle.TextColor = Color.Orange;
            }

            if (type == "info")
            {
                btnAction.BackgroundColor = Color.Blue;
                lblTitle.TextColor = Color.Blue;
            }

            // Whitespace-only gives neutral colors; a null type throws here, because Trim is
            // called on it.
            if (type.Trim().Length == 0)
            {
                btnAction.BackgroundColor = Color.Silver;
                lblTitle.TextColor = Color.Gray;
            }

        }

        private async void OnClose(object sender, EventArgs e)
        {
            // Removes the topmost popup on the shared stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
	}


}
