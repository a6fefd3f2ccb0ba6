// Stand-in for the Xam.Plugins.Messaging plug-in, which NuGet does not serve here. The phone's
// dialer is a device: it records the numbers it was asked to dial.
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public class PhoneDialer
    {
        public bool CanMakePhoneCall { get; set; } = true;

        public List<string> Dialled { get; } = new List<string>();

        public void MakePhoneCall(string number, string name = null)
        {
            Dialled.Add(number);
        }
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
