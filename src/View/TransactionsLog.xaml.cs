/*
 * Shows a member's transaction history in a list, one batch at a time, with a button that fetches
 * older entries. OnAppearing clears the list, resets the offset counter and loads the first batch.
 * Each button click raises the counter by 10 and appends the next batch to the same observable
 * collection. Both loads disable the page while the service call runs. They hide or show the
 * button from the IsEnd flag of the first returned model, and skip the request when the stored
 * member id is blank.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsLog : ContentPage
    {
        /// <summary>
        /// The same service instance serves the first load and every later batch request.
        /// </summary>
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();

        public List<TransactionsLogModel> transactionsLog;
        /// <summary>
        /// Both loads fill this collection, and because it is observable, entries appended after
        /// ItemsSource is set appear in the list.
        /// </summary>
        private ObservableCollection<TransactionsLogs> Items = new ObservableCollection<TransactionsLogs>();

        /// <summary>
        /// Offset sent to the service as the start page; it starts at 1 and moves in steps of 10,
        /// so after two clicks it is 21.
        /// </summary>
        int p = 1;

        public TransactionsLog()
        {
            InitializeComponent();
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;

            Content.IsEnabled = false;
            IsBusy = true;

            // The cart image name is built from the item count; for example, 3 items gives
            // "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            // Stays hidden until a load reports that more entries exist.
            btnOldTransactions.IsVisible = false;

            IsBusy = false;
            Content.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadTransactionsLogs();
        }

        private void SetToolbarItems()
        {
            ToolbarItems.Clear();
            var logo = new ToolbarItem { Icon = pubClass.GetNameApp.BaseAppIcon, Priority = 1 };
            ToolbarItems.Add(logo);


            // The cart button shows the item count as its text, with an icon named the same way as
            // imgCart's.
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }, ToolbarItemOrder.Default, 0));

            var spaceView = new ToolbarItem { Icon = "space64.png", Priority = 0 };
            ToolbarItems.Add(spaceView);
        }

        public async void LoadTransactionsLogs()
        {
            Content.IsEnabled = false;
            IsBusy = true;

            // Clearing the list and resetting p means every reappearance starts again from the
            // first batch instead of appending duplicates.
            Items.Clear();
            p = 1;

            // A blank or whitespace-only member id skips the request; only the busy state is
            // cleared below.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    transactionsLog = await _rendatiaServices.GetTransactionsLogAsync(Settings.MemberId, p.ToString());
                    // Only the first model in the returned list is read, and its Logs and IsEnd
                    // drive the page.
                    foreach (var log in transactionsLog[0].Logs)
                    {
                        Items.Add(log);
                    }

                    lstTransactions.ItemsSource = Items;

                    // IsEnd is compared as the exact string "true", so any other value, "True"
                    // included, leaves the button visible.
                    if (transactionsLog[0].IsEnd == "true")
                    {
                        btnOldTransactions.IsVisible = false;
                    }
                    else
                    {
                        btnOldTransactions.IsVisible = true;
                    }

                }
                catch
                {
                    // Any failure, including an empty result list that makes the [0] index throw,
                    // shows an error popup with a retry label.
                    MyAlertsForm _MyAlertsForm = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(_MyAlertsForm, true);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }
            // Runs after both the success and the failure path, so the page is re-enabled however
            // the load ends.
            IsBusy = false;
            Content.IsEnabled = true;
        }

        public async void LoadMoreTransactionsLogs(string startPage)
        {
            Content.IsEnabled = false;
            IsBusy = true;
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    // startPage is passed through as given, and the returned entries are appended
                    // after those already shown.
                    transactionsLog = await _rendatiaServices.GetTransactionsLogAsync(Settings.MemberId, startPage);
                    foreach (var log in transactionsLog[0].Logs)
                    {
                        Items.Add(log);
                    }

                    lstTransactions.ItemsSource = Items;

                    if (transactionsLog[0].IsEnd == "true")
                    {
                        btnOldTransactions.IsVisible = false;
                    }
                    else
                    {
                        btnOldTransactions.IsVisible = true;
                    }

                }
                catch
                {
                    // The page was not loaded: the counter steps back and the button shows again
                    // to retry it.
                    p = p - 10;
                    btnOldTransactions.IsVisible = true;
                    MyAlertsForm _MyAlertsForm = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(_MyAlertsForm, true);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }
            IsBusy = false;
            Content.IsEnabled = true;
        }

        private void btnOldTransactions_Clicked(object sender, EventArgs e)
        {
            // Hiding the button before the request stops a second click from starting another load
            // while this one runs.
            btnOldTransactions.IsVisible = false;
            // For example, after the first load p is 1, so the first click requests offset 11.
            p = p + 10;
            LoadMoreTransactionsLogs(p.ToString());
        }

        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
