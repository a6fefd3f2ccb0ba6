/*
 * Builds the app's side-menu shell: the menu shows the stored member photo, name and credit, and
 * the detail area hosts a navigation stack. The constructor reads a launch value to pick which
 * page opens first, and starts loading credit without waiting for it. Menu handlers close the menu
 * and then push a page onto the current detail stack, replace the stack with Home, or clear the
 * stored session before showing Login.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.View;
using Belvotix.Mobile.View.Account;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Belvotix.Mobile
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Credit list from the last LoadCredit call; only its first entry is read.
        /// </summary>
        public List<CreditModel> Credit;
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public MainPage(string intentvar)
        {
            InitializeComponent();
            //img member
            imgUser.Source = Settings.MemberPhoto;
            //lbl member
            lblUsername.Text = Settings.FirstName + " " + Settings.LastName;
            LoadCredit();
            try
            {
                // Detail is assigned only for an empty value, "credit", values containing
                // "payment-", or "share"; any other value leaves Detail unset here. A null value
                // throws on Trim and is swallowed by the catch below.
                if (intentvar.Trim().Length == 0)
                {
                    Detail = new NavigationPage(new Home());
                }

                // Each branch first sets Home as the root, so Back from the pushed page returns to
                // Home.
                if (intentvar.Trim().ToLower() == "credit")
                {
                    Detail = new NavigationPage(new Home());
                    IsPresented = false;
                    Detail.Navigation.PushAsync(new Credit());
                }

                // Matches "payment-" anywhere in the lowercased value; the Replace calls below
                // strip it in any case from the trimmed value, so "PAYMENT-12" reaches Realized as "12".
                if (intentvar.Trim().ToLower().Contains("payment-"))
                {
                    Detail = new NavigationPage(new Home());
                    // The value "payment-0" opens Home only, with no Realized page on top.
                    if (Regex.Replace(intentvar.Trim(), "payment-", "", RegexOptions.IgnoreCase) != "0")
                    {
                        IsPresented = false;
                        Detail.Navigation.PushAsync(new Realized(Regex.Replace(intentvar.Trim(), "payment-", "", RegexOptions.IgnoreCase)));
                    }
                }

                //share
                if (intentvar.Trim().ToLower() == "share")
                {
                    Detail = new NavigationPage(new Home());
                    IsPresented = false;
                    Detail.Navigation.PushAsync(new Share());
                }
            }
            catch
            {
                //Nothing
            }
        }

        //load credit
        public async void LoadCredit()
        {
            // With no stored member id, no request is made and the credit label keeps its XAML
            // value.
            if (Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    Credit = await _rendatiaServices.GetCreditAsync(Settings.MemberId);
                    // An empty result list throws here and a null result throws just above; either
                    // goes to the catch and shows the error popup instead of a credit.
                    if (Credit[0].Credit != null)
                    {
                        Settings.Credit = Credit[0].Credit;
                    }
                    else
                    {
                        Settings.Credit = "0 تومان";
                    }
                    // Whatever credit text was stored, including the fallback, goes through
                    // pubClass.En2Fa before it is shown in brackets.
                    lblCredit.Text = "(" + pubClass.En2Fa(Settings.Credit) + ")";
                }
                catch
                {
                    MyAlertsForm mFrm = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(mFrm);
                }
            }
        }

        //exit
        async void btnExit_Clicked(object sender, EventArgs e)
        {
            // Clears the stored session, so a later MainPage has an empty member id and LoadCredit
            // makes no request.
            Settings.Logination = false;
            Settings.CityId = "";
            Settings.MemberId = "";
            Settings.FirstName = "";
            Settings.LastName = "";
            Settings.MemberPhoto = "";
            await Navigation.PushModalAsync(new Login());
        }

        //go to address list
        void btnAddress_Clicked(Object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new AddressList());
        }

        //go to home
        void btnOrder_Tapped(object sender, EventArgs e)
        {
            IsPresented = false;
            // Replaces the whole detail stack, where the other menu items push onto it.
            Detail = new NavigationPage(new Home());
        }

        //go to order logs
        void btnOrderLog_Clicked(Object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new OrdersLog());
        }

        //go to credit
        void btnCredit_Tapped(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new Credit());
        }

        //go to notifications
        void btnNotification_Clicked(Object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new NotificationsList());
        }

        //go to profile
        void btnProfile_Tapped(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new Profile());
        }

        //go to share
        void btnShare_Tapped(object sender, EventArgs e)
        {
            IsPresented = false;
            Detail.Navigation.PushAsync(new Share());
        }

        //call center support
        void btnSuport_Clicked(Object sender, EventArgs e)
        {
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            // Dials only when the device reports it can make calls; otherwise the tap does
            // nothing.
            if (phoneDialer.CanMakePhoneCall)
                phoneDialer.MakePhoneCall("+982100000000", "نمونه");
        }
    }
}
