/*
 * Shows the member's stored credit and starts a credit charge by opening an external payment page
 * with the member id, the entered amount and the full name. Each time the page appears, it fetches
 * credit for the member id, stores the first entry's value in Settings and then displays it. Fetch
 * failures and invalid amounts show an error popup. The cart and transactions buttons push other
 * pages onto the navigation stack.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;

using System;
using System.Collections.Generic;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Belvotix.Mobile.Class;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Credit : ContentPage
    {
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public List<CreditModel> CreditValue;

        public Credit()
        {
            InitializeComponent();
            // The cart image file name is built from the item count, so 3 items gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            tbAmount.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so credit is fetched again whenever the page comes
            // back into view.
            LoadCredit();
        }

        async void btnOldTransactions_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new View.TransactionsLog());
        }

        private void SetToolbarItems()
        {
            // Clearing first keeps repeated calls from adding the items twice.
            ToolbarItems.Clear();

            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };
            ToolbarItems.Add(logo);
            
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new View.ViewCart());
                return;
            }, ToolbarItemOrder.Default, 0)
            );

            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);


        }

        public async void LoadCredit()
        {
            // MemberId must be non-null here, because Trim runs outside the try. A blank id skips
            // loading entirely.
            if ((Settings.MemberId.Trim()).Length != 0)
            {
                try
                {
                    CreditValue = await _rendatiaServices.GetCreditAsync(Settings.MemberId);
                    // Only the first entry is read, so an empty list throws inside the try and
                    // ends in the error popup.
                    if (CreditValue[0].Credit != null)
                    {
                        Settings.Credit = CreditValue[0].Credit;
                    }
                    else
                    {
                        Settings.Credit = "0 تومان";
                    }
                    tbAmount.Focus();

                    lblCurrentCredit.Text = pubClass.En2Fa(Settings.Credit);
                }
                catch
                {
                    // Any failure in the fetch or the display shows the shared public error
                    // message.
                    var _popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(_popup);
                }
            }
        }

        async void btnCredit_Clicked(object sender, System.EventArgs e)
        {
            // Commas are stripped and the text goes through Fa2En before parsing as a long, so
            // "12,000" becomes 12000 and is accepted, while "0" or non-numeric text is rejected.
            if (tbAmount.Text.Trim().Length != 0 && long.TryParse(pubClass.Fa2En(tbAmount.Text.Trim().Replace(",", "")), out long amount) && amount != 0)
            {
                // The normalized text is sent rather than the parsed number. Each query value is
                // escaped, and a null MemberId is sent as an empty value.
                Device.OpenUri(new Uri("http://payment.shop.example/creditcharge/post-data?MemId=" +
                                       Uri.EscapeDataString(Settings.MemberId ?? string.Empty) + "&Amount=" +
                                       Uri.EscapeDataString(pubClass.Fa2En(tbAmount.Text.Trim().Replace(",", ""))) +
                                       "&Fullname=" + Uri.EscapeDataString(Settings.FirstName + " " + Settings.LastName)));
            }
            else
            {
                var _popup = new MyAlertsForm("خطا:","مبلغ وارد شده نامعتبر است!","سعی دوباره","error");
                await PopupNavigation.Instance.PushAsync(_popup);
            }
        }



        async void btnImgCart_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new View.ViewCart());
        }

    }
}
