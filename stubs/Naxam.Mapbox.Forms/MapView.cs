// Stand-in for the Naxam Mapbox map for Xamarin.Forms, which NuGet does not serve here. Drawing the
// map is a platform renderer's work; this keeps the camera's centre and zoom, and hands the page an
// UpdateViewPortAction that moves them as the real map's camera does.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Naxam.Controls.Mapbox.Forms
{
    public class Position
    {
        public Position() { }

        public Position(double lat, double lon)
        {
            Lat = lat;
            Long = lon;
        }

        public double Lat { get; set; }
        public double Long { get; set; }
    }

    public class Annotation
    {
    }

    public class PointAnnotation : Annotation
    {
        public Position Coordinate { get; set; }
        public string Icon { get; set; }
    }

    public class MapView : View
    {
        public static readonly BindableProperty CenterProperty =
            BindableProperty.Create(nameof(Center), typeof(Position), typeof(MapView), null, BindingMode.TwoWay);

        public static readonly BindableProperty ZoomLevelProperty =
            BindableProperty.Create(nameof(ZoomLevel), typeof(double), typeof(MapView), 10.0, BindingMode.TwoWay);

        public static readonly BindableProperty AnnotationsProperty =
            BindableProperty.Create(nameof(Annotations), typeof(ObservableCollection<Annotation>), typeof(MapView));

        public static readonly BindableProperty IsMarkerClickedProperty =
            BindableProperty.Create(nameof(IsMarkerClicked), typeof(bool), typeof(MapView), false);

        // The map hands its camera mover to the page through this property's binding.
        public static readonly BindableProperty UpdateViewPortActionProperty =
            BindableProperty.Create(nameof(UpdateViewPortAction), typeof(Action<Position, double?, double?, bool, Action>),
                typeof(MapView), null, BindingMode.OneWayToSource);

        public MapView()
        {
            // Here the centre and zoom change at once, the bearing and animated arguments are
            // ignored and completed runs straight away, while the real map's renderer moves its
            // camera, animating it when asked.
            UpdateViewPortAction = (center, zoomLevel, bearing, animated, completed) =>
            {
                Center = center;
                if (zoomLevel.HasValue)
                    ZoomLevel = zoomLevel.Value;
                completed?.Invoke();
            };
        }

        public Position Center
        {
            get { return (Position)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public ObservableCollection<Annotation> Annotations
        {
            get { return (ObservableCollection<Annotation>)GetValue(AnnotationsProperty); }
            set { SetValue(AnnotationsProperty, value); }
        }

        public bool IsMarkerClicked
        {
            get { return (bool)GetValue(IsMarkerClickedProperty); }
            set { SetValue(IsMarkerClickedProperty, value); }
        }

        public Action<Position, double?, double?, bool, Action> UpdateViewPortAction
        {
            get { return (Action<Position, double?, double?, bool, Action>)GetValue(UpdateViewPortActionProperty); }
            set { SetValue(UpdateViewPortActionProperty, value); }
        }

        public Func<string, Tuple<string, string>> GetImageForAnnotationFunc { get; set; }
    }
}
