/*
 * Lets the user pick a province, then a city from that province, and save the pair to the server.
 * Provinces load when the page is built. Choosing a province reloads the city list through
 * UserServices. Saving posts the selected IDs with the API token and member ID. Status "116"
 * stores both IDs in Settings and opens MainPage, while "101" and "117" show the server's message
 * in a popup.
 */
using System;
using System.Collections.Generic;
using static pubClass;
using Belvotix.Mobile.Services;
using Belvotix.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belvotix.Mobile.Helpers;
using Rg.Plugins.Popup.Services;

namespace Belvotix.Mobile.View.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetCity : ContentPage
    {
        /// <summary>
        /// Filled by LoadProvinces and used as the province picker's items.
        /// </summary>
        public List<ProvinceModel> Provinces;
        public List<CityModel> Cities;
        public List<ResultsModel> resReg;
        private string mobile = "";
        private readonly UserServices _userServices;

        public SetCity(string mbl)
        {
            _userServices = new UserServices();
            InitializeComponent();
            // Binding the page to itself lets the XAML bind to page properties such as IsBusy.
            BindingContext = this;
            IsBusy = false;
            mobile = mbl;
            // This call is async void and is not awaited, so the province list arrives after the
            // constructor returns.
            LoadProvinces();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back press, so the page cannot be left this
            // way.
            return true;
        }

       /// <summary>
       /// Any failure in fetching the list is caught here and shown as a generic error popup. The
       /// content is re-enabled so the user can try again.
       /// </summary>
       public async void LoadProvinces()
        {
            try
            {
                Provinces = await _userServices.GetProvinceListAsync();
                ddlState.ItemsSource = Provinces;
            }
            catch
            {
                MyAlertsForm al = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(al);
                this.IsBusy = false;
                this.Content.IsEnabled = true;                
            }
        }


        public async void LoadCities(string stateId)
        {
            try
            {
                Cities = await _userServices.GetCityListAsync(stateId);
                ddlCity.ItemsSource = Cities;
            }
            catch
            {
                MyAlertsForm al = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(al);
                this.IsBusy = false;
                this.Content.IsEnabled = true;
            }
        }

        /// <summary>
        /// Each change of province starts a new city fetch using that province's ID.
        /// </summary>
        private void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            ProvinceModel itm = ddlState.SelectedItem as ProvinceModel;
            LoadCities(itm.ProvinceId.ToString());
        }

        private async void btnSaveCity_Clicked(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 means nothing is chosen, so both pickers must have a selection
            // before anything is sent.
            if (ddlState.SelectedIndex != -1 && ddlCity.SelectedIndex != -1)
            {
                try
                {
                    ProvinceModel province = ddlState.SelectedItem as ProvinceModel;
                    CityModel city = ddlCity.SelectedItem as CityModel;
                    SetCityModel item = new SetCityModel();
                    item.Token = GetToken.BaseApiToken;
                    // Int64.Parse throws if the stored member ID is not numeric, and the catch
                    // below turns that into the generic error popup.
                    item.MemId = Int64.Parse(Settings.MemberId);
                    item.ProvinceId = province.ProvinceId;
                    item.CityId = city.CityId;

                    //Show Loader
                    this.Content.IsEnabled = false;
                    // The page is disabled and marked busy before the request, then restored
                    // afterwards, including in the catch block.
                    this.IsBusy = true;

                    //Send Request
                    resReg = await _userServices.PostUserCityAsync(item);

                    //Hide Loader
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;

                    // Only the first result is checked, and an empty list throws into the catch. A
                    // status matching none of the three branches produces no visible response.
                    if (resReg[0].status == "101")
                    {
                        MyAlertsForm al = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(al);
                    }
                    if (resReg[0].status == "117")
                    {
                        MyAlertsForm al = new MyAlertsForm("خطا:", resReg[0].Message, "سعی دوباره", "error");
                        await PopupNavigation.Instance.PushAsync(al);
                    }
                    if (resReg[0].status == "116")
                    {
                        // The IDs are persisted only after the status is confirmed as "116", just
                        // before MainPage is pushed modally.
                        Settings.ProvinceId = province.ProvinceId.ToString();
                        Settings.CityId = city.CityId.ToString();
                        await Navigation.PushModalAsync(new MainPage(""));
                    }
                }
                catch
                {
                    MyAlertsForm al = new MyAlertsForm("خطا:", pubClass.GetPublicError.PublicError, "سعی دوباره", "error");
                    await PopupNavigation.Instance.PushAsync(al);
                    this.IsBusy = false;
                    this.Content.IsEnabled = true;
                }
            }
            else
            {
                MyAlertsForm al = new MyAlertsForm("خطا:", "درج اطلاعات صحیح برای کلیه گزینه های فرم الزامی است!", "سعی دوباره", "error");
                await PopupNavigation.Instance.PushAsync(al);
            }
        }
    }
}
