// Stands in for the phone (Android) that hosts the app: starts it with the intent's extra
// (`dotnet run --project stubs/Phone -- [intent]`) and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AndroidPhone;
using Xamarin.Forms;

Console.OutputEncoding = System.Text.Encoding.UTF8;
Phone.Start(args.Length > 0 ? args[0] : "");
Thread.Sleep(2000); // the first page loads its data (it may call the API)
Phone.Invoke(() =>
{
    Console.WriteLine("Page: " + Phone.TopPage?.GetType().Name);
    if (Phone.TopPopup is Page popup)
    {
        Console.WriteLine("Popup: " + popup.GetType().Name);
        foreach (var text in Texts(popup)) Console.WriteLine("  " + text.Replace("\n", " "));
    }
    foreach (var uri in Phone.OpenedUris) Console.WriteLine("Opened: " + uri);
});

static IEnumerable<string> Texts(Element element) =>
    (element is Label { Text: { Length: > 0 } text } ? new[] { text } : Enumerable.Empty<string>())
    .Concat(((IElementController)element).LogicalChildren.SelectMany(Texts));
