/*
 * Lets a user submit a mobile number, code and new password to reset their account. The
 * constructor fills the mobile entry. Text changes colour the entry's border by its length.
 * Clicking reset builds a UserModel, disables the page while UserServices handles it, and then
 * reacts to the first result's status. For one status it opens Login. Any exception shows a
 * general error alert and re-enables the page.
 */
using System;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Reset
    {
        private readonly UserServices _userServices = new UserServices();
        
        
        /// <summary>
        /// The mbl value is shown in the mobile entry, and its border turns green when the trimmed
        /// text is exactly 11 characters.
        /// </summary>
        public Reset (string mbl)
		{
			InitializeComponent ();
            BindingContext = this;
            IsBusy = false;
            tbMobile.Text = mbl;
            if (tbMobile.Text.Trim().Length == 11)
            {
                tbMobile.BorderColor = Color.Green;
            }            
		}
        #region " SetFocusMovement "
        /// <summary>
        /// Returning true consumes the hardware back press, so this page cannot be left that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        protected override void OnAppearing()
        {
        }
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            // Slides the content 120 units up over 250 ms, and Entry_Unfocused slides it back to
            // 0.
            Content.LayoutTo(new Rectangle(0, -120, Content.Bounds.Width, Content.Bounds.Height), 250);
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250);
        }
        #endregion
        public System.Collections.Generic.List<Models.ResultsModel> resReg;
        /// <summary>
        /// long.Parse throws on non-numeric mobile text, which falls into the catch and shows the
        /// general error.
        /// </summary>
        private async void btnReset_Clicked(object sender, EventArgs e)
        {
            try
            {
                var item = new Models.UserModel()
                {
                    Token = pubClass.GetToken.BaseApiToken,
                    Mobile =long.Parse(tbMobile.Text),
                    Code = tbCode.Text.Trim(),
                    Password = tbPassword.Text
                };
            
            
                // Disabling the content blocks repeat clicks while the request runs, and both the
                // success path and the catch restore it.
                Content.IsEnabled = false;
                IsBusy = true;
                resReg = await _userServices.PostResetUserAsync(item);
                IsBusy = false;
                Content.IsEnabled = true;

                // Only the first result is checked. Statuses 101 and 114 show an error alert, 115
                // shows an alert and then opens Login modally, and any other status shows nothing.
                if (resReg[0].status =="101" || resReg[0].status == "114")
                {
                    MyAlertsForm alertPage = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(alertPage);
                }
                if (resReg[0].status == "115")
                {
                    MyAlertsForm alertPage = new MyAlertsForm("پیام:", resReg[0].Message, "ورود", "error");
                    await PopupNavigation.Instance.PushAsync(alertPage);
                    await Navigation.PushModalAsync(new Login());
                }
            }
            catch {
                MyAlertsForm alertPage = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(alertPage);
                IsBusy = false;
                Content.IsEnabled = true;
            }
        }
        /// <summary>
        /// For example, "09123456789" has 11 characters, so the border turns green and focus moves
        /// to the code entry. Any other length turns the border red.
        /// </summary>
        private void tbMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbMobile.Text.Trim().Length == 11)
            {                
                tbMobile.BorderColor = Color.Green;
                tbCode.Focus();
            }
            else
            {
                tbMobile.BorderColor = Color.Red;
            }
        }
    }
}
