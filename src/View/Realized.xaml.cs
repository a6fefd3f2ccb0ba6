/*
 * Shows an order's HTML message in a web view, with a cart button whose icon reflects
 * Settings.NumItems. The constructor normalizes the order id and starts LoadMessage without
 * awaiting it. LoadMessage fetches messages only for a signed-in member, renders the first one,
 * and shows an error popup on any failure.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Helpers;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Realized:ContentPage
    {
        public List<MessageModel> message;
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public Realized(string orderId)
        {
            InitializeComponent();

            // تنظیم بای دینگ کانتکست
            this.BindingContext = this;
            this.IsBusy=false;
            this.Content.IsEnabled = true;
            this.Content.IsEnabled=false;
            this.IsBusy=true;
            
            this.imgCart.Source = "b" + Settings.NumItems + ".png";            
            this.webPage.HeightRequest = 620;
            // Lowercases the id, then removes every "bro-", so "BRO-123" becomes "123".
            LoadMessage(orderId.ToLower().Replace("bro-", ""));
            
            // LoadMessage is async void and hands control back here at its first pending await, so
            // these lines run while the fetch is still in progress. LoadMessage resets the busy
            // state itself when it ends.
            this.IsBusy=false;
            this.Content.IsEnabled=true;
        }
        private void SetToolbarItems()
        {
            // Clearing first keeps repeated calls from adding duplicate toolbar items.
            ToolbarItems.Clear();
            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };
            ToolbarItems.Add(logo);

            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(),  "b" + Settings.NumItems + ".png", async () => { await Navigation.PushAsync(new ViewCart()); }));

            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the Realized button is the way
            // out of this page.
            return true;
        }

        public async void LoadMessage(string oid)
        {
            this.Content.IsEnabled =false;
            this.IsBusy=true;
            try
            {
                // A blank MemberId skips the fetch and leaves the web view empty.
                if (Settings.MemberId.Trim().Length > 0)
                {
                    message = await _rendatiaServices.GetMessageAsync(oid);

                    var source = new HtmlWebViewSource();

                    // An empty list throws here, which the catch turns into the error popup.
                    source.Html = message[0].Message;

                    this.webPage.Source = source;
                }
            }
            catch
            {
                MyAlertsForm alertForm = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertForm, true);

                this.IsBusy=false;
                this.Content.IsEnabled=true;
            }
            // This runs on both the success and the failure path.
            this.IsBusy=false;
            this.Content.IsEnabled=true;
        }

        private async void btnRealized_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new MainPage(""));
        }

        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
