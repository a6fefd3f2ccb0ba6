/*
 * Fetches the source delivery days from the service and binds them to a picker when a member ID is
 * set, showing an error popup if the fetch throws. The constructor starts the load, so the picker
 * fills in after construction rather than before it.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiPicker : ContentView
    {
        /// <summary>
        /// Holds the last fetched list, which is also the picker's items source.
        /// </summary>
        public List<SourceDeliveryModel> sDay;
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        public MultiPicker()
        {
            InitializeComponent();
            // The call is not awaited, so the constructor returns before the data arrives.
            LoadSourceDeliveryDay();
        }

        public async void LoadSourceDeliveryDay()
        {
            // A blank or whitespace-only member ID skips the fetch, and the picker stays empty.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    sDay = await _rendatiaServices.GetSourceDeliveryAsync();

                    ddlDeliveryDay.ItemsSource = sDay;
                }
                catch
                {
                    // Any failure in the fetch or binding ends here and pushes a popup alert
                    // instead of being rethrown.
                    var pg = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pg);
                }
            }
        }
    }
}
