/*
 * Drives a shop's home page: a horizontal row of category buttons, a product grid for the selected
 * category, and a cart image whose file name carries the item count. Construction and every
 * reappearance refresh the cart count from the service for a logged-in member, and the constructor
 * also builds the category row. Clicking a category loads its products and rebuilds the row with
 * that button highlighted. The loaders are async void, so callers run on without waiting, and each
 * loader reports a failure through a popup, then clears IsBusy and re-enables Content. State
 * shared with other pages lives in Settings (MemberId, NumItems, Credit), and the back button
 * needs two presses within 2 seconds to kill the process.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using ImageCircle.Forms.Plugin.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {
        /// <summary>
        /// Set by the first back press and cleared when a later press comes too late; together with
        /// dtCheck it forms the two-press exit window.
        /// </summary>
        bool doubleBackToExitPressedOnce = false;
        DateTime dtCheck;
        /// <summary>
        /// Each list holds the last service response of its kind, and ReviewOrder and Credit are
        /// only read at index 0.
        /// </summary>
        public List<ReviewOrderModel> ReviewOrder;
        public List<CreditModel> Credit;
        public List<CategoryModel> Category;
        public List<ProductModel> Products;
        /// <summary>
        /// One service instance serves every fetch on this page.
        /// </summary>
        private readonly Services.RendatiaServices _rendatiaServices = new Services.RendatiaServices();
        
        public Home()
        {
            InitializeComponent();
            BindingContext = this;
            IsBusy = false;
            Content.IsEnabled = true;
            // The product grid stays hidden until LoadCategories has received the categories and
            // shows it.
            flvProducts.IsVisible = false;

            Content.IsEnabled = false;
            IsBusy = true;

            LoadReviewOrder();
            // Shows the stored count before the refresh started above completes; for example,
            // NumItems 3 gives "b3.png". LoadReviewOrder sets the image again once the new count
            // arrives.
            imgCart.Source = "b" + Belvotix.Mobile.Helpers.Settings.NumItems.ToString() + ".png";//numeric of basket order
            // Index 0 and level 0 mean first load: the category flagged active is highlighted, or
            // the first button when none is flagged.
            LoadCategories(0, 0);                  
            
            IsBusy = false;
            Content.IsEnabled = true;
        }
        protected override bool OnBackButtonPressed()
        {
            // Trace: a press at t=0 sets the flag; a press at t=1.5 closes the app; a press at t=3
            // instead resets the flag, and the block below at once starts a new window from t=3.
            if (doubleBackToExitPressedOnce)
            {
                if ((DateTime.Now - dtCheck).TotalSeconds <= 2)
                {
                    CloseApp();
                }
                else
                {
                    dtCheck = DateTime.Now;
                    doubleBackToExitPressedOnce = false;
                }
            }
            if (doubleBackToExitPressedOnce == false)
            {
                dtCheck = DateTime.Now;
                doubleBackToExitPressedOnce = true;
            }
            // Returning true always tells Xamarin.Forms the press was handled, so the page is
            // never popped by the back button.
            return true;
        }
        public void CloseApp()
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every return to this page, for example from the cart, so the count reflects
            // changes made there.
            LoadReviewOrder();
            imgCart.Source = "b" + Belvotix.Mobile.Helpers.Settings.NumItems.ToString() + ".png";//numeric of basket order
        }
        Xamarin.Forms.View CreateTitleView(Xamarin.Forms.View view)
        {
            // Centres the given view and wraps it in a StackLayout with zero margin.
            view.HorizontalOptions = LayoutOptions.CenterAndExpand;
            view.VerticalOptions = LayoutOptions.CenterAndExpand;
            view.Margin = new Thickness(0, 0);

            var layout = new StackLayout();
            layout.Children.Add(view);
            layout.Margin = new Thickness(0, 0);

            return layout;
        }
        void SetToolbarItems()
        {
            // Clearing first keeps repeated calls from stacking duplicate items.
            ToolbarItems.Clear();

            //logo
            var logo = new ToolbarItem
            {
                Icon = pubClass.GetNameApp.BaseAppIcon,
                Priority = 1
            };
            ToolbarItems.Add(logo);

            //سبد خرید
            ToolbarItems.Add(new ToolbarItem(Belvotix.Mobile.Helpers.Settings.NumItems.ToString(), "b" + Belvotix.Mobile.Helpers.Settings.NumItems.ToString() + ".png", async () => await Navigation.PushAsync(new ViewCart()), ToolbarItemOrder.Default)); //سبد خرید-سفارش در 

            //جای خالی
            var spaceView = new ToolbarItem
            {
                Icon = "space64.png",
                Priority =0
            };
            ToolbarItems.Add(spaceView);           
        }
        /// <summary>
        /// Refreshes the cart count only when a member is logged in (MemberId is not blank). This
        /// is async void, so callers do not wait for it; the cart image is set again once the
        /// count has arrived.
        /// </summary>
        public async void LoadReviewOrder()
        {
            if (Belvotix.Mobile.Helpers.Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    ReviewOrder = await _rendatiaServices.GetReviewOrderAsync(Belvotix.Mobile.Helpers.Settings.MemberId);
                    // An empty list makes index 0 throw, and int.Parse throws on a non-numeric
                    // count; both land in the catch below.
                    if (ReviewOrder[0].CartCount != null)
                    {
                        Belvotix.Mobile.Helpers.Settings.NumItems = int.Parse(ReviewOrder[0].CartCount);
                    }
                    else
                    {
                        Belvotix.Mobile.Helpers.Settings.NumItems = 0;
                    }
                    imgCart.Source = "b" + Belvotix.Mobile.Helpers.Settings.NumItems.ToString() + ".png";//numeric of basket order
                }
                catch
                {
                    var r = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(r);

                    IsBusy = false;//sign progresbar off
                    Content.IsEnabled = true; //enabled all control
                }
            }
        }
        public async void LoadCredit()
        {
            if (Belvotix.Mobile.Helpers.Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    Credit= await _rendatiaServices.GetCreditAsync(Belvotix.Mobile.Helpers.Settings.MemberId);
                    // As in LoadReviewOrder, an empty list throws here and ends in the error
                    // popup.
                    if (Credit[0].Credit != null)
                    {
                        Belvotix.Mobile.Helpers.Settings.Credit = Credit[0].Credit;
                    }
                    else
                    {
                        Belvotix.Mobile.Helpers.Settings.Credit ="0 تومان";
                    }

                }
                catch
                {
                    var r = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(r);

                    IsBusy = false;//sign progresbar off
                    Content.IsEnabled = true; //enabled all control
                }
            }
        }
        public async void LoadCategories(int active, int lvl)
        {
            try
            {
                Category = await _rendatiaServices.GetCategoryAsync();
                // Becomes visible only after the fetch succeeds; a failure leaves the grid hidden.
                flvProducts.IsVisible = true;
                double myWidth = 0;
                double myPosition = 0;
                double ScrollX = 0;
                // The offset is read before the buttons are rebuilt so that a later click can
                // return the row to the same position.
                ScrollX = myScroll.ScrollX;
                if (Category.Count != 0)
                {
                    // The row is rebuilt from scratch on every call, so earlier buttons and their
                    // handlers are dropped.
                    mystack.Children.Clear();
                    Button[] btn = new Button[Category.Count];
                    for (int i = 0; i < Category.Count; i++)
                    {

                        // Per-iteration copies; the lambda below captures these and not the shared
                        // loop variable i, which would equal Category.Count by the time any button
                        // is clicked.
                        string cat_id = Category[i].CatId.ToString();
                        string cat_name = Category[i].Title.ToString();
                        int index = i;
                        btn[i] = new Button()
                        {
                            Text = Category[i].Title.ToString(),
                            BorderColor = Color.FromHex("#54a0fe"),
                            BorderWidth = 1,
                            FontSize = 14,
                            HeightRequest = 35,
                            Padding = new Thickness(5, 0, 5, 0),
                            BackgroundColor = Color.White

                        };
                        btn[i].Clicked += (sender, EventArgs) => { btnEvent_click(sender, EventArgs, cat_id, index); };
                        // On the first load, the category marked active is highlighted and
                        // loaded; the button at index active (0) only when none is marked.
                        if (lvl == 0)
                        {
                            // The comparison ignores case, and a null Active throws and ends in
                            // the catch.
                            if (Category[i].Active.ToLower() == "active")
                            {
                                btn[i].BackgroundColor = Color.FromHex("#54a0fe");
                                btn[i].TextColor = Color.FromHex("#ffffff");
                                LoadProducts(Category[i].CatId.ToString());
                            }
                            else if (active == i && !Category.Any(c => c.Active.ToLower() == "active"))
                            {
                                btn[i].BackgroundColor = Color.FromHex("#54a0fe");
                                btn[i].TextColor = Color.FromHex("#ffffff");
                                LoadProducts(Category[i].CatId.ToString());
                            }

                        }
                        else
                        {
                            // Level 1 comes from a click: active is the clicked index, and
                            // myPosition records the total width of the buttons before it.
                            if (active == i)
                            {
                                myPosition = myWidth;
                                btn[i].BackgroundColor = Color.FromHex("#54a0fe");
                                btn[i].TextColor = Color.FromHex("#ffffff");
                                LoadProducts(Category[i].CatId.ToString());
                            }
                        }
                        mystack.Children.Add(btn[i]);
                        myWidth = myWidth + double.Parse(btn[i].Width.ToString());

                    }

                    // With active 0 the row scrolls to its width minus myPosition; any other index
                    // restores the offset saved before the rebuild.
                    if (active == 0)
                        await myScroll.ScrollToAsync(myScroll.Width - myPosition, 0, false);
                    else
                        await myScroll.ScrollToAsync(ScrollX, 0, false);


                }
            }
            catch
            {
                var r = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(r);

                IsBusy = false;//sign progresbar off
                Content.IsEnabled = true; //enabled all control
            }
        }
        private void btnEvent_click(object sender, EventArgs e, string catId, int active)
        {
            // Both calls start without waiting; LoadCategories rebuilds the row with the button at
            // index active highlighted.
            LoadProducts(catId);
            LoadCategories(active, 1);
        }
        private async void LoadProducts (string catId)
        {
            // The page is locked while products load; the lines at the end unlock it after both
            // success and failure.
            Content.IsEnabled = false;
            IsBusy = true;
            try
            {
                Products = await _rendatiaServices.GetProductsAsync(catId);
                // The previous category's products are replaced in full, not merged.
                flvProducts.FlowItemsSource = Products;
                // Scrolls the grid back to the first item after switching category. If Products is
                // empty, firstItem is null and is passed to ScrollTo as it is.
                var firstItem = flvProducts.ItemsSource.Cast<object>().FirstOrDefault();
                flvProducts.ScrollTo(firstItem, ScrollToPosition.Start, false);
            }
            catch
            {
                var r = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(r);

                IsBusy = false;//sign progresbar off
                Content.IsEnabled = true; //enabled all control
            }

            IsBusy = false;
            Content.IsEnabled = true;
        }

        private async void flvProducts_FlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Opens the detail page with the product's id and its trimmed title.
            var product = e.Item as ProductModel;
            await Navigation.PushAsync(new ProductServices(product.ProdId.ToString(), product.Title.Trim()));

        }

        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            // On return from the cart, OnAppearing refreshes the count and the cart image.
            await Navigation.PushAsync(new ViewCart());

        }
    }
}
