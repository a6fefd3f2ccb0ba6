/*
 * UI tests for Home's category buttons and product grid, for the ProductServices page where a
 * product's services are switched on, and for the ViewCart page. Each test signs a new member up;
 * some then fill the cart straight on the server with AddToCart, drive the pages, and compare what
 * they show with the server's own cart from ViewCart/Get. The helpers at the end find controls by
 * name or by their place in a row, and read them on the UI thread through Phone.Invoke; their
 * readings rely on the row layouts noted beside them. The pages show prices in Persian digits,
 * while the server's replies use ASCII digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidPhone;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.View;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Belvotix.Mobile.Tests
{
    /// <summary>Home's categories and products, choosing a product's services, and the cart.</summary>
    public class CartTests : AppTest
    {
        /// <summary>
        /// Background colour of the highlighted category button.
        /// </summary>
        static readonly Color Blue = Color.FromHex("#54a0fe");

        [Fact]
        public void Home_shows_the_active_category_and_its_products_follows_the_cart_count_and_opens_a_product()
        {
            TestServer.SignUp();
            // Two cart lines, each of count 1: product 101 with services 1 and 3, and product 201
            // with service 10.
            AddToCart(101, "1,3");
            AddToCart(201, "10");
            var home = Launch<Home>();
            Until(() => Categories(home).Count == 3, "the category buttons load");
            // The seed marks the second category active: it alone is highlighted and fills the grid.
            Assert.Equal(new[] { "منسوجات خانگی" }, Highlighted(home));
            Until(() => Products(home).SequenceEqual(new[] { "پتو", "پرده" }), "the active category's products fill the grid");
            // The badge image is named after the cart count: b2.png for the two lines added above.
            Until(() => Badge(home) == "b2.png", "the cart badge shows the cart count from ReviewOrder");

            Click(Categories(home)[0]);
            Until(() => Highlighted(home).SequenceEqual(new[] { "پوشاک" }) && Products(home).SequenceEqual(new[] { "پیراهن", "کت و شلوار" }),
                "the tapped category is highlighted and its products fill the grid");
            TapProduct(home, "پیراهن");
            var page = Page<ProductServices>();
            Assert.Equal("پیراهن", Named<Label>(page, "lblProductTitle").Text);
            Until(() => Services(page).Count == 4, "the tapped product's services load");

            Tap(Named<Image>(page, "imgCart")); // to the cart and back: the page reloads, with no error
            Page<ViewCart>();
            Phone.Invoke(() => page.Navigation.PopAsync()); // the navigation bar's back arrow
            // Back on the product page, its services must be listed again and the page no longer
            // busy, with no error popup left.
            Until(() => Phone.TopPage == page && Services(page).Count == 4 && Phone.Invoke(() => !page.IsBusy), "the product's services again");
            Assert.Null(Phone.TopPopup);
        }

        [Fact]
        public void Switching_services_sums_their_prices_greys_the_excluded_ones_and_adds_them_to_the_cart()
        {
            TestServer.SignUp();
            var page = OpenProduct("پوشاک", "پیراهن");
            var picker = Named<Picker>(page, "ddlProducts");
            Until(() => Services(page).Count == 4, "the first variant's services are listed");
            Assert.True(Phone.Invoke(() => picker.IsVisible));
            // The first product has two variants in the picker.
            Assert.Equal(new[] { "مردانه", "زنانه" }, Phone.Invoke(() => picker.Items.ToArray()));

            // Worked sums for the first variant: washing gives 12,000 and greys out dry cleaning,
            // ironing adds 6,000 for 18,000, and washing off leaves 6,000 with dry cleaning free
            // again and ironing still on.
            Toggle(page, "شستشو", true);
            Assert.Equal("۱۲,۰۰۰", Amount(page));
            Assert.False(Switch(page, "خشکشویی").IsEnabled);
            Toggle(page, "اتو", true);
            Assert.Equal("۱۸,۰۰۰", Amount(page));
            Toggle(page, "شستشو", false);
            Assert.Equal("۶,۰۰۰", Amount(page));
            Assert.True(Switch(page, "خشکشویی").IsEnabled);
            Assert.True(Switch(page, "اتو").IsToggled);

            Click(page, "btnAddToCard");
            var home = Page<Home>();
            Assert.Equal(1, Settings.NumItems);
            Until(() => Badge(home) == "b1.png", "Home's badge shows the new count");
            // Only ironing went to the cart: one item with service id 3 at 6,000, written with
            // ASCII digits by the server.
            var item = Cart()["Items"].Single();
            Assert.Equal("3", (string)item["ProdSerId"]);
            Assert.Equal("6,000", (string)item["Price"]);
        }

        [Fact]
        public void Services_that_block_nothing_stay_switched_on_and_a_failed_add_keeps_the_price_total()
        {
            TestServer.SignUp();
            var page = OpenProduct("کیف و کفش", "کفش");
            Until(() => Services(page).Count == 2, "the shoes' services are listed");
            // On shoes neither service blocks the other: switching polish off leaves washing on,
            // and the total is washing's 35,000 alone.
            Toggle(page, "واکس", true);
            Toggle(page, "شستشو", true);
            Toggle(page, "واکس", false);
            Assert.True(Switch(page, "شستشو").IsToggled);
            Assert.Equal("۳۵,۰۰۰", Amount(page));

            Environment.SetEnvironmentVariable("BASE_API_ADDRESS", "http://127.0.0.1:1/"); // the server out of reach
            // The address is restored in finally, so a failing assert cannot leave later tests
            // pointed at the unreachable port.
            try
            {
                Click(page, "btnAddToCard");
                PopupSays(pubClass.GetPublicError.PublicError);
            }
            finally { Environment.SetEnvironmentVariable("BASE_API_ADDRESS", TestServer.Address); }
            // The failed add stored no price; the second add below stores the 35,000.
            Assert.Equal(0, Settings.PriceItems);
            Click(page, "btnAddToCard");
            Page<Home>();
            Assert.Equal(35000, Settings.PriceItems);
            Assert.Equal("14", (string)Cart()["Items"].Single()["ProdSerId"]);
        }

        [Fact]
        public void Another_variant_starts_from_nothing_chosen_nothing_chosen_is_refused_and_an_untitled_variant_hides_the_picker()
        {
            TestServer.SignUp();
            var page = OpenProduct("پوشاک", "پیراهن");
            Until(() => Services(page).Count == 4, "the first variant's services are listed");
            Toggle(page, "شستشو", true);
            // Picking the second variant reloads the list with that variant's three services.
            Phone.Invoke(() => Named<Picker>(page, "ddlProducts").SelectedIndex = 1);
            Until(() => Services(page).Count == 3, "the second variant's services are listed");
            // The new variant starts at zero, with every switch off and enabled.
            Assert.Equal("۰", Amount(page));
            Assert.All(Services(page), s => Assert.True(s.IsEnabled && !s.IsToggled));

            // An add with no service chosen is refused, both at first and after a service is
            // switched on and then off again.
            Click(page, "btnAddToCard");
            Popup<MyAlertsForm>();
            Assert.Contains("هیچ خدماتی انتخاب نشده است!", PopupText());
            ClosePopup();
            Toggle(page, "شستشو", true);
            // Washing on the second variant costs 14,000.
            Assert.Equal("۱۴,۰۰۰", Amount(page));
            Toggle(page, "شستشو", false);
            Assert.Equal("۰", Amount(page));
            Click(page, "btnAddToCard");
            Popup<MyAlertsForm>();
            Assert.Contains("هیچ خدماتی انتخاب نشده است!", PopupText());
            ClosePopup();

            Toggle(page, "اتو", true);
            Click(page, "btnAddToCard");
            var home = Page<Home>();
            var item = Cart()["Items"].Single();
            // Ironing on the second variant is service 7, and the cart titles the line with the
            // variant in parentheses.
            Assert.Equal("7", (string)item["ProdSerId"]);
            Assert.Equal("پیراهن (زنانه)", (string)item["Title"]);

            TapProduct(home, "کت و شلوار");
            var suit = Page<ProductServices>();
            Until(() => Services(suit).Count == 2, "the suit's services are listed");
            // The suit's only variant has no title, so the variant picker and lbl2Point are
            // hidden.
            Assert.False(Phone.Invoke(() => Named<Picker>(suit, "ddlProducts").IsVisible || Named<Label>(suit, "lbl2Point").IsVisible));
        }

        [Fact]
        public void The_cart_lists_items_and_plus_minus_and_delete_change_them_and_the_total_then_next_opens_SourceLocation()
        {
            TestServer.SignUp();
            AddToCart(101, "1,3");
            AddToCart(201, "10");
            var home = Launch<Home>();
            Tap(Named<Image>(home, "imgCart"));
            var cart = Page<ViewCart>();
            // 78,000 is the two lines added above: 18,000 for product 101's services plus 60,000
            // for product 201's.
            Until(() => Total(cart) == "۷۸,۰۰۰", "the total loads");
            Assert.Equal(new[] { "پیراهن (مردانه)|شستشو\nاتو|۱|۱۸,۰۰۰|تومان", "پتو|شستشو|۱|۶۰,۰۰۰|تومان" }, Rows(cart));

            // Plus on the first row makes its count 2, its price 36,000 and the total 96,000;
            // NumItems counts units, 2 + 1 = 3, and the badge follows.
            TapIn(cart, 0, "plus.png");
            Until(() => Total(cart) == "۹۶,۰۰۰", "plus adds one more of the item to the total");
            Assert.Equal("پیراهن (مردانه)|شستشو\nاتو|۲|۳۶,۰۰۰|تومان", Rows(cart)[0]);
            Assert.Equal(3, Settings.NumItems);
            Assert.Equal("b3.png", Badge(cart));

            TapIn(cart, 0, "minus.png");
            Until(() => Total(cart) == "۷۸,۰۰۰", "minus takes one off");
            Assert.Equal("پیراهن (مردانه)|شستشو\nاتو|۱|۱۸,۰۰۰|تومان", Rows(cart)[0]);

            // Trash removes the whole 60,000 row, leaving 18,000 and one unit.
            TapIn(cart, 1, "trash.png");
            Until(() => Total(cart) == "۱۸,۰۰۰", "delete takes the whole item out");
            Assert.Single(Rows(cart));
            Assert.Equal(1, Settings.NumItems);

            Click(cart, "btnNextLevel");
            Page<SourceLocation>();
        }

        [Fact]
        public void Minus_on_the_last_one_empties_the_cart_and_next_then_says_the_cart_is_empty()
        {
            TestServer.SignUp();
            AddToCart(202, "12");
            var home = Launch<Home>();
            Tap(Named<Image>(home, "imgCart"));
            var cart = Page<ViewCart>();
            // The single line of product 202 with service 12 costs 40,000.
            Until(() => Total(cart) == "۴۰,۰۰۰", "the total loads");

            // Minus on a count of 1 removes the row rather than leaving a zero count.
            TapIn(cart, 0, "minus.png");
            Until(() => Total(cart) == "۰" && Rows(cart).Length == 0, "the item is gone and the total is zero");
            Assert.Equal(0, Settings.NumItems);
            Click(cart, "btnNextLevel");
            Popup<MyAlertsForm>();
            Assert.Contains("سبد خرید شما خالی است!", PopupText());
            // With an empty cart, next stays on ViewCart.
            Assert.IsType<ViewCart>(Phone.TopPage);
        }

        // ---- arranging and reading ----

        static void AddToCart(int prodId, string serIds) =>
            Assert.Equal("118", (string)TestServer.Post("api/AddToCart/Set", new { MemId, ProdId = prodId, SerIds = serIds })["status"]);

        /// <summary>
        /// The server's cart for the member in the settings, which the pages are checked against.
        /// </summary>
        static JToken Cart() => TestServer.Get("api/ViewCart/Get/" + Settings.MemberId);

        /// <summary>
        /// The cast throws if the cart image's source is not a file image.
        /// </summary>
        static string Badge(Page page) => Phone.Invoke(() => ((FileImageSource)Named<Image>(page, "imgCart").Source).File);

        /// <summary>
        /// The category buttons are the Buttons in mystack, in the order they are shown.
        /// </summary>
        static List<Button> Categories(Home home) => Phone.Invoke(() => Named<StackLayout>(home, "mystack").Children.OfType<Button>().ToList());

        static string[] Highlighted(Home home) => Phone.Invoke(() => Categories(home).Where(b => b.BackgroundColor == Blue).Select(b => b.Text).ToArray());

        /// <summary>
        /// An empty array until the grid has items, so Until conditions can poll it without a null
        /// check.
        /// </summary>
        static string[] Products(Home home) => Phone.Invoke(() =>
            Named<FlowListView>(home, "flvProducts").FlowItemsSource?.Cast<ProductModel>().Select(p => p.Title).ToArray() ?? new string[0]);

        /// <summary>Taps the product as the platform does when the user taps its cell.</summary>
        static void TapProduct(Home home, string title)
        {
            // Waits for the product to show in the grid, since the grid may still be loading.
            Until(() => Products(home).Contains(title), title + " shows in the grid");
            Phone.Invoke(() =>
            {
                var grid = Named<FlowListView>(home, "flvProducts");
                grid.FlowPerformTap(grid.FlowItemsSource.Cast<ProductModel>().First(p => p.Title == title));
            });
        }

        static ProductServices OpenProduct(string category, string product)
        {
            var home = Launch<Home>();
            Until(() => Categories(home).Count == 3 && Products(home).Length > 0, "Home loads");
            Click(Categories(home).First(b => b.Text == category));
            TapProduct(home, product);
            return Page<ProductServices>();
        }

        // ProductServices: one row per service, a Switch then the title and price labels.
        static List<Switch> Services(ProductServices page) => Phone.Invoke(() =>
            Named<StackLayout>(page, "mystack").Children.OfType<StackLayout>().Select(r => (Switch)r.Children[0]).ToList());

        /// <summary>
        /// Finds the row whose second child, the title label, has this text; Single fails when no
        /// row or more than one row has it.
        /// </summary>
        static Switch Switch(ProductServices page, string title) => Phone.Invoke(() =>
            Named<StackLayout>(page, "mystack").Children.OfType<StackLayout>().Select(r => r.Children)
                .Where(c => ((Label)c[1]).Text == title).Select(c => (Switch)c[0]).Single());

        static void Toggle(ProductServices page, string title, bool on)
        {
            var s = Switch(page, title);
            // A disabled switch fails the test here, rather than being toggled from code where a
            // user could not toggle it.
            Assert.True(s.IsEnabled, title + " can be switched");
            Phone.Invoke(() => s.IsToggled = on);
        }

        /// <summary>
        /// The summed price as the page shows it, in Persian digits.
        /// </summary>
        static string Amount(ProductServices page) => Phone.Invoke(() => Named<Label>(page, "lblAmount").Text);

        // ViewCart: each row's shown texts after the hidden id: title|services|count|price|تومان.
        static List<ViewCell> Cells(ViewCart cart) => Phone.Invoke(() => Named<ListView>(cart, "lvViewCard").TemplatedItems.OfType<ViewCell>().ToList());

        /// <summary>
        /// Labels are joined with |, so the services label keeps its line break, as in the expected
        /// rows.
        /// </summary>
        static string[] Rows(ViewCart cart) => Phone.Invoke(() =>
            Cells(cart).Select(c => string.Join("|", All(c.View).OfType<Label>().Skip(1).Select(l => l.Text))).ToArray());

        static string Total(ViewCart cart) => Phone.Invoke(() => Named<Label>(cart, "lblTotalAmount").Text);

        /// <summary>
        /// Finds the row's image by its file name; First throws if the row has no such image.
        /// </summary>
        static void TapIn(ViewCart cart, int row, string image) =>
            Tap(Phone.Invoke(() => All(Cells(cart)[row].View).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == image)));
    }
}
