/*
 * Runs the account activation page for a mobile number. The page has two states, a resend state
 * (logo and resend button) and an entry state (four single-digit boxes and an activate button).
 * The constructor picks the starting state from the activation code it gets. A resend posts the
 * number, switches to the entry state and starts a 60-second countdown that switches back to the
 * resend state if activation has not happened. Activate joins the four digits, posts them with the
 * token and number, and acts on the response status.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;

using Rg.Plugins.Popup.Services;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Active : ContentPage
    {

        /// <summary>
        /// Service used for both the resend and activate requests.
        /// </summary>
        private readonly UserServices _userServices = new UserServices();
        /// <summary>
        /// Response list from the last request; only the first entry's status and Message are read.
        /// </summary>
        public List<ResultsModel> resReg;
        /// <summary>
        /// Mobile number as text; parsed to long for each request, and a parse failure lands in
        /// that handler's catch.
        /// </summary>
        private string mobile = "";

        public Active(string mbl, string actCode)
        {
            InitializeComponent();
            // Binding the page to itself lets the XAML bind to the page's own properties, such as
            // IsBusy.
            BindingContext = this;
            IsBusy = false;
            mobile = mbl;
            // An empty or whitespace-only code, such as "  ", opens the resend state; any other
            // code opens the entry state.
            if (actCode.Trim().Length == 0)
            {
                imgLogo.IsVisible = true;
                tbNum1.IsVisible = false;
                tbNum2.IsVisible = false;
                tbNum3.IsVisible = false;
                tbNum4.IsVisible = false;
                btnResend.IsVisible = true;
                btnActive.IsVisible = false;
            }
            else
            {
                imgLogo.IsVisible = false;
                tbNum1.IsVisible = true;
                tbNum2.IsVisible = true;
                tbNum3.IsVisible = true;
                tbNum4.IsVisible = true;
                btnResend.IsVisible = false;
                btnActive.IsVisible = true;
                lblActive.Text = "کد چهار رقمی که به شماره " + pubClass.En2Fa(mbl) + " SMS شده است را وارد کنید.";
                PageDelay();
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// The three TextChanged handlers move focus forward once a box holds one character, so the
        /// digits can be typed without tapping each box.
        /// </summary>
        private void Entry_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (tbNum1.Text.Trim().Length == 1)
            {
                tbNum2.Focus();
            }
        }
        private void Entry_TextChanged_2(object sender, TextChangedEventArgs e)
        {
            if (tbNum2.Text.Trim().Length == 1)
            {
                tbNum3.Focus();
            }
        }
        private void Entry_TextChanged_3(object sender, TextChangedEventArgs e)
        {
            if (tbNum3.Text.Trim().Length == 1)
            {
                tbNum4.Focus();
            }
        }


        /// <summary>
        /// Awaiting a 1 ms delay yields before the focus call, so tbNum1 is focused after the
        /// constructor or handler that called this has returned.
        /// </summary>
        private async void PageDelay()
        {
            try
            {
                await Task.Delay(1);
            }
            catch { }
            this.tbNum1.Focus();
        }
        private async void btnResend_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the token and the mobile number are sent, with no code.
                UserModel usrMdl = new UserModel()
                {
                    Token = pubClass.GetToken.BaseApiToken,
                    Mobile = long.Parse(mobile)
                };
                // The content stays disabled and IsBusy stays set while the request is running;
                // both are reset on success and in the catch.
                this.Content.IsEnabled = false;
                this.IsBusy = true;

                resReg = await _userServices.PostSendUltraCodeAsync(usrMdl);

                IsBusy = false;
                this.Content.IsEnabled = true;
                // Status 139 shows the entry state with the number in Persian digits.
                if (resReg[0].status == "139")
                {
                    imgLogo.IsVisible = false;
                    tbNum1.IsVisible = true;
                    tbNum2.IsVisible = true;
                    tbNum3.IsVisible = true;
                    tbNum4.IsVisible = true;
                    btnResend.IsVisible = false;
                    btnActive.IsVisible = true;
                    lblActive.Text = "کد چهار رقمی که به شماره " + pubClass.En2Fa(mobile) + " SMS شده است را وارد کنید.";
                    PageDelay();
                }
                // Status 101 clears both stored flags and shows the server's message in a popup.
                if (resReg[0].status == "101")
                {
                    Settings.Activation = false;
                    Settings.Logination = false;
                    MyAlertsForm mdAlr = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(mdAlr);
                }
            }
            catch { 
                MyAlertsForm mdAlr = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(mdAlr);
                this.IsBusy = false;
                this.Content.IsEnabled = true;
            }
            // This runs after success, any status or an exception, so the entry state and a new
            // countdown always follow a resend click.
            btnResend.IsVisible = false;
            btnActive.IsVisible = true;
            tbNum1.IsVisible = true;
            tbNum2.IsVisible = true;
            tbNum3.IsVisible = true;
            tbNum4.IsVisible = true;
            lblTime.Text = "";
            ShowingTimer();
            this.tbNum1.Focus();
        }


        /// <summary>
        /// The outer loop runs once, for minute 0, and the inner loop counts 59 down to 0 with a
        /// one-second delay each. The label reads "00 : 59" through "00 : 00", about 60 seconds in
        /// all.
        /// </summary>
        private async void ShowingTimer()
        {
            string strMinute;
            string strSecond;
            int _end = 0;

            for (int _minute = 0; _minute >= 0; _minute--)
            {
                for (int _second = 59; _second >= 0; _second--)
                {
                    // Pads single digits, so 7 shows as "07".
                    if (_second < 10)
                    {
                        strSecond = "0" + _second;
                    }
                    else
                    {
                        strSecond = Convert.ToString(_second);
                    }

                    strMinute = "0" + _minute;
                    lblTime.Text = strMinute + " : " + strSecond;
                    try
                    {
                        await Task.Delay(1000);
                    }
                    catch { }

                }


                // _end becomes 1 after the first full minute. If Settings.Activation is still
                // false by then, the page goes back to the resend state and shows the expiry
                // message.
                if (++_end == 1)
                {
                    if (!Settings.Activation)
                    {
                        btnResend.IsVisible = true;
                        btnActive.IsVisible = false;
                        tbNum1.IsVisible = false;
                        tbNum2.IsVisible = false;
                        tbNum3.IsVisible = false;
                        tbNum4.IsVisible = false;
                        lblTime.Text = "زمان شما جهت فعال سازی به اتمام رسیده است.";
                        break;
                    }
                }
            }
        }
        private async void btnActive_Clicked(object sender, EventArgs e)
        {
            // A null Text counts as empty, so the request is only sent when all four boxes hold
            // something.
            if ((tbNum1.Text ?? "").Trim().Length != 0 &&
                (tbNum2.Text ?? "").Trim().Length != 0 &&
                (tbNum3.Text ?? "").Trim().Length != 0 &&
                (tbNum4.Text ?? "").Trim().Length != 0)
            {
                try
                {
                    // Boxes holding "1", "2", "3" and "4" give the code "1234".
                    string Vcode = tbNum1.Text.Trim() +
                                    tbNum2.Text.Trim() +
                                    tbNum3.Text.Trim() +
                                    tbNum4.Text.Trim();

                    UserModel usrMdl = new UserModel()
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        Mobile = long.Parse(mobile),
                        Code = Vcode
                    };

                    this.Content.IsEnabled = false;
                    this.IsBusy = true;
                    resReg = await _userServices.PostUserActiveAsync(usrMdl);

                    IsBusy = false;
                    this.Content.IsEnabled = true;
                    // Statuses 101 and 105 are handled the same way: both flags are cleared and
                    // the server message is shown.
                    if (resReg[0].status == "101")
                    {
                        Settings.Activation = false;
                        Settings.Logination = false;
                        MyAlertsForm mdAlr = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(mdAlr);
                    }
                    if (resReg[0].status == "105")
                    {
                        Settings.Activation = false;
                        Settings.Logination = false;
                        MyAlertsForm mdAlr = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(mdAlr);
                    }
                    // Status 106 stores Activation as true. Logination has just been set to false,
                    // so the Login page is the one pushed.
                    if (resReg[0].status == "106")
                    {
                        Settings.Activation = true;
                        Settings.Logination = false;
                        if (Settings.Logination)
                        {
                            await Navigation.PushModalAsync(new MainPage(""));
                        }
                        else
                        {
                            await Navigation.PushModalAsync(new Login());
                        }
                    }
                }
                catch
                {
                    MyAlertsForm mdAlr = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(mdAlr);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }

        void Entry_Focused(object sender, FocusEventArgs e)
        {
            // Slides the content up by 120 units over 250 ms, which keeps the boxes visible while
            // an entry has focus.
            this.Content.LayoutTo(new Rectangle(0, -120, this.Content.Bounds.Width, this.Content.Bounds.Height), 250);
        }
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // Moves the content back to its normal position when the entry loses focus.
            this.Content.LayoutTo(new Rectangle(0, 0, this.Content.Bounds.Width, this.Content.Bounds.Height), 250);
        }

        /// <summary>
        /// Opens registration again so a different number can be entered.
        /// </summary>
        private async void btnChangeMobile_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Register());
        }

        /// <summary>
        /// Uses Android key events: pressing Delete in an empty last box moves focus back to the
        /// third box.
        /// </summary>
        void tbNum4_KeyPress(object sender, Android.Views.View.KeyEventArgs e)
        {
            if (e.KeyCode == Android.Views.Keycode.Del)
            {
                if (tbNum4.Text.Trim().Length == 0)
                {

                    tbNum3.Focus();

                }
            }
        }

    }
}
