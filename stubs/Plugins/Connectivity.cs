// Stand-in for the Xam.Plugin.Connectivity plug-in, which NuGet does not serve here. The phone's
// network is a device: connected unless a caller says otherwise.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
