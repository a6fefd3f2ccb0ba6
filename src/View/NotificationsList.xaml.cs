/*
 * Shows the signed-in member's notifications in a list that loads page by page. OnAppearing calls
 * LoadNotifications, which clears the shared Items collection, resets the page counter p to 1 and
 * fetches the first page. The old-notifications button raises p and calls LoadMoreNotifications,
 * which appends the next page to the same collection. Both loaders disable the content and set
 * IsBusy while they work, and any error shows a popup alert instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Helpers;
using Rg.Plugins.Popup.Services;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsList : ContentPage
    {
        public List<NotificationModel> notifications;
        readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        /// <summary>
        /// The list's ItemsSource points at this collection. Because it is observable, items
        /// appended by later pages appear without rebinding.
        /// </summary>
        ObservableCollection<Notifications> Items = new ObservableCollection<Notifications>();
        /// <summary>
        /// This is the page start value sent to the service. It is 1 on the first load, then 11, 21
        /// and so on after each button click.
        /// </summary>
        int p;
        public NotificationsList()
        {
            InitializeComponent();
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;
            Content.IsEnabled = false;
            IsBusy = true;



            p = 1;
            // The cart icon name is built from the item count, so a NumItems of 3 gives b3.png.
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";

            btnOldNotifications.IsVisible = false;

            IsBusy = false;
            Content.IsEnabled = true;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadNotifications();
        }
        void SetToolbarItems()
        {
            ToolbarItems.Clear();

            ToolbarItem logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1

            };
            ToolbarItems.Add(logo);


            this.ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(),
                                         "b" + Settings.NumItems.ToString() + ".png", async () =>
                                         {
                                             await Navigation.PushAsync(new ViewCart());
                                         }));

            ToolbarItem spaceView = new ToolbarItem();

            spaceView.Icon = "space64.png";
            spaceView.Priority = 0;
            ToolbarItems.Add(spaceView);


        }

        public async void LoadNotifications()
        {
            Content.IsEnabled = false;

            IsBusy = true;
            // Clearing and resetting p means each appearance of the page starts again from the
            // first page instead of appending duplicates.
            Items.Clear();
            p = 1;
            // With an empty or blank member ID the fetch is skipped, and the list stays empty.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    notifications = await _rendatiaServices.GetNotificationsAsync(Settings.MemberId, p.ToString());
                    // Only the first element of the returned list is read. An empty result throws
                    // here and lands in the catch, which shows the alert.
                    foreach (var notification in notifications[0].List)
                        Items.Add(notification);

                    lstNotifications.ItemsSource = Items;

                    // This is an exact string match, so any IsEnd value other than "true" keeps
                    // the button visible for another page.
                    if (notifications[0].IsEnd == "true")
                        btnOldNotifications.IsVisible = false;
                    else
                        btnOldNotifications.IsVisible = true;
                }
                catch
                {
                    var alert = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(alert, true);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }

            }

            IsBusy = false;
            Content.IsEnabled = true;

        }

        public async void LoadMoreNotifications(string startPage)
        {
            Content.IsEnabled = false;
            IsBusy = true;

            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    // This requests page p, which the click handler has already advanced before
                    // calling here.
                    notifications = await _rendatiaServices.GetNotificationsAsync(Settings.MemberId, p.ToString());
                    foreach (var notification in notifications[0].List)
                        Items.Add(notification);

                    lstNotifications.ItemsSource = Items;

                    if (notifications[0].IsEnd == "true")
                        btnOldNotifications.IsVisible = false;
                    else
                        btnOldNotifications.IsVisible = true;
                }
                catch
                {
                    var alert = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(alert, true);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }

            }

            IsBusy = false;
            Content.IsEnabled = true;

        }

        private void btnOldNotifications_Clicked(object sender, EventArgs e)
        {
            // Hiding the button first stops repeat clicks until this load decides whether more
            // pages exist.
            btnOldNotifications.IsVisible = false;
			p+=10;
            LoadMoreNotifications(p.ToString());
        }

        async void btnImgCart_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
