/*
 * Swallows the hardware back button, so the return button, which opens the registration form as a
 * modal page, is the only way off this page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Agree : ContentPage
    {
        public Agree()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it is ignored.
            return true;
        }
        async void btnReturn_Clicked(object sender, EventArgs e)
        {
            //افزودن فرم ثبت نام به صفحه
            await Navigation.PushModalAsync(new Register());

        }
    }
}
