/*
 * Requests a password-reset SMS for a mobile number and routes the user by the status code the
 * server returns. The send handler checks for empty input, builds a user model with the API token
 * and the number as a long, and awaits the user service while the page is busy and disabled.
 * Status 101 shows the server message, 111 shows it and opens registration, and 112 or 113 opens
 * the reset page with the typed number. Any exception shows the shared error text and re-enables
 * the page. Focus handlers slide the content up and back, and text changes recolor the entry
 * border.
 */
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Forgot : ContentPage
    {
        /// <summary>
        /// Holds the result list from the last send request; only its first element is ever read.
        /// </summary>
        public List<ResultsModel> resReg;
        private readonly UserServices _userServices = new UserServices();
        public Forgot()
        {
            InitializeComponent();
            BindingContext = this;
            IsBusy = false;
            tbMobile.Focus();
        }
        protected override void OnAppearing()
        {

        }
        //دکمه ارسال پیامک
        async void btnSMS_Clicked(object sender, EventArgs e)
        {
            // A whitespace-only entry counts as empty here.
            if (tbMobile.Text.Trim().Length.Equals(0))
            {
                //نمایش پیام خطا
                var popupPage = new MyAlertsForm("خطا:", "درج شماره موبایل الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(popupPage, true);
                return;
            }
            else
            {
                try
                {
                    // Text that is not an Int64 makes Convert throw, which lands in the catch
                    // below; a leading zero is dropped, so "09121234567" is sent as 9121234567.
                    UserModel _user = new UserModel()
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        Mobile = Convert.ToInt64(tbMobile.Text)
                    };

                    //غمیر فعال بودن صفحه جمع آوری
                    Content.IsEnabled = false;
                    // Busy and disabled only while awaiting the server; the catch restores both if
                    // the call throws.
                    IsBusy = true;
                    resReg = await _userServices.PostForgotUserAsync(_user);
                    IsBusy = false;
                    Content.IsEnabled = true;

                    //نمایش خطا در ثبت نام
                    if (resReg[0].status == "101")
                    {
                        //نمایش پیام خطا
                        var popupPage = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(popupPage, true);
                        return;
                    }

                    //نمایش خطا در ثبت نام موبایل عدم انتحاب نال
                    if (resReg[0].status == "111")
                    {
                        //نمایش پیام خطا
                        var popupPage = new MyAlertsForm("خطا:", resReg[0].Message, "ثبت نام", "error");
                        await PopupNavigation.Instance.PushAsync(popupPage, true);
                        // Execution continues after this push, but status 111 cannot match the
                        // later check.
                        await Navigation.PushModalAsync(new Register());
                    }

                    //موفقیت آمیز بودن اعمال تغییر در نام و فرستادن پیامک
                    if (resReg[0].status == "112" || resReg[0].status == "113")
                    {
                        // Passes the trimmed text, not the parsed number, so any leading zero is
                        // kept.
                        await Navigation.PushModalAsync(new Reset(tbMobile.Text.Trim()));
                    }
                }
                catch (Exception)
                {
                    //نمایش پیام خطا
                    var popupPage = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(popupPage, true);
                    IsBusy = false;
                    Content.IsEnabled = true;
                    return;
                }
            }
        }

        //دکمه بازگشت
        async void btnReturn_Clicked(object sender, EventArgs e)
        {
            //افزودن فرم ورود به سیستم
            await Navigation.PushModalAsync(new Login());
            return;
        }

        //اصلاح صفحه هنگام نمایش صفحه کلید
        void Entry_Focused(object sender, FocusEventArgs e)
        {
            // Moves the content up 120 units over 250 ms while the entry has focus.
            Content.LayoutTo(new Rectangle(0, -120, Content.Bounds.Width, Content.Bounds.Height), 250);

        }

        //بازگرداندن به حالت اولیه
        void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250);

        }

        //تغیر رنگ کادر در زمان نوشتن
        void tbMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Green at exactly 11 characters after trimming, red otherwise; the send button does
            // not check this length.
            if (tbMobile.Text.Trim().Length == 11)
            {
                tbMobile.BorderColor = Color.Green;
            }
            else
            {
                tbMobile.BorderColor = Color.Red;
            }
        }
    }
}
