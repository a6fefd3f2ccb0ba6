namespace Belvotix.Mobile.Services
{
    /// <summary>
    /// The phone's network switches, asked for from the no-internet popup; true when the phone
    /// turned it on.
    /// </summary>
    public interface IDeviceState
    {
        bool TurnOnWiFi();
        bool TurnOnMobileData();
    }
}
