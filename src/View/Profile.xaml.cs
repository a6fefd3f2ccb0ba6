/*
 * Shows and edits the signed-in member's profile, home province and city, password and photo.
 * Construction fills the form from the profile service and the province and city pickers from the
 * user service, preselecting the entries whose IDs match those kept in Settings. Each save button
 * checks its own inputs and builds a request model with the API token and the member ID parsed
 * from Settings. It disables the page during the request and then acts on the status string of the
 * first returned result. Gender lives as the text "true" or "false" in lblGender, written by the
 * gender buttons and LoadProfile and read by the profile save.
 */
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.Models;
using Belvotix.Mobile.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belvotix.Mobile.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Profile : ContentPage
    {
        /// <summary>
        /// Filled by LoadProfile; only element 0 is read, so an empty list makes the first field
        /// assignment throw into the catch that shows the generic error popup.
        /// </summary>
        public List<ProfileModel> profile;
        public List<ProvinceModel> Provinces;
        public List<CityModel> Cities;
        /// <summary>
        /// Shared by the city, profile, password and photo requests; each overwrites it and reads
        /// only element 0.
        /// </summary>
        public List<ResultsModel> resReg;

        /// <summary>
        /// Province and city lists and the city save go through this service; profile, password and
        /// photo go through _rendatiaServices.
        /// </summary>
        private readonly UserServices _userServices = new UserServices();
        private readonly RendatiaServices _rendatiaServices = new RendatiaServices();
        public Profile()
        {
            this.InitializeComponent();
            this.BindingContext = this;
            this.IsBusy = false;
            this.Content.IsEnabled = true;
            this.Content.IsEnabled = false;
            this.IsBusy = true;

            // The cart icon file name is built from the item count, so 3 items gives "b3.png"; a
            // matching image must exist for every count shown.
            imgCart.Source = "b" + Settings.NumItems.ToString() + ".png";

            // Both loaders are async void and run without being awaited; each returns at its first
            // await, so the IsBusy and IsEnabled reset at the end of the constructor runs before
            // any data arrives, and LoadProfile sets its own busy state around its request.
            LoadProfile();
            LoadProvinces();

            // Placeholders pass through pubClass.En2Fa before display, the same call LoadProfile
            // uses on the mobile number.
            tbNewPw1.Placeholder = pubClass.En2Fa("رمز ورود جدید: 4 تا 6 رقم");
            tbNewPw2.Placeholder = pubClass.En2Fa("تکرار رمز ورود جدید: 4 تا 6 رقم");

            this.IsBusy = false;
            this.Content.IsEnabled = true;
        }
        /// <summary>
        /// Clears the toolbar first so repeated calls do not stack items; the cart item's text and
        /// icon come from the item count at call time, and tapping it pushes ViewCart.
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

            ToolbarItems.Add(new ToolbarItem(Settings.NumItems.ToString(), "b" + Settings.NumItems.ToString() + ".png", async () =>
            {
                await Navigation.PushAsync(new ViewCart());
            }));

            var spaceView = new ToolbarItem()
            {
                Icon = "space64.png",
                Priority = 0
            };
            ToolbarItems.Add(spaceView);
        }
        private void btnMale_Clicked(object sender, EventArgs e)
        {
            // The label text is the gender value later read by btnUpdateProfile_Clicked; the
            // highlight colour moves to the chosen button.
            lblGender.Text = "true";
            btnFemale.BackgroundColor = Color.Transparent;
            btnMale.BackgroundColor = Color.FromHex("#577aa4");
        }
        private void btnFemale_Clicked(object sender, EventArgs e)
        {
            lblGender.Text = "false";
            btnMale.BackgroundColor = Color.Transparent;
            btnFemale.BackgroundColor = Color.FromHex("#577aa4");
        }
        public async void LoadProfile()
        {
            this.Content.IsEnabled = false;
            this.IsBusy = true;
            // With an empty or all-space member ID no request is made and only the busy state is
            // reset below.
            if (Settings.MemberId.Trim().Length != 0)
            {
                try
                {
                    profile = await _rendatiaServices.GetProfileAsync(Settings.MemberId);

                    imgUser.Source = profile[0].Photo;
                    tbMobile.Text = pubClass.En2Fa(profile[0].Mobile);
                    tbName.Text = profile[0].Firstname;
                    tbFamil.Text = profile[0].Lastname;
                    tbEmail.Text = profile[0].Email;
                    tbBirthDate.Text = profile[0].BirthDate;

                    // Any value other than true selects female, both in the label and in the
                    // button highlight.
                    if (profile[0].IsMale == true)
                    {
                        lblGender.Text = "true";
                        btnFemale.BackgroundColor = Color.Transparent;
                        btnMale.BackgroundColor = Color.FromHex("#577aa4");
                    }
                    else
                    {
                        lblGender.Text = "false";
                        btnMale.BackgroundColor = Color.Transparent;
                        btnFemale.BackgroundColor = Color.FromHex("#577aa4");
                    }
                }
                catch
                {
                    MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(md, true);
                    // The catch resets the busy state and then falls through to the same reset
                    // below, so the page ends enabled on both paths.
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            this.IsBusy = false;
            this.Content.IsEnabled = true;
        }
        /// <summary>
        /// Selecting an index here raises ddlState_SelectedIndexChanged, which also calls
        /// LoadCities, so the city list for the saved province is requested twice.
        /// </summary>
        public async void LoadProvinces()
        {
            try
            {
                Provinces = await _userServices.GetProvinceListAsync();
                ddlState.ItemsSource = Provinces;

                // Preselection runs only when a province ID is saved; int.Parse on a non-numeric
                // value throws into the catch and shows the generic error.
                if (Settings.ProvinceId.Trim().Length != 0)
                {
                    if (Provinces.Count != 0)
                    {
                        // The loop does not stop at a match, so if two provinces shared an ID the
                        // last one would be selected and its cities requested once per match.
                        for (int x = 0; x < Provinces.Count; x++)
                        {
                            if (Provinces[x].ProvinceId == int.Parse(Settings.ProvinceId.Trim()))
                            {
                                ddlState.SelectedIndex = x;
                                // Passes the saved string, not the matched model's ID, though both
                                // name the same province when they compare equal.
                                LoadCities(Settings.ProvinceId);
                            }
                        }
                    }
                }

            }
            catch
            {
                MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(md, true);
                this.IsBusy = false;
                this.Content.IsEnabled = true;
            }
        }
        /// <summary>
        /// Replaces the city list with the one for stateId and selects the saved city if it is in
        /// that list. The inner try swallows failures from the saved-ID parse, leaving no selection
        /// and showing no popup; the outer catch covers only the fetch.
        /// </summary>
        public async void LoadCities(string stateId)
        {
            try
            {
                Cities = await _userServices.GetCityListAsync(stateId);
                ddlCity.ItemsSource = Cities;
                try
                {
                    if (Settings.CityId.Trim().Length != 0)
                    {
                        if (Cities.Count != 0)
                        {
                            for (int x = 0; x < Cities.Count; x++)
                            {
                                // A saved CityId that belongs to another province matches nothing
                                // here, so the city picker stays unselected after the user changes
                                // province.
                                if (Cities[x].CityId == int.Parse(Settings.CityId.Trim()))
                                {
                                    ddlCity.SelectedIndex = x;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    
                }
            }
            catch
            {
                MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(md, true);
                this.IsBusy = false;
                this.Content.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs on every index change, including the one set in code by LoadProvinces, and reloads
        /// cities for the selected province.
        /// </summary>
        private void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProvinceModel province = ddlState.SelectedItem as ProvinceModel;

            LoadCities(province.ProvinceId.ToString());
        }
        private async void btnSaveCity_Clicked(object sender, EventArgs e)
        {
            // An index of -1 means no entry is chosen; both pickers must have one before anything
            // is sent.
            if (ddlState.SelectedIndex != -1 && ddlCity.SelectedIndex != -1)
            {
                try
                {
                    ProvinceModel province = ddlState.SelectedItem as ProvinceModel;
                    CityModel city = ddlCity.SelectedItem as CityModel;

                    // long.Parse on the stored member ID throws into the catch if the value is not
                    // numeric.
                    SetCityModel model = new SetCityModel()
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        MemId = long.Parse(Settings.MemberId),

                        ProvinceId = province.ProvinceId,
                        CityId = city.CityId
                    };

                    this.Content.IsEnabled = false;
                    this.IsBusy = true;

                    // The page is re-enabled as soon as the reply arrives, before any popup is
                    // shown.
                    resReg = await _userServices.PostUserCityAsync(model);

                    this.IsBusy = false;
                    this.Content.IsEnabled = true;

                    // Status 101 and 117 show the server's message as an error, and 116 is treated
                    // as success; any other status shows nothing and leaves the page as it was.
                    if (resReg[0].status == "101")
                    {
                        MyAlertsForm md = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(md, true);
                    }
                    if (resReg[0].status == "117")
                    {
                        MyAlertsForm md = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(md, true);
                    }
                    if (resReg[0].status == "116") // ثبت با موفقیت انجام شد
                    {
                        // Storing the new IDs in Settings is what lets the next LoadProvinces and
                        // LoadCities preselect them; after the popup, MainPage is pushed modally.
                        Settings.ProvinceId = province.ProvinceId.ToString();
                        Settings.CityId = city.CityId.ToString();
                        MyAlertsForm md = new MyAlertsForm("پیام:", "اطلاعات با موفقیت ذخیره شد.", "ادامه ...", "done");
                        await PopupNavigation.Instance.PushAsync(md, true);
                        await Navigation.PushModalAsync(new MainPage(""));
                    }
                }
                catch
                {
                    MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(md, true);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            else
            {
                MyAlertsForm md = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای کلیه گزینه های فرم الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(md, true);
            }
        }
        private async void btnUpdateProfile_Clicked(object sender, EventArgs e)
        {
            // Only first and last name are required; email and birth date may be empty.
            if (tbName.Text.Trim().Length != 0 && tbFamil.Text.Trim().Length != 0)
            {
                try
                {
                    // The label text is trimmed and lower-cased, so only "true" in any case means
                    // male and every other text means female.
                    bool _IsMale = true;
                    if (lblGender.Text.Trim().ToLower() == "true")
                    { _IsMale = true; }
                    else
                    { _IsMale = false; }

                    // An empty birth date is sent as an empty string. Otherwise the converted
                    // date's short date string has its slashes replaced with hyphens; that string
                    // follows the current culture, so a culture giving "3/21/1990" sends
                    // "3-21-1990".
                    ProfileModel model = new ProfileModel()
                    {
                        Token = pubClass.GetToken.BaseApiToken,
                        MemId = long.Parse(Settings.MemberId),

                        IsMale = _IsMale,
                        Firstname = tbName.Text.Trim(),
                        Lastname = tbFamil.Text.Trim(),
                        Email = tbEmail.Text.Trim(),
                        BirthDate = tbBirthDate.Text.Trim().Length == 0 ? "" : pubClass.convert2miladi(tbBirthDate.Text.Trim()).ToShortDateString().Replace("/", "-")
                    };

                    this.Content.IsEnabled = false;
                    this.IsBusy = true;

                    resReg = await _rendatiaServices.PostUpdateProfileAsync(model);

                    this.IsBusy = false;
                    this.Content.IsEnabled = true;


                    // 101 shows the server message as an error and 131 shows it as a success
                    // message; other statuses show nothing.
                    if (resReg[0].status == "101")
                    {
                        MyAlertsForm md = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(md, true);
                    }
                    if (resReg[0].status == "131") // اطلاعات کاربر بروز رسانی گردید.
                    {
                        MyAlertsForm md = new MyAlertsForm("پیام:", resReg[0].Message, "ادامه", "done");
                        await PopupNavigation.Instance.PushAsync(md, true);
                    }
                }
                catch
                {
                    MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(md, true);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            else
            {
                MyAlertsForm md = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای نام و نام خانواگی الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(md, true);
            }
        }
        private async void btnUpdatePassword_Clicked(object sender, EventArgs e)
        {
            // The empty checks trim the fields, but the comparison below and the values sent use
            // the untrimmed text, so leading or trailing spaces count.
            if (tbCurrentPw.Text.Trim().Length != 0 && tbNewPw1.Text.Trim().Length != 0 && tbNewPw2.Text.Trim().Length != 0)
            {
                // When the two new passwords differ, nothing is sent and the else says so.
                if (tbNewPw1.Text == tbNewPw2.Text)
                {
                    try
                    {
                        PasswordModel model = new PasswordModel()
                        {
                            Token = pubClass.GetToken.BaseApiToken,
                            MemId = long.Parse(Settings.MemberId),

                            OldPassword = tbCurrentPw.Text,
                            NewPassword = tbNewPw1.Text,
                            ConfirmPassword = tbNewPw2.Text,
                        };

                        this.Content.IsEnabled = false;
                        this.IsBusy = true;

                        resReg = await _rendatiaServices.PostUpdatePasswordAsync(model);

                        this.IsBusy = false;
                        this.Content.IsEnabled = true;


                        // 101, 132 and 133 show the server's message as an error and 134 shows it
                        // as success; the password fields are not cleared in either case.
                        if (resReg[0].status == "101" || resReg[0].status == "132" || resReg[0].status == "133")
                        {
                            MyAlertsForm md = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                            await PopupNavigation.Instance.PushAsync(md, true);
                        }
                        if (resReg[0].status == "134") // رمز ورود با موفقیت ثبت گردید.
                        {
                            MyAlertsForm md = new MyAlertsForm("پیام:", resReg[0].Message, "ادامه", "done");
                            await PopupNavigation.Instance.PushAsync(md, true);
                        }
                    }
                    catch
                    {
                        MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(md, true);
                        this.IsBusy = false;
                        this.Content.IsEnabled = true;
                    }
                }
                else
                {
                    MyAlertsForm md = new MyAlertsForm("خطا:", "رمز ورود جدید و تکرار آن یکسان نیستند!", "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(md, true);
                }
            }
            else
            {
                MyAlertsForm md = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای کلیه موارد الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(md, true);
            }
        }
        private async void btnUpload_Clicked(object sender, EventArgs e)
        {
            // The picker comes from the platform implementation registered with DependencyService;
            // a null stream leaves the page unchanged.
            Stream photoStream = await DependencyService.Get<IPhotoPickerService>().GetImageStreamAsync();

            if (photoStream != null)
            {
                // The picture is read once; the preview and the upload each use its bytes.
                var photoBytes = new MemoryStream();
                await photoStream.CopyToAsync(photoBytes);
                // The factory builds a new stream over a fresh copy of the bytes each time it is
                // called, so the image can read its source again without hitting the end of a used
                // stream.
                imgUser.Source = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(photoBytes.ToArray());
                });

                if (imgUser.Source != null)
                {
                    try
                    {
                        // The whole image is sent as one byte array; here the member ID is trimmed
                        // before parsing, unlike the other handlers.
                        ProfilePhotoModel model = new ProfilePhotoModel()
                        {
                            Token = pubClass.GetToken.BaseApiToken,
                            MemId = long.Parse(Settings.MemberId.Trim()),
                            Photo = photoBytes.ToArray()
                        };

                        this.Content.IsEnabled = false;
                        this.IsBusy = true;

                        resReg = await _rendatiaServices.PostChangeProfilePhotoAsync(model);

                        this.IsBusy = false;
                        this.Content.IsEnabled = true;


                        // Only the error statuses 101, 135 and 136 show a popup; the preview
                        // already shows the new picture whatever the upload result.
                        if (resReg[0].status == "101" || resReg[0].status == "135" || resReg[0].status == "136")
                        {
                            MyAlertsForm md = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                            await PopupNavigation.Instance.PushAsync(md, true);
                        }
                    }
                    catch
                    {
                        MyAlertsForm md = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(md, true);
                        this.IsBusy = false;
                        this.Content.IsEnabled = true;
                    }
                }
            }
        }

        //----------------- CART --------------
        private async void btnImgCart_Clicked(object sender, EventArgs e)
        {
            // Pushes the cart onto the navigation stack, the same target as the toolbar cart item.
            await Navigation.PushAsync(new ViewCart());
        }
    }
}
