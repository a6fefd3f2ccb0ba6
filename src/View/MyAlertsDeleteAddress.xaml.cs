/*
 * Deletes a saved address whose id is given to the constructor, then either shows an error popup
 * or sends an app message and closes. The id is kept only as the label text and is parsed back to
 * an int when the delete button is tapped.
 */
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAlertsDeleteAddress : Rg.Plugins.Popup.Pages.PopupPage
    {
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        /// <summary>
        /// Holds the service's result list from the most recent delete request.
        /// </summary>
        public List<ResultsModel> resReg;
        public MyAlertsDeleteAddress(string addressId)
        {
            InitializeComponent();           
            lblAddressId.Text = addressId;
        }
        private async void btnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If the label text is not numeric, int.Parse throws and the catch below shows the
                // general error popup.
                FavAddressModel address = new FavAddressModel()
                {
                    Token = pubClass.GetToken.BaseApiToken,
                    LocId = int.Parse(lblAddressId.Text.Trim()),
                };
                // Disabling the content blocks repeated taps while the request is running.
                Content.IsEnabled = false;
                IsBusy = true;
                resReg = await _rendatiaServices.PostDeleteFavAddressAsync(address);
                IsBusy = false;
                Content.IsEnabled = true;
                // Only the first result is read, and an empty list throws into the catch. Any
                // status other than 101, 129 or 102 leaves the popup open with no message.
                if (resReg[0].status == "101")
                {
                    MyAlertsForm alertMessage = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(alertMessage);
                }
                else if (resReg[0].status == "129" || resReg[0].status == "102")
                {
                    // Sends the message to its subscribers before this popup is removed.
                    MessagingCenter.Send((App)Application.Current, "OnCategoryCreated");
                    await PopupNavigation.Instance.PopAsync();
                }
            }
            catch
            {
                MyAlertsForm alertMessage = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(alertMessage);
                // The exception may happen before the normal reset runs, so the busy flag and
                // content are restored here.
                IsBusy = false;
                Content.IsEnabled = true;
            }
        }
        async void OnClose(object sender, EventArgs e)// on Close, when the user is done viewing the popup and wants to close it
        {
            await PopupNavigation.Instance.PopAsync();
        }

    }
}
