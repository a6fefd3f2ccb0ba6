/*
 * Picks the app's first page at startup from the connection state and stored login settings, and
 * assigns it to MainPage. The constructor calls InitializeComponent before SetMainPage, so XAML
 * resources exist before any page is built. The lifecycle overrides do nothing beyond a resume
 * debug message.
 */
using Belvotix.Mobile.View;
using Belvotix.Mobile.View.Account;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile
{
    public partial class App : Application
    {
        public App(string intentvar)
        {
            InitializeComponent();
            
            // intentvar reaches MainPage unchanged, and only when the user is logged in with a
            // city set.
            SetMainPage(intentvar);
        }
        private void SetMainPage(string intentvar)
        {
            try
            {
                if(CrossConnectivity.Current.IsConnected)
                {
                    if (Helpers.Settings.Logination)
                    {
                        // A city counts as set only when the trimmed CityId is not empty and not
                        // "0". Otherwise SetCity gets the member id with its hyphens removed.
                        if (Helpers.Settings.Logination && Helpers.Settings.CityId.Trim().Length != 0 && Helpers.Settings.CityId.Trim() != "0")
                            MainPage = new MainPage(intentvar);
                        else
                            MainPage = new SetCity(Helpers.Settings.MemberId.Trim().Replace("-", ""));
                    }
                    else
                        MainPage = new Login();
                }
                else
                    MainPage = new NoInternet();
            }
            catch (Exception exx)
            {
                // Any exception thrown while choosing a page shows its text on an alert page.
                MainPage = new MyAlertsForm("خطا:", exx.ToString(), "سعی دوباره", "error");
            }
            
        }
        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            System.Diagnostics.Debug.WriteLine("OnResume");
        }

        /// <summary>
        /// Swallows any exception from Task.Delay, so callers can await a pause without handling
        /// errors.
        /// </summary>
        public static async Task Sleep(int ms)
        {
            try
            {
                await Task.Delay(ms);
            }
            catch { }
        }
    }
}
