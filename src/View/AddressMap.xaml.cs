/*
 * Code-behind for a page that shows a Mapbox map for choosing an address. On each appearance it
 * tries to get the device position, stores it in myLat/myLon and asks the map to recenter through
 * UpdateViewPortAction; when location is unavailable or disabled it checks and requests location
 * permission instead. Taps on the map overwrite the stored coordinates and replace the map's
 * annotations with a single pin. Confirming sends the map's current center to AddressAdd, and the
 * my-location button recenters on the stored coordinates.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Naxam.Controls.Mapbox.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Position = Naxam.Controls.Mapbox.Forms.Position;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Belvotix.Mobile.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressMap : ContentPage
	{
		/// <summary>
		/// Stored coordinates start at (0, 0) and keep that value until a position fix or a tap
		/// replaces them.
		/// </summary>
		double myLat = 0;
		double myLon = 0;

		public AddressMap()
		{
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

			InitializeComponent();
			// -----------------------------
			BindingContext = this;
			IsBusy = false;
			Content.IsEnabled = true;

			Content.IsEnabled = false;
			IsBusy = true;

			// The cart image name comes from the item count, so a count of 3 gives "b3.png".
			imgCart.Source = "b" + Helpers.Settings.NumItems.ToString() + ".png";

			IsBusy = false;
			Content.IsEnabled = true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Runs on every appearance, so a permission granted after an earlier visit is used the
			// next time the page appears.
			SetCurrentLocation();
		}

		//----------------------map-----------
		public Action<Position, double?, double?, bool, Action> UpdateViewPortAction { get; set; }
		//---------------------------
		private void SetPointerOnMap(double lat, double lon)
		{
			ObservableCollection<Annotation> annotations = new ObservableCollection<Annotation> {
				new PointAnnotation {
					Coordinate = new Position(lat, lon),
					Icon = "pin1"
				}				
			};

			Map.GetImageForAnnotationFunc = GetImageForAnnotationFunc;

			// Assigning a new one-element collection replaces any earlier pin, so at most one pin
			// from this method is on the map.
			Map.Annotations = annotations;

			// The action is null-checked; if nothing has assigned it, the pin is still placed but
			// the map does not recenter.
			UpdateViewPortAction?.Invoke(new Position(lat, lon), null, null, true, null);
		}

		//----
		private async void SetCurrentLocation()
		{
			try
			{
				// The page is disabled while the lookup runs and re-enabled before the method
				// returns on each path, including the outer catch.
				Content.IsEnabled = false;
				IsBusy = true;

				{
					IGeolocator locator = CrossGeolocator.Current;
					if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
					{
						try
						{
							locator.DesiredAccuracy = 2;

							var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, false);

							if (position != null)
							{
								myLat = position.Latitude;
								myLon = position.Longitude;
								await App.Sleep(2000);

								// Recentering uses the fields just set, so btnMyLocation_Tapped
								// later returns to this same fix.
								UpdateViewPortAction?.Invoke(new Position(myLat, myLon), null, null, true, null);

								IsBusy = false;
								Content.IsEnabled = true;

								return;
							}

							//------------

							IsBusy = false;
							Content.IsEnabled = true;

							return;
						}
						catch (Exception ex)
						{
							MyAlertsForm popup = new MyAlertsForm("Position Map:", ex.ToString(), "سعی دوباره", "error");
							await PopupNavigation.Instance.PushAsync(popup, true);

							//-------
							IsBusy = false;
							Content.IsEnabled = true;
						}
					}
					else
					{
						try
						{
							// The permission prompt runs only when location is not already
							// granted; this call never retries the position lookup.
							if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location)
								!= PermissionStatus.Granted)
							{
								if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
								{
									await DisplayAlert("", "جهت پیدا کردن موقعیت شما برروی نقشه، لطفا لوکیشن گوشی موبایل خود را روشن کنید", "روشن ...");
								}

								var results =
									await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
								if (results.ContainsKey(Permission.Location))
								{
									var permissionStatus = results[Permission.Location];
								}
							}

							IsBusy = false;
							Content.IsEnabled = true;
						}
						catch
						{

						}
					}
				}

				IsBusy = false;
				Content.IsEnabled = true;
			}
			catch
			{
				IsBusy = false;
				Content.IsEnabled = true;
			}

		}
		//------------
		public bool IsLocationAvailable()
		{
			if (!CrossGeolocator.IsSupported)
				return false;

			return CrossGeolocator.Current.IsGeolocationAvailable;
		}
		//----------------
		Position _position = null;

		/// <summary>
		/// Tries the cached last-known location first and requests a fresh fix with a 20-second
		/// timeout only when that cache is empty; the result goes to _position, not to myLat/myLon
		/// or the map.
		/// </summary>
		public async void GetPosition()
		{
			Plugin.Geolocator.Abstractions.Position location = null;

			try
			{
				IGeolocator locator = CrossGeolocator.Current;
				locator.DesiredAccuracy = 100;

				if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
				{
					location = await locator.GetLastKnownLocationAsync();
					if (location != null)
					{
						_position = new Position(location.Latitude, location.Longitude);

						return;
					}
					else
					{
						if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
						{
							location = await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);
							if (location != null)
								_position = new Position(location.Latitude, location.Longitude);
						}
					}
				}
			}
			catch
			{
				// Unable to get location; _position keeps its last fix
			}
		}

		//-----------map---
		ObservableCollection<Annotation> _Annotations;

		public ObservableCollection<Annotation> Annotations { get => _Annotations; set => _Annotations = value; }
		//---

		private void ExecuteDidTapOnMapCommand(Tuple<Position, Point> currentTap)
		{
			//--------
			if (currentTap == null)
				return;

			Position tapPosition = null;
			Point tapPoint;

			tapPosition = currentTap.Item1;
			tapPoint = currentTap.Item2;

			// Overwriting the stored coordinates makes the my-location button recenter on the last
			// tapped point rather than the device position.
			myLat = currentTap.Item1.Lat;
			myLon = currentTap.Item1.Long;

			PointAnnotation _pointAnnotation = new PointAnnotation();

			ObservableCollection<Annotation> annotations = new ObservableCollection<Annotation> {
				new PointAnnotation {
					Coordinate = tapPosition,
					Icon = "pin1"
				}
			};

			Map.GetImageForAnnotationFunc = GetImageForAnnotationFunc;

			Map.Annotations = annotations;
		}
		//---------------
		public Func<string, Tuple<string, string>> GetImageForAnnotationFunc => GetImageForAnnotation;

		private Tuple<string, string> GetImageForAnnotation(string annotationId)
		{
			// Every annotation id gets the same image pair, whatever value annotationId has.
			return new Tuple<string, string>("default_pin", "pin1.png");
		}

		private void Button_Clicked(object sender, EventArgs e)
		{
		}

		// ----------------------------------------------

		public async void btnAddressValid_Clicked(object sender, EventArgs e)
		{
			// The map's current center is sent, not the pin or myLat/myLon; double.ToString uses
			// the current culture's number format.
			await Navigation.PushAsync(new AddressAdd(Map.Center.Lat.ToString(), Map.Center.Long.ToString()));
		}

		//===========================================
		private async void btnImgCart_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new ViewCart());
		}
		//===============================================
		private void btnMyLocation_Tapped(object sender, EventArgs e)
		{
			// Recenters on whichever coordinates were stored last, from a device fix or a tap, or
			// (0, 0) if neither has happened.
			UpdateViewPortAction?.Invoke(new Position(myLat, myLon), null, null, true, null);
		}
	}
}
