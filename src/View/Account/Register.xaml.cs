/*
 * Code-behind for a sign-up page that collects a first name, last name, an 11-character mobile
 * number and a password, checks them locally, then posts them through UserServices.PostUserAsync.
 * TextChanged handlers recolour each field's label as its length crosses the same limits the
 * register button checks. Focused and Unfocused handlers slide the page content up by 110 units
 * and swap the placeholder for a label above the field. The register handler disables the content
 * and sets IsBusy around the network call, then acts on the status string of the first result: it
 * shows an alert popup, or opens the login, main or Active page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Models;
using Rg.Plugins.Popup.Services;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        /// <summary>
        /// One service instance per page, used only by the register handler.
        /// </summary>
        private readonly UserServices _userServices = new UserServices();
        /// <summary>
        /// Holds the last server reply; only element 0 is ever read.
        /// </summary>
        public List<ResultsModel> resReg;
        public Register()
        {
            InitializeComponent();
            // Makes bindings declared in the XAML resolve against this page's own properties.
            this.BindingContext = this;
            this.IsBusy = false;
            this.Content.IsEnabled = true;
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does
            // nothing here and the user leaves only through the modal pages this page pushes.
            return true;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The focus call is queued on the main thread after a 1000 ms wait rather than run
            // directly inside OnAppearing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1000);
                tbName.Focus();
            });
            tbPassword.Placeholder = pubClass.En2Fa("رمز عبور 4 تا 6 رقم");
        }
        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            // Login is pushed modally on top of this page, which stays on the stack underneath.
            await Navigation.PushModalAsync(new Login());
        }

        private async void btnRegister_Clicked(object sender, EventArgs e)
        {
            // First check: if any field is empty after trimming, the else branch at the bottom
            // shakes the empty fields. If all are non-empty, the length rules are checked next:
            // name and family above 2, mobile exactly 11, password above 3.
            if (tbName.Text.Trim().Length != 0 && tbFamil.Text.Trim().Length != 0 && tbMobile.Text.Trim().Length != 0
                && tbPassword.Text.Trim().Length != 0)
            {
                // If all fields are filled but too short (for example a 10-digit mobile or a
                // 3-digit password), the else below says so.
                if (tbName.Text.Trim().Length > 2 && tbFamil.Text.Trim().Length > 2
                    && tbMobile.Text.Trim().Length == 11 && tbPassword.Text.Trim().Length > 3)
                {

                    // The try covers parsing as well as the request. A mobile with a non-digit,
                    // such as a dash, makes long.Parse throw into the catch. So does an empty
                    // reply list, when resReg[0] is read.
                    try
                    {
                        // Mobile is stored as a long, so a leading zero is dropped: "09123456789"
                        // becomes 9123456789. The password is sent untrimmed, although its length
                        // was checked after trimming.
                        var _user = new UserModel
                        {
                            Token = pubClass.GetToken.BaseApiToken,
                            Firstname = tbName.Text.Trim(),
                            Lastname = tbFamil.Text.Trim(),
                            Mobile = long.Parse(tbMobile.Text),
                            Password = tbPassword.Text,
                            RegisteredDevice = "Android"
                        };

                        // Disabling the content before the await stops a second tap from starting
                        // another request while this one runs. It is re-enabled just after the
                        // reply arrives, or in the catch.
                        this.Content.IsEnabled = false;
                        this.IsBusy = true;

                        resReg = await _userServices.PostUserAsync(_user);

                        this.IsBusy = false;
                        this.Content.IsEnabled = true;

                        // The four status checks are separate ifs, not else-ifs. A status other
                        // than "101" to "104" shows nothing and leaves the user on this page with
                        // the form enabled.
                        if (resReg[0].status == "101")//خطا
                        {
                            MyAlertsForm myAlertsForm = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                            await PopupNavigation.Instance.PushAsync(myAlertsForm);
                        }
                        if (resReg[0].status == "102")//موبایل تکراری
                        {
                            MyAlertsForm myAlertsForm = new MyAlertsForm("توجه:", resReg[0].Message, "ورود", "error");
                            await PopupNavigation.Instance.PushAsync(myAlertsForm);

                            // After the popup is pushed, the saved Logination setting picks the
                            // next page: MainPage with an empty argument, or Login.
                            if (Helpers.Settings.Logination)
                                await Navigation.PushModalAsync(new MainPage(""));
                            else
                            {
                                await Navigation.PushModalAsync(new Login());
                            }
                        }

                        if (resReg[0].status == "103")//نمایش فرم کد فعال سازی - ایجاد کد فعال سازی
                        {
                            // The Active page gets the mobile with dashes removed, plus the code
                            // from the reply. The "104" branch below passes an empty code instead.
                            await Navigation.PushModalAsync(new Active(tbMobile.Text.Trim().Replace("-", ""), resReg[0].code));
                        }
                        if (resReg[0].status == "104")//نمایش فعال سازی کد فعال- ارسال کد فعال سازی 
                        {
                            await Navigation.PushModalAsync(new Active(tbMobile.Text.Trim().Replace("-", ""), ""));
                        }
                    }
                    catch
                    {
                        // Any exception, from parsing, the request or the reply, shows the shared
                        // public error text and restores the form.
                        MyAlertsForm myAlertsForm = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(myAlertsForm);

                        this.IsBusy = false;
                        this.Content.IsEnabled = true;
                    }
                }
                else
                {
                    // Reached when every field has text but at least one breaks the length rules,
                    // for example a 10-digit mobile.
                    MyAlertsForm myAlertsForm = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای کلیه گزینه های فرم الزامی است!", "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(myAlertsForm);
                }
            }
            else
            {
                // Each shake step lasts 50 ms, so one field's six steps take about 300 ms. The
                // awaits run the fields one after another, so four empty fields take about 1.2 s
                // before the alert opens.
                uint timeout = 50;

                if (tbName.Text.Trim().Length == 0)
                {
                    // The placeholder is coloured with the same #ff6557 the label handlers use for
                    // invalid input.
                    tbName.PlaceholderColor = Color.FromHex("#ff6557");
                    await tbName.TranslateTo(-15, 0, timeout);
                    await tbName.TranslateTo(15, 0, timeout);
                    await tbName.TranslateTo(-10, 0, timeout);
                    await tbName.TranslateTo(10, 0, timeout);
                    await tbName.TranslateTo(-5, 0, timeout);
                    await tbName.TranslateTo(5, 0, timeout);
                    // The last step leaves the field at +5, so TranslationX is reset to put it
                    // back in place.
                    tbName.TranslationX = 0;
                }
                if (tbFamil.Text.Trim().Length == 0)
                {
                    tbFamil.PlaceholderColor= Color.FromHex("#ff6557");
                    await tbFamil.TranslateTo(-15, 0, timeout);
                    await tbFamil.TranslateTo(15, 0, timeout);
                    await tbFamil.TranslateTo(-10, 0, timeout);
                    await tbFamil.TranslateTo(10, 0, timeout);
                    await tbFamil.TranslateTo(-5, 0, timeout);
                    await tbFamil.TranslateTo(5, 0, timeout);
                    tbFamil.TranslationX = 0;
                }
                if (tbMobile.Text.Trim().Length == 0)
                {
                    tbMobile.PlaceholderColor = Color.FromHex("#ff6557");
                    await tbMobile.TranslateTo(-15, 0, timeout);
                    await tbMobile.TranslateTo(15, 0, timeout);
                    await tbMobile.TranslateTo(-10, 0, timeout);
                    await tbMobile.TranslateTo(10, 0, timeout);
                    await tbMobile.TranslateTo(-5, 0, timeout);
                    await tbMobile.TranslateTo(5, 0, timeout);
                    tbMobile.TranslationX = 0;
                }
                if (tbPassword.Text.Trim().Length == 0)
                {
                    tbPassword.PlaceholderColor = Color.FromHex("#ff6557");
                    await tbPassword.TranslateTo(-15, 0, timeout);
                    await tbPassword.TranslateTo(15, 0, timeout);
                    await tbPassword.TranslateTo(-10, 0, timeout);
                    await tbPassword.TranslateTo(10, 0, timeout);
                    await tbPassword.TranslateTo(-5, 0, timeout);
                    await tbPassword.TranslateTo(5, 0, timeout);
                    tbPassword.TranslationX = 0;
                }

                // The alert shows once, after all empty fields have shaken, whichever fields they
                // were.
                MyAlertsForm myAlertsForm = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای کلیه گزینه های فرم الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(myAlertsForm);
            }
        }
        private async void btnAgree_Clicked(object sender, EventArgs args)
        {
            await Navigation.PushModalAsync(new Agree());
        }

        private void tbMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The count uses the trimmed text, dashes included. Reaching exactly 11 characters
            // colours the label #57c1b3 and moves focus to the password. Any other length, shorter
            // or longer, sets #ff6557.
            if (tbMobile.Text.Trim().Length == 11)
            {
                lblMobile.TextColor = Color.FromHex("#57c1b3");
                tbPassword.Focus();
            }
            else
            {
                lblMobile.TextColor = Color.FromHex("#ff6557");
            }
        }

        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fewer than 3 characters is invalid here, the same limit as the register check of
            // more than 2.
            if (tbName.Text.Trim().Length < 3)
            {
                lblName.TextColor = Color.FromHex("#ff6557");
            }
            else
            {
                lblName.TextColor = Color.FromHex("#57c1b3");
            }
        }

        private void tbFamil_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbFamil.Text.Trim().Length < 3)
            {
                lblFamil.TextColor = Color.FromHex("#ff6557");
            }
            else
            {
                lblFamil.TextColor = Color.FromHex("#57c1b3");
            }
        }
        private async void tbName_Focused(object sender, FocusEventArgs e)
        {
            // Slides the whole content to y = -110 over 250 ms, and waits for the slide to finish
            // before switching the placeholder to the label.
            await Content.LayoutTo(new Rectangle(
                0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);


            lblName.Text = "نام";
            tbName.Placeholder = "";
            tbName.HorizontalTextAlignment = TextAlignment.Start;
            // Yields once through the thread pool before focusing the field again.
            await Task.Run(() => Task.Delay(1));
            tbName.Focus();
        }

        private void tbName_Unfocused(object sender, FocusEventArgs e)
        {
            // This slide back to y = 0 is not awaited, so the placeholder reset below runs while
            // the animation plays.
            Content.LayoutTo(new Rectangle(
                0, 00, Content.Bounds.Width, Content.Bounds.Height), 250);

            // The label text is cleared and the placeholder restored only when the field is left
            // empty. Otherwise the label stays above the typed value.
            if (tbName.Text.Trim().Length == 0)
            {
                tbName.Placeholder = "نام";
                lblName.Text = "";
                tbName.HorizontalTextAlignment = TextAlignment.Start;
            }
        }
        private async void tbFamil_Focused(object sender, FocusEventArgs e)
        {
            await Content.LayoutTo(new Rectangle(
                0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);


            lblFamil.Text = "نام خانوادگی";
            tbFamil.Placeholder = "";
            tbFamil.HorizontalTextAlignment = TextAlignment.Start;
            await Task.Run(() => Task.Delay(1));
            tbFamil.Focus();
        }

        private void tbFamil_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(
                0, 00, Content.Bounds.Width, Content.Bounds.Height), 250);

            if (tbFamil.Text.Trim().Length == 0)
            {
                tbFamil.Placeholder = "نام خانوادگی";
                lblFamil.Text = "";
                tbFamil.HorizontalTextAlignment = TextAlignment.Start;
            }
        }
        private async void tbMobile_Focused(object sender, FocusEventArgs e)
        {
            await Content.LayoutTo(new Rectangle(
                0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);

            lblMobile.Text = "شماره موبایل";
            tbMobile.Placeholder = "";
            // The mobile text is centred while the field is focused. It goes back to Start only if
            // the field is left empty.
            tbMobile.HorizontalTextAlignment = TextAlignment.Center;
            await Task.Run(() => Task.Delay(1));
            tbMobile.Focus();
        }

        private void tbMobile_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(
                0, 00, Content.Bounds.Width, Content.Bounds.Height), 250);

            if (tbMobile.Text.Trim().Length == 0)
            {
                tbMobile.Placeholder = "شماره موبایل";
                lblMobile.Text = "";
                tbMobile.HorizontalTextAlignment = TextAlignment.Start;
            }
        }
        private async void tbPassword_Focused(object sender, FocusEventArgs e)
        {

            await Content.LayoutTo(new Rectangle(
                   0, -110, Content.Bounds.Width, Content.Bounds.Height), 250);


            // The label uses the same En2Fa-processed text that OnAppearing gives the placeholder.
            lblPassword.Text = pubClass.En2Fa("رمز عبور 4 تا 6 رقم");
            tbPassword.Placeholder = "";
            tbPassword.HorizontalTextAlignment = TextAlignment.Center;
            await Task.Run(() => Task.Delay(1));
            tbPassword.Focus();
        }

        private void tbPassword_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(
                0, 00, Content.Bounds.Width, Content.Bounds.Height), 250);

            if (tbPassword.Text.Trim().Length == 0)
            {
                tbPassword.Placeholder = "رمز عبور 4 تا 6 عدد";
                lblPassword.Text = "";
                tbPassword.HorizontalTextAlignment = TextAlignment.Start;
            }
        }

        private void tbPassword_TextChanged(object sender, TextChangedEventArgs e)
        {
            // More than 3 characters counts as valid, matching the register check.
            if (tbPassword.Text.Trim().Length > 3)
            {
                lblPassword.TextColor = Color.FromHex("#57c1b3");
            }
            else
            {
                lblPassword.TextColor = Color.FromHex("#ff6557");
            }

            // At exactly 6 characters the password field gives up focus and focus moves to the
            // register button.
            if (tbPassword.Text.Trim().Length == 6)
            {
                tbPassword.Unfocus();
                btnRegister.Focus();
            }
        }
    }
}
