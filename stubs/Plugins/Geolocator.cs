// Stand-in for the Xam.Plugin.Geolocator plug-in, which NuGet does not serve here. The phone's
// location is a device: a position a caller sets (a point in Tehran until then), or the failure a
// caller sets (no fix, location refused), which each request then throws.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<Position> GetLastKnownLocationAsync();
    }
}

namespace Plugin.Geolocator
{
    public class Geolocator : IGeolocator
    {
        public bool IsGeolocationAvailable { get; set; } = true;
        public bool IsGeolocationEnabled { get; set; } = true;
        public double DesiredAccuracy { get; set; }
        public Position Position { get; set; } = new Position { Latitude = 35.7219, Longitude = 51.3347 };
        public Exception Failure { get; set; }

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Failure != null ? Task.FromException<Position>(Failure) : Task.FromResult(Position);

        public Task<Position> GetLastKnownLocationAsync() => Failure != null ? Task.FromException<Position>(Failure) : Task.FromResult(Position);
    }

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;
        public static Geolocator Current { get; } = new Geolocator();
    }
}
