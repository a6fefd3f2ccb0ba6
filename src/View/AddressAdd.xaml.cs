/*
 * Lets the user save a named address for a latitude/longitude pair passed in as strings, choosing
 * a zone from those loaded for the current city. The constructor stores the coordinates, sets the
 * cart image from the item count and starts loading zones. The save handler validates the inputs,
 * builds a FavAddressModel and posts it. It then picks a popup by the returned status, and on
 * "128" opens the page named in Settings.typePageAddAddress. Failed calls show a generic error
 * popup and re-enable the page.
 */
using System;
using System.Collections.Generic;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Helpers;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using Plugin.Connectivity;

namespace Belvotix.Mobile.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressAdd : ContentPage
	{
        public List<ViewZonesModel> zones;
        public List<ResultsModel> resReg;
        /// <summary>
        /// Raw coordinate strings, parsed with float.Parse only at save time, so a non-numeric
        /// value throws there and lands in the save handler's catch.
        /// </summary>
        private string la = "", lo = "";
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public AddressAdd(string lat,string lon)
        {
            InitializeComponent();
            la = lat;
            lo = lon;

            BindingContext = this;
            IsBusy = false;
            Content.IsEnabled = true;
            Content.IsEnabled = false;
            IsBusy = true;
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            // LoadViewZones is async void and not awaited, so the next two lines run as soon as it
            // first yields, before the zones arrive.
            LoadViewZones();
            IsBusy = false;
            Content.IsEnabled = true;
        }
        void SetToolbarItems()
        {
            // Clearing first keeps repeated calls from stacking duplicate toolbar items.
            ToolbarItems.Clear();            
            ToolbarItems.Add(new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            });
            // The cart item shows the item count and an image named after it, e.g. a count of 3
            // gives "b3.png".
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Primary, 0));
            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0
            });
        }
        public async void LoadViewZones()
        {
            try
            {
                // Zones load only when a member id is set; otherwise ddlZones stays empty,
                // SelectedIndex stays -1 and every save attempt fails validation.
                if (Settings.MemberId.Trim() != "")
                {
                    zones = await _rendatiaServices.GetViewZonesAsync(Settings.CityId);
                    ddlZones.ItemsSource = zones;
                }
            }
            catch
            {
                var page = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(page);
                IsBusy = false; Content.IsEnabled = true;
            }
        }
        async void btnAddressSave_Clicked(object sender, EventArgs e)
        {            
            // Zone, title, address and member id are required; the phone field is not checked.
            if(ddlZones.SelectedIndex!=-1 && tbTitle.Text.Trim() != "" && tbAddress.Text.Trim() != "" && Settings.MemberId.Trim() != "")
            {
                try
                {
                    var zone = ddlZones.SelectedItem as ViewZonesModel;
                    FavAddressModel addr = new FavAddressModel
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        MemId = long.Parse(Settings.MemberId.Trim()),
                        Lat = float.Parse(la), Lng = float.Parse(lo),
                        ZoneId = zone.Id,
                        Title = tbTitle.Text.Trim(),
                        Description = "",
                        Address = tbAddress.Text.Trim(),
                        TelNO = tbTel.Text.Trim()
                    };
                    Content.IsEnabled = false;
                    IsBusy = true;
                    resReg = await _rendatiaServices.PostSaveFavAddressAsync(addr);
                    // The page is re-enabled before the status is checked, so it stays usable
                    // while the popups are shown.
                    IsBusy = false; Content.IsEnabled = true;
                    // Only the first result is read. Statuses 101 and 127 show the server message
                    // with a retry button, and 128 is handled below. Any other status shows
                    // nothing.
                    if (resReg[0].status == "101" || resReg[0].status == "127")
                    {
                        var page = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(page);
                    }
                    if (resReg[0].status == "128")
                    {
                        var page = new MyAlertsForm("خطا:", resReg[0].Message, "ادامه", "error");
                        await PopupNavigation.Instance.PushAsync(page);
                        // Only "list", "source" and "destination" navigate; any other value leaves
                        // the user on this page.
                        if (Settings.typePageAddAddress == "list")
                        {
                            await Navigation.PushAsync(new AddressList());
                        }
                        if (Settings.typePageAddAddress == "source")
                        {
                            await Navigation.PushAsync(new SourceLocation());
                        }                                                                                                                        
                        if (Settings.typePageAddAddress == "destination")
                        {
                            // Slashes in the date become dashes, and the first five characters of
                            // the time (hh:mm) have the colon turned into a dash, e.g. "08:30:00"
                            // gives "08-30". A time shorter than five characters throws into the
                            // catch.
                            await Navigation.PushAsync(new DestinationLocation(Settings.SrcDate.Replace("/", "-") + " " + Settings.SrcTime.Substring(0, 5).Replace(":", "-")));
                        }//صفحه مقصد                                            
                    }
                }
                catch
                {
                    var page = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(page);
                    // An exception can arrive after the page was disabled, so the catch restores
                    // it.
                    IsBusy = false; Content.IsEnabled = true;
                }
            }
            else
            {
                var page = new MyAlertsForm("خطا:", "درج اطلاعات به طور کامل الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(page);
            }
        }
        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
        void tbTel_Completed(object sender, EventArgs e)
        {
        }
    }
}
