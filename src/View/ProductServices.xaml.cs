/*
 * Shows the services offered for one product variant, lets the user switch them on or off, and
 * posts the chosen set to the cart. When the page appears, it downloads the variants for the
 * product id given to the constructor and binds them to the picker. Setting the picker index
 * triggers the selection handler, which builds one switch row per service. Each switch's Toggled
 * handler keeps three page fields in step: the running price total, the comma-wrapped list of
 * chosen service ids, and the list of slot numbers that chosen services block. The add-to-cart
 * button sends those fields with the member and product ids, and on success updates the stored
 * cart totals and closes the page.
 */
using Belvotix.Mobile.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Helpers;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductServices : ContentPage
    {

        /// <summary>
        /// Holds the server reply from the last add-to-cart post; only its first entry is read.
        /// </summary>
        public List<ResultsModel> resReg;
        /// <summary>
        /// Product id from the constructor, passed to the service download and parsed as an int
        /// when adding to the cart.
        /// </summary>
        private string prdId;
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        /// <summary>
        /// Variants of the product in picker order; the picker's SelectedIndex indexes this list,
        /// and each entry's Services list supplies the switch rows.
        /// </summary>
        public List<ProductServicesModel> PrdServices;
        /// <summary>
        /// Sum of the prices of switched-on services, parsed back from the price labels; reset to 0
        /// whenever a variant's rows are rebuilt.
        /// </summary>
        int amount = 0;
        /// <summary>
        /// Chosen ids, each followed by a comma after one leading comma, for example ",12,15,", so
        /// removing ",12," leaves ",15,". A value of just "," means nothing is chosen.
        /// </summary>
        string svcIds = ",";
        string[] disItems2;
        /// <summary>
        /// Concatenation of the blocked-slot lists of the switched-on services; slot x counts as
        /// blocked when ","+x+"," occurs in it.
        /// </summary>
        string disItems = "";
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Input is disabled before the download, so nothing can be toggled or added while the
            // rows are cleared and rebuilt.
            this.Content.IsEnabled = false;
            IsBusy = true;
            // Rows from the previous visit are removed; the picker assignment in
            // LoadProductsServices builds them again, so choices do not survive a return to this
            // page.
            mystack.Children.Clear();
            // Awaited, so IsBusy and IsEnabled are reset only once the download has finished.
            await LoadProductsServices(prdId);
            IsBusy = false;
            this.Content.IsEnabled = true;
            // The cart icon is picked by item count on every appearance, for example a count of 3
            // loads "b3.png".
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";
        }

        /// <summary>
        /// Only stores the product id and shows the title; the download waits for OnAppearing.
        /// </summary>
        public ProductServices(string pidCode,string prdTitle)
        {
            InitializeComponent();
            BindingContext = this;
            IsBusy = false;
            this.Content.IsEnabled = true;
            prdId = pidCode;
            lblProductTitle.Text = prdTitle;
            // The total label starts at zero in Persian digits until a switch changes it.
            lblAmount.Text = pubClass.En2Fa("0");
        }

        public async Task LoadProductsServices(string pid)
        {
            // With no stored member id nothing is downloaded, so the picker stays empty and no
            // rows are built.
            if (Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    PrdServices = await _rendatiaServices.GetProductServicesAsync(pid);
                    ddlProducts.ItemsSource = PrdServices;
                    // Setting index 0 raises SelectedIndexChanged, which calls LoadServices(0) to
                    // build the first variant's rows.
                    ddlProducts.SelectedIndex = 0;
                    // An empty title on the first variant hides the picker and its label, leaving
                    // that variant's services as the only choice. An empty list throws on
                    // PrdServices[0] and goes to the catch.
                    if (PrdServices[0].PdTitle.Trim().Length == 0) { ddlProducts.IsVisible = false; lbl2Point.IsVisible = false; } else { ddlProducts.IsVisible = true; lbl2Point.IsVisible = true; }
                }
                catch
                {
                    // Any failure of the download or binding shows the general error popup and
                    // re-enables the page.
                    MyAlertsForm pop = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(pop);
                    IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the switch rows for one variant and first clears every selection field, so
        /// choices never carry over between variants. The arrays are local to this call and are
        /// captured by each row's Toggled handler, which uses them to grey or re-enable the other
        /// rows.
        /// </summary>
        private async void LoadServices(int variantIndex)
        {
            try {
                mystack.Children.Clear();
                amount = 0;
                svcIds = ",";
                disItems = "";
                lblAmount.Text = pubClass.En2Fa("0");
                if (PrdServices[variantIndex].Services.Count > 0)
                {
                        // The loop always tries 25 service positions. Positions past the end of
                        // the Services list throw and are skipped by the inner catch. Since the
                        // arrays are indexed by SId, a row is shown only when its SId lies between
                        // 0 and 24.
                        int cnt = 25;
                        Switch[] swt = new Switch[cnt];
                        Label[] lblTitle = new Label[cnt];
                        Label[] lblPrice = new Label[cnt];
                        // strDisItems holds each slot's own blocked list, while strDisCheck holds
                        // it only while that slot's switch is on, so the blocked set can be
                        // rebuilt when one switch is turned off.
                        string[] strDisItems = new string[cnt];
                        string[] strDisCheck = new string[cnt];
                        for (int c = 0; c < cnt; c++)
                    {      
                        try {
                            string id = PrdServices[variantIndex].Services[c].Id.ToString();
                            string title = PrdServices[variantIndex].Services[c].Title.ToString();
                            string price = PrdServices[variantIndex].Services[c].Price.ToString();
                            string dis = PrdServices[variantIndex].Services[c].DisabledServices.ToString();
                            string sid = PrdServices[variantIndex].Services[c].SId.ToString();
                            StackLayout myStack = new StackLayout();
                            myStack.Orientation = StackOrientation.Horizontal;
                            myStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                            myStack.Spacing = 5;

                            // Arrays are indexed by SId rather than by loop position, because the
                            // blocked lists name slots by these numbers.
                            strDisItems[int.Parse(sid)] = dis;
                            lblTitle[int.Parse(sid)] = new Label();
                            lblTitle[int.Parse(sid)].Text = title;
                            lblTitle[int.Parse(sid)].HorizontalOptions = LayoutOptions.FillAndExpand;
                            lblTitle[int.Parse(sid)].HorizontalTextAlignment = TextAlignment.Start;
                            lblTitle[int.Parse(sid)].TextColor = Color.Black;

                            lblPrice[int.Parse(sid)] = new Label();
                            // The Toggled handler reads the price back from this text, converting
                            // digits and stripping commas and the currency word.
                            lblPrice[int.Parse(sid)].Text = pubClass.En2Fa(price) + " تومان";
                            lblPrice[int.Parse(sid)].VerticalOptions = LayoutOptions.EndAndExpand;
                            lblPrice[int.Parse(sid)].TextColor = Color.Black;

                            swt[int.Parse(sid)] = new Switch();
                            swt[int.Parse(sid)].IsEnabled = true;
                            // Each handler captures this row's id, sid and blocked list, plus the
                            // shared arrays, so one handler serves exactly one row.
                            swt[int.Parse(sid)].Toggled += (object sender, ToggledEventArgs e) =>
                            {
                                try {
                                Switch swtx = sender as Switch;
                                if (swtx.IsToggled == false)
                                {
                                    // Switched off: this slot's list is dropped and disItems is
                                    // rebuilt from the slots still on. Null entries throw on Trim
                                    // and are skipped. Example: slots 2 (",5,") and 4 (",7,") on,
                                    // then 2 off, gives ",7,".
                                    strDisCheck[int.Parse(sid)] = null;
                                    disItems = "";
                                    for (int p = 0; p < cnt; p++)
                                    {
                                        try
                                        {
                                            if (strDisCheck[p].Trim().Length > 0)
                                            {
                                                disItems += strDisCheck[p].Trim();
                                            }
                                        }
                                        catch { }
                                    }
                                    // Joining ",5," and ",7," gives ",5,,7,", and collapsing
                                    // double commas yields ",5,7,", so each id stays comma-wrapped
                                    // for the Contains checks.
                                    try { disItems = disItems.Replace(",,", ","); } catch { }
                                    // The price is subtracted as read back from the label, for
                                    // example 12500, so the label text and the running total must
                                    // stay in the same format.
                                    amount -= int.Parse(pubClass.Fa2En(lblPrice[int.Parse(sid)].Text).Replace(",", "").Replace("تومان","").Trim());
                                    // Removes only this id, for example ",12,15," loses 12 and
                                    // becomes ",15,".
                                    svcIds = svcIds.Replace("," + id + ",", ",");

                                    // If anything is still blocked or chosen, every slot is
                                    // re-enabled or greyed against the new set. If nothing is
                                    // chosen, all switches are reset to off.
                                    if (disItems.Replace(",", "").Trim().Replace(",0,", ",").Length > 0 || svcIds.Trim() != ",")
                                    {
                                        for (int x = 0; x < cnt; x++)
                                        {
                                            // Slots still blocked by another switched-on service
                                            // stay greyed; all other slots are re-enabled.
                                            if (disItems.Replace(",,", ",").Contains("," + x.ToString() + ","))
                                            {
                                                try
                                                {
                                                    swt[x].IsEnabled = false;
                                                    lblTitle[x].TextColor = Color.Silver;
                                                    lblPrice[x].TextColor = Color.Silver;
                                                }
                                                catch { }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    swt[x].IsEnabled = true;
                                                    lblTitle[x].TextColor = Color.Black;
                                                    lblPrice[x].TextColor = Color.Black;
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int x = 0; x < cnt; x++)
                                        {
                                            try
                                            {
                                                swt[x].IsEnabled = true;
                                                swt[x].IsToggled = false;
                                                lblTitle[x].TextColor = Color.Black;
                                                lblPrice[x].TextColor = Color.Black;
                                            }
                                            catch { }
                                        }
                                    }
                                }
                                
                                if (swtx.IsToggled == true)
                                {
                                    // Switched on: the price is added, the id appended, and this
                                    // slot's blocked list recorded so it can be removed later when
                                    // switched off.
                                    amount += int.Parse(pubClass.Fa2En(lblPrice[int.Parse(sid)].Text).Replace(",", "").Replace("تومان", "").Trim());
                                    svcIds = svcIds + id + ",";
                                    strDisCheck[int.Parse(sid)] = strDisItems[int.Parse(sid)];
                                    // For example, disItems ",5," plus dis ",7," becomes ",5,,7,"
                                    // and then ",5,7,".
                                    try { disItems += dis.Trim(); disItems = disItems.Replace(",,", ","); } catch { }
                                    // Only slots to block are touched here; turning a switch on
                                    // can add blocks but never lift one, so the other rows keep
                                    // their state.
                                    for (int x = 0; x < cnt; x++)
                                        {
                                            if (disItems.Replace(",,",",").Contains("," + x.ToString() + ","))
                                            {
                                                try
                                                {
                                                    swt[x].IsEnabled = false;
                                                    lblTitle[x].TextColor = Color.Silver;
                                                    lblPrice[x].TextColor = Color.Silver;
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                } catch { }
                                // This runs after both branches. Once no ids are blocked and no
                                // service is chosen, every switch is reset to off and enabled.
                                if (disItems.Replace(",", "").Trim().Length == 0 && svcIds.Trim() == ",")
                            {
                                for (int x = 0; x < cnt; x++)
                                {
                                    try
                                    {
                                        swt[x].IsEnabled = true;
                                        swt[x].IsToggled = false;
                                        lblTitle[x].TextColor = Color.Black;
                                        lblPrice[x].TextColor = Color.Black;
                                    }
                                    catch { }
                                }
                            }
                            // Shown with thousands separators, for example 12500 is shown as
                            // "12,500" in Persian digits. The Toggled handler strips these separators
                            // when parsing.
                            lblAmount.Text = pubClass.En2Fa(amount.ToString("N0"));
                            };

                            swt[int.Parse(sid)].HorizontalOptions = LayoutOptions.Start;

                            StackLayout myStackLeft = new StackLayout();
                            myStackLeft.Orientation = StackOrientation.Vertical;
                            myStackLeft.HorizontalOptions = LayoutOptions.FillAndExpand;
                            myStackLeft.Spacing = 0;
                            // Each row shows the switch, then the title, then the price, side by
                            // side, and is added to the page's list in loop order.
                            myStack.Children.Add(swt[int.Parse(sid)]);
                            myStack.Children.Add(lblTitle[int.Parse(sid)]);
                            myStack.Children.Add(lblPrice[int.Parse(sid)]);
                            mystack.Children.Add(myStack);
                        }
                        catch { }
                    }
                }
            }
            catch
            {
                // Failures outside a single row, such as a bad variant index, show the general
                // error popup.
                MyAlertsForm pop = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(pop);
                IsBusy = false;
                this.Content.IsEnabled = true;
            }
        }

        async void btnAddToCard_Clicked(object sender, EventArgs e)
        {
            // Adding needs a nonzero total, at least one chosen id and a stored member id;
            // otherwise the "no service selected" popup is shown. A selection whose prices sum to
            // 0 is refused as well.
            if (amount != 0 && svcIds.Trim().Length > 0 && svcIds.Trim() != "," && Settings.MemberId.Trim().Length > 0)
            {
                try
                {
                    AddToCardModel rs = new AddToCardModel
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        MemId = long.Parse(Settings.MemberId.Trim()),
                        ProdId = int.Parse(prdId.Trim()),
                        SerIds = svcIds.Substring(1,svcIds.Trim().Length-1)
                    };
                    this.Content.IsEnabled = false;
                    IsBusy = true;
                    // The page stays disabled during the post, so the same selection cannot be
                    // sent twice.
                    resReg = await _rendatiaServices.PostAddToCardAsync(rs);
                    IsBusy = false;
                    this.Content.IsEnabled = true;
                    // Codes 101 and 119 show the server message. Only 118 adds the price to the
                    // local total, updates the cart count and closes the page, and any other status
                    // does nothing.
                    if (resReg[0].status == "101" || resReg[0].status == "119")
                    {
                        MyAlertsForm pop = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(pop);
                    }
                    if (resReg[0].status == "118")
                    {
                        // The stored price total grows by this page's amount, while the item count
                        // is taken as given by the server.
                        Settings.PriceItems = amount + Settings.PriceItems;
                        Settings.NumItems = resReg[0].CartCount;
                        await Navigation.PopAsync();
                    }
                }
                catch
                {
                    // Parse failures of the member or product id also land here, along with
                    // network or reply errors such as an empty reply list.
                    MyAlertsForm pop = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(pop);
                    IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            else
            {
                MyAlertsForm pop = new MyAlertsForm("خطا:", "هیچ خدماتی انتخاب نشده است!", "ادامه ...", "error");
                await PopupNavigation.Instance.PushAsync(pop);
            }
        }

        async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            // When the cart page is closed, OnAppearing runs again, reloading the services and
            // clearing any choices made here.
            await Navigation.PushAsync(new ViewCart());
        }
        /// <summary>
        /// Fires both on user selection and when LoadProductsServices sets index 0.
        /// </summary>
        private void ddlProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new ItemsSource (the reload when the page appears again) clears the selection first.
            if (ddlProducts.SelectedIndex != -1)
                LoadServices(ddlProducts.SelectedIndex);
        }
    }
}
