/*
 * Shows a sharing page that loads a member-specific web page into a WebView and offers buttons
 * that share an invite message through SMS, Telegram, email or WhatsApp. Links in the web page
 * that use one of those schemes are handed to the device instead of loading in the WebView. The
 * buttons build the same kind of URI directly, from the message text with the user's mobile number
 * appended to the invite link. Cart icons are chosen by item count from Settings.
 */
using Belvotix.Mobile.Helpers;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Share : ContentPage
    {
        public Share()
        {
            InitializeComponent();

            // Binds XAML expressions to the page's own properties, such as IsBusy.
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;
            Content.IsEnabled = false;
            IsBusy = true;
            // The icon name comes from the cart count: NumItems 3 gives "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
            webPageShare.HeightRequest = 620;
            // The page is chosen by Settings.MemberId, passed as the Id query value.
            webPageShare.Source = "https://belvotix.example/share.aspx?Id=" + Settings.MemberId;
            IsBusy = false;
            Content.IsEnabled = true;
        }
        /// <summary>
        /// Clearing first keeps repeated calls from stacking duplicate toolbar items.
        /// </summary>
        private void SetToolbarItems()
        {
            ToolbarItems.Clear();
            ToolbarItems.Add(
              new ToolbarItem
              {
                  Icon = pubClass.GetNameApp.BaseAppIcon,
                  Priority = 1
              });
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }));
            ToolbarItems.Add(
              new ToolbarItem
              {
                  Icon = "space64.png",
                  Priority = 0
              });
        }
        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ViewCart());
        }

        private void webPageShare_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Lowercasing makes the scheme match case-insensitive, and Contains matches it
            // anywhere in the URL.
            if (e.Url.ToLower().Contains("sms:") || e.Url.ToLower().Contains("tg://") || e.Url.ToLower().Contains("mailto:") || e.Url.ToLower().Contains("whatsapp://"))
            {
                // If the device cannot open the URI, the exception is ignored and the page stays
                // put.
                try
                {
                    Device.OpenUri(new Uri(e.Url));
                }
                catch (Exception)
                {
                }
                // Cancelling keeps the WebView from trying to load the external scheme itself.
                e.Cancel = true;
            }
        }

        private void btnCommenting_Clicked(object sender, EventArgs e)
        {
            // Each share button sends the same message and mobile-number link; only the scheme and
            // parameter prefix differ.
            Device.OpenUri(new Uri("sms:&body=" + "با این لینک تو بخار ثبت نام کن و ۸,۰۰۰ تومان اعتبار بگیر. با بخار می‌تونی خیلی راحت به کارهای دیگه برسی. https://www.belvotix.example/member-invite/" + Settings.Mobile));
        }

        private void btnTelegram_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("tg://msg?" + "text=" + "با این لینک تو بخار ثبت نام کن و ۸,۰۰۰ تومان اعتبار بگیر. با بخار می‌تونی خیلی راحت به کارهای دیگه برسی. https://www.belvotix.example/member-invite/" + Settings.Mobile));
        }

        private void btnEnvelope_Clicked(object sender, EventArgs e)
        {
            // Email is the only channel given a subject, placed before the body.
            Device.OpenUri(new Uri("mailto:?subject=بخار | Belvotix&body=" + "با این لینک تو بخار ثبت نام کن و ۸,۰۰۰ تومان اعتبار بگیر. با بخار می‌تونی خیلی راحت به کارهای دیگه برسی. https://www.belvotix.example/member-invite/" + Settings.Mobile));
        }

        private void btnWhatsapp_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("whatsapp://send?" + "text=" + "با این لینک تو بخار ثبت نام کن و ۸,۰۰۰ تومان اعتبار بگیر. با بخار می‌تونی خیلی راحت به کارهای دیگه برسی. https://www.belvotix.example/member-invite/" + Settings.Mobile));
        }
    }
}
