/*
 * Checkout page that shows the order total, fills a picker with the member's payment types, lets
 * the user apply a discount code and then places the order. Member id, pickup and delivery
 * details, discount id and item count are read from and written to the shared Settings store. The
 * next-level handler refuses to continue unless all of those stored fields are set. A bank payment
 * type opens the browser on a query-string URL built from those settings. Credit and cash types
 * post a model through the service and act on the returned status: a retryable error keeps the
 * stored order, while a finished order clears it and opens the Realized page.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentOrder : ContentPage
    {
        /// <summary>
        /// Single service instance used by the payment-type load, the discount lookup and both
        /// payment posts on this page.
        /// </summary>
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        /// <summary>
        /// Filled by LoadViewPayTypes; only the pt list of its first element feeds the payment type
        /// picker.
        /// </summary>
        public List<ViewPayTypesModel> PayTypes;
        /// <summary>
        /// Result of the last discount lookup; its first element supplies the stored discount id
        /// and the new displayed amount.
        /// </summary>
        public List<SubmitDiscountModel> discount;
        /// <summary>
        /// Response of the last credit or cash post; only the first element's status, Message and
        /// OrderId are read.
        /// </summary>
        public List<ResultsModel> resReg;

        /// <summary>
        /// amount is the order total as text; it is shown through En2Fa with the currency suffix
        /// appended, and is replaced on screen if a discount succeeds.
        /// </summary>
        public PaymentOrder(string amount)
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML read page members such as IsBusy.
            BindingContext = this;

            IsBusy = false;
            Content.IsEnabled = true;

            Content.IsEnabled = false;
            IsBusy = true;

            // Set shopping cart image
            imgCart.Source = "b" + Settings.NumItems + ".png";

            // LoadViewPayTypes is async void, so the constructor does not wait for it; the picker
            // can be filled after the constructor has returned.
            LoadViewPayTypes();

            IsBusy = false;
            Content.IsEnabled = true;

            lblAmount.Text = pubClass.En2Fa(amount) + " تومان";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true tells Xamarin.Forms the press was handled, so the hardware back
            // button never pops this page.
            return true;    //Do not hit the back button!!!!
        }

        /// <summary>
        /// Rebuilds the toolbar from scratch with the app logo, a cart button labelled with the
        /// item count that opens ViewCart, and a spacer icon; clearing first keeps repeated calls
        /// from stacking duplicate items.
        /// </summary>
        private void SetToolbarItems()
        {
            ToolbarItems.Clear();

            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1,
            };
            ToolbarItems.Add(logo);

            // Set basket button
            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems + ".png", async () => { await Navigation.PushAsync(new ViewCart()); }, ToolbarItemOrder.Default, 0));

            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority = 0,
            };
            ToolbarItems.Add(spaceView);
        }

        /// <summary>
        /// Does nothing when MemberId is blank; a failed call or an empty result list, which makes
        /// the index below throw, both end in the generic error popup.
        /// </summary>
        public async void LoadViewPayTypes()
        {
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    // get list
                    PayTypes = await _rendatiaServices.GetViewPayTypesAsync(Settings.MemberId);
                    ddlPaymentType.ItemsSource = PayTypes[0].pt;
                }
                catch
                {
                    MyAlertsForm alertPopup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Settings.Did is reset to 0 first, so a missing or failed code never leaves an earlier
        /// discount attached to the order that btnNextLevel_Clicked submits.
        /// </summary>
        private async void btnTakhfif_Clicked(object sender, System.EventArgs e)
        {
            Content.IsEnabled = false;
            IsBusy = true;

            Settings.Did = 0;

            // A null Text is checked before Trim so an untouched entry box reaches the no-code
            // popup instead of throwing.
            if (Settings.MemberId.Trim().Length != 0 && tbTakhfifCode.Text != null && tbTakhfifCode.Text.Trim().Length != 0)
            {
                try
                {
                    // get list
                    discount = await _rendatiaServices.GetSubmitDiscountAsync(tbTakhfifCode.Text.Trim(), Settings.MemberId);

                    // If the returned list is empty the index throws here, Did stays 0 and the
                    // error popup shows.
                    Settings.Did = discount[0].DId;

                    // Only the label changes; the payment requests carry the discount id, not this
                    // figure.
                    lblAmount.Text = pubClass.En2Fa(discount[0].DisCount) + " تومان";
                }
                catch
                {
                    MyAlertsForm alertPopup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                    IsBusy = false;
                    Content.IsEnabled = true;
                }
            }
            else
            {
                MyAlertsForm alertPopup = new MyAlertsForm("خطا:", "هیچ کد تخفیفی وارد نشده است.", "ادامه", "error");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
            }

            // Reached after whichever branch ran, including after the error popups, so the page is
            // unlocked when the handler ends.
            IsBusy = false;
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Checks the picker and the stored addresses, then branches on the selected item's Id: 1
        /// opens the bank page in a browser, 0 posts a credit payment and 3 posts a cash payment.
        /// </summary>
        private async void btnNextLevel_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is picked.
                if (ddlPaymentType.SelectedIndex != -1)
                {
                    // All eight source and destination fields are required: both address ids
                    // non-zero and every text field non-blank; otherwise the popup below shows and
                    // nothing is sent.
                    if (Settings.SrcAddId != 0 && Settings.SrcAddress.Trim().Length != 0 && Settings.SrcDate.Trim().Length != 0 && Settings.SrcTime.Trim().Length != 0
                       && Settings.DstAddId != 0 && Settings.DstAddress.Trim().Length != 0 && Settings.DstDate.Trim().Length != 0 && Settings.DstTime.Trim().Length != 0)
                    {
                        Content.IsEnabled = false;
                        IsBusy = true;

                        // as yields null for an item of another type; reading Id would then throw
                        // and land in the outer catch.
                        var ptypes = ddlPaymentType.SelectedItem as PayTypes;

                        // The order goes to a web page instead of the API; each string setting
                        // passes through Uri.EscapeDataString so spaces or non-ASCII text survive
                        // the query, while the numeric ids are appended as they are.
                        if (ptypes.Id == 1)     //منایش صفحه بانک
                        {
                            // open web browser to show payment page
                            string AdrMainUrlPayment = "http://payment.shop.example/OnlinePay/GetDataFromApp.aspx?MemId=" + Uri.EscapeDataString(Settings.MemberId) + "&SrcAddId=" + Settings.SrcAddId + "&SrcAddress=" + Uri.EscapeDataString(Settings.SrcAddress)
                            + "&SrcDate=" + Uri.EscapeDataString(Settings.SrcDate) + "&SrcTime=" + Uri.EscapeDataString(Settings.SrcTime) + "&DstAddId=" + Settings.DstAddId + "&DstAddress=" + Uri.EscapeDataString(Settings.DstAddress) + "&DstDate=" + Uri.EscapeDataString(Settings.DstDate)
                            + "&DstTime=" + Uri.EscapeDataString(Settings.DstTime) + "&DId=" + Settings.Did;
                            // Nothing waits for the browser's payment result, so the page just
                            // unlocks and the stored settings are kept.
                            Device.OpenUri(new Uri(AdrMainUrlPayment));

                            IsBusy = false;
                            Content.IsEnabled = true;
                        }
                        else    //بقیه حالت ها
                        {
                            // Set by the catch so the error popup can be awaited after the try
                            // block has ended.
                            int errPostPayCC = 0;   //for check try and catch

                            try
                            {
                                // MemId comes from Int64.Parse of the trimmed member id, so a
                                // non-numeric id throws into the catch below, as does
                                // GetLocalIPAddress when it finds no IPv4 address.
                                if (ptypes.Id == 0) // پرداخت با کارت اعتباری
                                {
                                    PayCreditModel pcc = new PayCreditModel
                                    {
                                        Token = pubClass.GetToken.BaseApiToken,
                                        MemId = Int64.Parse(Settings.MemberId.Trim()),
                                        IP = GetLocalIPAddress(),
                                        SrcAddId = Settings.SrcAddId,
                                        SrcAddress = Settings.SrcAddress,
                                        SrcDate = Settings.SrcDate,
                                        SrcTime = Settings.SrcTime,
                                        DstAddId = Settings.DstAddId,
                                        DstAddress = Settings.DstAddress,
                                        DstDate = Settings.DstDate,
                                        DstTime = Settings.DstTime,
                                        Did = Settings.Did,
                                        OrderedDevice = "Android"
                                    };

                                    // get list
                                    resReg = await _rendatiaServices.PostPayCreditAsync(pcc);
                                }
                                else if (ptypes.Id == 3) // پرداخت نقدی
                                {
                                    // Same fields as the credit model, posted to PostPayCachAsync
                                    // instead.
                                    PayCachModel pc = new PayCachModel
                                    {
                                        Token = pubClass.GetToken.BaseApiToken,
                                        MemId = Int64.Parse(Settings.MemberId.Trim()),
                                        IP = GetLocalIPAddress(),
                                        SrcAddId = Settings.SrcAddId,
                                        SrcAddress = Settings.SrcAddress,
                                        SrcDate = Settings.SrcDate,
                                        SrcTime = Settings.SrcTime,
                                        DstAddId = Settings.DstAddId,
                                        DstAddress = Settings.DstAddress,
                                        DstDate = Settings.DstDate,
                                        DstTime = Settings.DstTime,
                                        Did = Settings.Did,
                                        OrderedDevice = "Android"
                                    };

                                    // get list
                                    resReg = await _rendatiaServices.PostPayCachAsync(pc);
                                }

                                // The page is unlocked before the status is examined, so the retry
                                // popups appear over an enabled page.
                                IsBusy = false;
                                Content.IsEnabled = true;

                                // These four statuses show the server's Message and leave every
                                // stored setting in place so the user can try again.
                                if (resReg[0].status == "101" || resReg[0].status == "122" || resReg[0].status == "125" || resReg[0].status == "126")
                                {
                                    MyAlertsForm alertPopup = new MyAlertsForm("خطا:", resReg[0].Message, "سعی مجدد", "error");
                                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                                }

                                // These two statuses end the order: the stored addresses, discount
                                // id and item count are cleared so the next order starts empty,
                                // then Realized opens with the order id passed through Fa2En.
                                if (resReg[0].status == "123" || resReg[0].status == "124")
                                {
                                    Content.IsEnabled = false;
                                    IsBusy = true;

                                    //Reset Settings
                                    Settings.SrcAddId = 0;
                                    Settings.SrcAddress = "";
                                    Settings.SrcDate = "";
                                    Settings.SrcTime = "";
                                    Settings.DstAddId = 0;
                                    Settings.DstAddress = "";
                                    Settings.DstDate = "";
                                    Settings.DstTime = "";
                                    Settings.Did = 0;
                                    Settings.NumItems = 0;

                                    MyAlertsForm alertPopup = new MyAlertsForm("خطا:", resReg[0].Message + " - شماره سفارش: " + resReg[0].OrderId, "ادامه", "error");

                                    await Navigation.PushAsync(new Realized(pubClass.Fa2En(resReg[0].OrderId)));
                                    // With NumItems now 0 this sets the image to b0.png.
                                    imgCart.Source = "b" + Settings.NumItems + ".png";

                                    IsBusy = false;
                                    Content.IsEnabled = true;
                                }
                            }
                            catch
                            {
                                errPostPayCC = 1;
                            }

                            if (errPostPayCC == 1)
                            {
                                MyAlertsForm alertPopup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                                IsBusy = false;
                                Content.IsEnabled = true;
                                return;
                            }
                        }
                    }
                    else
                    {
                        MyAlertsForm alertPopup = new MyAlertsForm("خطا:", "هیچ خدماتی انتخاب نشده است!", "ادامه ...", "error");
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                        return;
                    }
                }
                else
                {
                    MyAlertsForm alertPopup = new MyAlertsForm("خطا:", "هیچ نوع پرداختی انتخاب نشده است!", "سعی دوباره", "error");
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
                }
            }
            catch
            {
                // Catches failures outside the inner payment try, such as a null selected item or
                // a popup push that throws.
                MyAlertsForm alertPopup = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(alertPopup);
            }
        }

        public static string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("IP Not Found!");
        }

        private async void btnImgCart_Clicked(object sender, System.EventArgs e)
        {
            // Opens the cart page on top of this one.
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
