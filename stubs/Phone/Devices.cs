// Stands in for the phone (Android) that hosts the app: the device services the app asks for
// through DependencyService (Belvotix.Mobile.Services.IDeviceState, IPhotoPickerService).
using System;
using System.IO;
using System.Threading.Tasks;
using Belvotix.Mobile.Services;

namespace AndroidPhone
{
    /// <summary>The network switches: the phone turns them on (recorded in Phone.DeviceActions).</summary>
    sealed class DeviceState : IDeviceState
    {
        public bool TurnOnWiFi() { Phone.DeviceAction(nameof(TurnOnWiFi)); return true; }
        public bool TurnOnMobileData() { Phone.DeviceAction(nameof(TurnOnMobileData)); return true; }
    }

    /// <summary>The gallery: the user picks the file named by PICKED_PHOTO; none set means they cancelled.</summary>
    sealed class PhotoPicker : IPhotoPickerService
    {
        public async Task<Stream> GetImageStreamAsync()
        {
            await Task.Yield(); // the gallery answers later, on the main thread
            var path = Environment.GetEnvironmentVariable("PICKED_PHOTO");
            return string.IsNullOrEmpty(path) ? null : File.OpenRead(path);
        }
    }
}
