/*
 * Runs a login screen that checks the mobile and password entries, posts them through
 * UserServices, and chooses the next modal page from the status string of the first result
 * returned. A successful status copies the returned user fields into Settings, then opens the main
 * page or the city picker depending on the city id. The focus handlers slide the whole page
 * content up by 110 units while an entry is being edited and back down when it loses focus,
 * swapping the placeholder for a label above the entry. OnAppearing focuses the mobile entry after
 * a delay, which fires the same focus handler.
 */
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Belvotix.Mobile.Helpers;

namespace Belvotix.Mobile.View.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Login : ContentPage
	{
        /// <summary>
        /// Holds the most recent login response; only element 0 is ever read.
        /// </summary>
        public List<ResultsModel> resReg;

        readonly UserServices _userServices = new UserServices();

        public Login()
		{
			InitializeComponent();

            // Binding to the page itself lets XAML bindings resolve against page properties such
            // as IsBusy.
            this.BindingContext = this;
            this.IsBusy = false;
            this.Content.IsEnabled = true;
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the user cannot leave this page that
        /// way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private static string ExtractNumber(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";

            //Regular expression pattern to match only digits.
            string pattern = @"\d+";

            //Create the Regex object
            Regex r = new Regex(pattern);

            //get the match value.
            return r.Match(text).Value;
        }

        private async void PageDelay()
        {
            try { await Task.Delay(1000); }
            catch { }
            tbMobile.Focus();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The one-second wait runs on the main thread, so that focusing the entry and the
            // layout shift its Focused handler starts both happen on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
           {
               await Task.Delay(1000);

               tbMobile.Focus();
           });
        }

        async void btnLogin_Clicked(object sender, EventArgs e)
        {
            // Both entries must be non-blank after trimming; otherwise the else branch shakes
            // whichever entry is blank.
            if (tbMobile.Text.Trim().Length != 0 && tbPassword.Text.Trim().Length != 0)
            {
                try
                {
                    // long.Parse throws on any text that is not a plain integer, such as one
                    // containing dashes, and the catch below shows the generic error popup.
                    var req = new UserModel
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        Mobile = long.Parse(tbMobile.Text),
                        Password = tbPassword.Text
                    };

                    // Disabling the content before the await stops a second tap from sending
                    // another request while this one is pending; both the normal path and the
                    // catch turn it back on.
                    this.Content.IsEnabled = false;
                    this.IsBusy = true;

                    resReg = await _userServices.PostLoginUserAsync(req);

                    this.IsBusy = false;
                    this.Content.IsEnabled = true;

                    // The status blocks are separate ifs, not else-ifs, but each tests a different
                    // code, so at most one runs. An unmatched status does nothing beyond
                    // re-enabling the page. An empty result list makes resReg[0] throw, which
                    // lands in the catch.
                    if (resReg[0].status == "101" || resReg[0].status == "108")
                    {
                        MyAlertsForm popE = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(popE, true);
                    }

                    if (resReg[0].status == "107")
                    {
                        //اطلاعات کاربری یافت نشد
                        MyAlertsForm popE = new MyAlertsForm("خطا:", resReg[0].Message, "ثبت نام", "error");
                        await PopupNavigation.Instance.PushAsync(popE, true);
                        // The popup is awaited before the register page is pushed, so the alert is
                        // shown first and the navigation follows.
                        await Navigation.PushModalAsync(new Register());
                    }

                    if (resReg[0].status == "110")
                    {
                        //به دلیل عدم تائید موبایل اطلاعات کاربر ارائه نشد
                        MyAlertsForm popE = new MyAlertsForm("خطا:", resReg[0].Message, "فعال سازی", "error");
                        await PopupNavigation.Instance.PushAsync(popE, true);
                        // Dashes are stripped from the trimmed mobile text before it is handed to
                        // the activation page.
                        await Navigation.PushModalAsync(new Active(tbMobile.Text.Trim().Replace("-", ""), ""));
                    }

                    if (resReg[0].status == "109")
                    {
                        Settings.Logination = true;
                        Settings.Activation = true;
                        Settings.CityId = resReg[0].Cityid;
                        Settings.MemberId = resReg[0].Memid;
                        Settings.FirstName = resReg[0].Fname;
                        Settings.LastName = resReg[0].Lname;
                        Settings.MemberPhoto = resReg[0].Photo;
                        Settings.Mobile = tbMobile.Text.Trim();

                        // A blank or "0" city id sends the user to SetCity. For example, a Cityid
                        // of " 12 " trims to "12" and opens MainPage instead.
                        if (resReg[0].Cityid.Trim().Length != 0 && resReg[0].Cityid.Trim() != "0")
                        {
                            await Navigation.PushModalAsync(new MainPage(""));
                        }
                        else
                        {
                            await Navigation.PushModalAsync(new SetCity(tbMobile.Text.Trim().Replace("-", "")));
                        }
                    }
                }
                catch
                {
                    MyAlertsForm popE = new MyAlertsForm("خطا:",
                    pubClass.GetPublicError.PublicError, "سعی دوباره", "error");

                    await PopupNavigation.Instance.PushAsync(popE, true);

                    // Resets the busy state that the try block may have left set when the failure
                    // came before the reset in the normal path.
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            else
            {
                // Each step lasts 50 ms, so one shake through the offsets -15, 15, -10, 10, -5 and
                // 5 takes about 300 ms. When both entries are blank, the mobile entry shakes first
                // and the password entry after it.
                uint t = 50;
                if (tbMobile.Text.Trim().Length == 0)
                {
                    tbMobile.PlaceholderColor = Color.FromHex("#ff6557");
                    await tbMobile.TranslateTo(-15, 0, t);
                    await tbMobile.TranslateTo(15, 0, t);
                    await tbMobile.TranslateTo(-10, 0, t);
                    await tbMobile.TranslateTo(10, 0, t);
                    await tbMobile.TranslateTo(-5, 0, t);
                    await tbMobile.TranslateTo(5, 0, t);
                    // Puts the entry back at its resting position after the last step, which ends
                    // at +5.
                    tbMobile.TranslationX = 0;
                }
                if (tbPassword.Text.Trim().Length == 0)
                {
                    tbPassword.PlaceholderColor = Color.FromHex("#ff6557");
                    await tbPassword.TranslateTo(-15, 0, t);
                    await tbPassword.TranslateTo(15, 0, t);
                    await tbPassword.TranslateTo(-10, 0, t);
                    await tbPassword.TranslateTo(10, 0, t);
                    await tbPassword.TranslateTo(-5, 0, t);
                    await tbPassword.TranslateTo(5, 0, t);
                    tbPassword.TranslationX = 0;
                }
            }
        }

        async void btnRegister_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Register());
        }

        async void btnForgot_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Forgot());
        }

        private void tbMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once the trimmed text reaches exactly 11 characters, the label changes to the
            // accepted colour and focus moves to the password entry. Any other length uses the
            // other colour.
            if (tbMobile.Text.Trim().Length == 11)
            {
                lblUsername.TextColor = Color.FromHex("#57c1b3");
                tbPassword.Focus();
            }
            else
            {
                lblUsername.TextColor = Color.FromHex("#ff6557");
            }
        }

        private void tbMobile_Unfocused(object sender, FocusEventArgs e)
        {
            // This call is not awaited, so the placeholder reset below runs while the content is
            // still sliding back to y = 0.
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250);

            // The placeholder comes back only when the entry was left empty. Typed text keeps its
            // label and its end alignment.
            if (tbMobile.Text.Trim().Length == 0)
            {
                tbMobile.Placeholder = "شماره موبایل";
                lblUsername.Text = "";
                tbMobile.HorizontalTextAlignment = TextAlignment.Start;
            }
        }

        private async void tbMobile_Focused(object sender, FocusEventArgs e)
        {
            // Moves the content 110 units up over 250 ms, and only then swaps the placeholder for
            // the label.
            await Content.LayoutTo(new Rectangle(0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);
            lblUsername.Text = "شماره موبایل";
            tbMobile.Placeholder = "";
            tbMobile.HorizontalTextAlignment = TextAlignment.End;
            await Task.Run(() => Task.Delay(1));
            // Focus is requested again after the layout animation and a short task hop, so the
            // entry ends up focused after the content has moved.
            tbMobile.Focus();
        }

        private async void tbPassword_Focused(object sender, FocusEventArgs e)
        {
            await Content.LayoutTo(new Rectangle(0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);
            lblPassword.Text = "رمز عبور";
            tbPassword.Placeholder = "";
            tbPassword.HorizontalTextAlignment = TextAlignment.End;
            await Task.Run(() => Task.Delay(1));
            tbPassword.Focus();
        }

        private void tbPassword_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250);

            if (tbPassword.Text.Trim().Length == 0)
            {
                tbPassword.Placeholder = "رمز عبور";
                lblPassword.Text = "";
                tbPassword.HorizontalTextAlignment = TextAlignment.Start;
            }
        }

        private void tbPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A password counts as long enough for the label colour only when it is more than 3
            // characters after trimming. For example, "abcd" passes and "abc" does not.
            if (tbPassword.Text.Trim().Length > 3)
            {
                lblPassword.TextColor = Color.FromHex("#57c1b3");
            }
            else
            {
                lblPassword.TextColor = Color.FromHex("#ff6557");
            }
        }
    }
}
