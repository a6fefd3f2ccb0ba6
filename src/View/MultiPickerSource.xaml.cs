/*
 * Shows a popup page whose day list and picker both bind to one fetched list of source delivery
 * days. Selecting a day fills a second list with that day's times. The handler looks up the day by
 * its position in the shared list. It relies on the load having finished first, since the day list
 * has no items before then.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    public partial class MultiPickerSource : PopupPage
    {
        /// <summary>
        /// Shared by both day controls and read again by the selection handler.
        /// </summary>
        public List<SourceDeliveryModel> sDay;
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        public MultiPickerSource()
        {
            InitializeComponent();
            // Runs without being awaited, so the lists fill in after the page is built.
            LoadSourceDeliveryDay();
        }

        public async void LoadSourceDeliveryDay()
        {
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    sDay = await _rendatiaServices.GetSourceDeliveryAsync();

                    // The same list instance goes to both controls, so an item's index in one
                    // matches its index in sDay.
                    lvDeliveryDay.ItemsSource = sDay;
                    ddlDeliveryDay.ItemsSource = sDay;
                }
                catch
                {
                    // A failed fetch leaves both controls unbound and pushes an alert popup on top
                    // of this one.
                    MyAlertsForm popup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                }
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Finds the selected day's position in the day list, and that position is then used to
            // index sDay.
            var itemIndex = (lvDeliveryDay.ItemsSource as List<SourceDeliveryModel>).IndexOf(e.SelectedItem as SourceDeliveryModel);

            var selectedDay = lvDeliveryDay.SelectedItem as SourceDeliveryModel;

            selectedDay.EnDate.ToString();

            // For example, picking the third day gives index 2, and the time list then shows
            // sDay[2].sTime.
            lvDeliveryTime.ItemsSource = sDay[itemIndex].sTime;
        }
    }
}
