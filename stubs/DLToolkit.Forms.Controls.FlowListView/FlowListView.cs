// Stand-in for DLToolkit's FlowListView, which NuGet does not serve here: a ListView that lays
// FlowItemsSource out in rows of FlowColumnCount (ItemsSource then holds the rows) and raises
// FlowItemTapped with the item that was tapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
                propertyChanged: (b, o, n) => ((FlowListView)b).LayOut());

        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).LayOut());

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public int FlowColumnCount
        {
            get { return (int)GetValue(FlowColumnCountProperty); }
            set { SetValue(FlowColumnCountProperty, value); }
        }

        public IList FlowItemsSource
        {
            get { return (IList)GetValue(FlowItemsSourceProperty); }
            set { SetValue(FlowItemsSourceProperty, value); }
        }

        public DataTemplate FlowColumnTemplate { get; set; }

        void LayOut()
        {
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            int columns = Math.Max(1, FlowColumnCount);
            ItemsSource = Enumerable.Range(0, (items.Count + columns - 1) / columns)
                .Select(row => items.Skip(row * columns).Take(columns).ToList())
                .ToList();
        }

        // What the platform calls when the user taps one item in a row.
        public void FlowPerformTap(object item)
        {
            FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, -1));
        }
    }
}
