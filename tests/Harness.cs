using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidPhone;
using Belvotix.Mobile.Helpers;
using Belvotix.Mobile.View;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belvotix.Mobile.Tests
{
    /// <summary>
    /// The server stand-in on a free port of 127.0.0.1, started once for the whole run, with the
    /// SMS it prints.
    /// </summary>
    public static class TestServer
    {
        public const string SeedMobile = "09120000001", SeedPassword = "1234";
        static readonly ConcurrentQueue<string> sms = new ConcurrentQueue<string>();
        static readonly Lazy<string> address = new Lazy<string>(Start);
        static int mobiles = new Random().Next(1000000, 8999999);

        public static string Address => address.Value;

        static string Start()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Belvotix.sln"))) root = Path.GetDirectoryName(root);
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}")
            {
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false
            };
            var server = Process.Start(info);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            var listening = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                if (e.Data.Contains("Now listening on")) listening.Set();
                if (e.Data.StartsWith("SMS to ")) sms.Enqueue(e.Data);
            };
            server.BeginOutputReadLine();
            Assert.True(listening.Wait(TimeSpan.FromSeconds(60)), "the server stand-in did not start");
            var url = $"http://127.0.0.1:{port}/";
            Environment.SetEnvironmentVariable("BASE_API_ADDRESS", url);
            return url;
        }

        /// <summary>A mobile no member has yet, as the user types it.</summary>
        public static string NewMobile() => "091" + Interlocked.Increment(ref mobiles).ToString("D8");

        /// <summary>The code in the last SMS sent to this mobile, waiting for one sent after <paramref name="skip"/> earlier ones.</summary>
        public static string Code(string mobile, int skip = 0)
        {
            var to = "SMS to " + long.Parse(mobile) + ":";
            Assert.True(SpinWait.SpinUntil(() => sms.Count(l => l.StartsWith(to)) > skip, 10000), "no SMS to " + mobile);
            return Regex.Match(sms.Last(l => l.StartsWith(to)), @"\d{4}\s*$").Value.Trim();
        }

        public static int SmsCount(string mobile) => sms.Count(l => l.StartsWith("SMS to " + long.Parse(mobile) + ":"));

        public static JToken Get(string route)
        {
            using var http = new HttpClient();
            return JToken.Parse(http.GetStringAsync(Address + route).Result);
        }

        /// <summary>Posts as the app does and returns the reply unwrapped as the app unwraps it.</summary>
        public static JObject Post(string route, object body)
        {
            var json = JObject.FromObject(body);
            json["Token"] = pubClass.GetToken.BaseApiToken;
            using var http = new HttpClient();
            var reply = http.PostAsync(Address + route, new StringContent(json.ToString(), Encoding.UTF8, "application/json")).Result;
            return JObject.Parse(reply.Content.ReadAsStringAsync().Result.Replace("\"", "").Replace("\\", "\""));
        }

        /// <summary>A new active member with a service city, stored in the settings as Login stores one.</summary>
        public static string SignUp(int cityId = 11)
        {
            var mobile = NewMobile();
            Post("api/MemberRegister/Set", new { Firstname = "علی", Lastname = "رضایی", Mobile = long.Parse(mobile), Password = "1234" });
            Post("api/ConfirmRegister/Set", new { Mobile = long.Parse(mobile), Code = Code(mobile) });
            var login = Post("api/Login/Set", new { Mobile = long.Parse(mobile), Password = "1234" });
            Post("api/ServiceCity/Set", new { MemId = (long)login["Memid"], ProvinceId = cityId / 10, CityId = cityId });
            Settings.Logination = true;
            Settings.MemberId = (string)login["Memid"];
            Settings.CityId = cityId.ToString();
            Settings.FirstName = "علی";
            Settings.LastName = "رضایی";
            Settings.Mobile = mobile;
            return mobile;
        }
    }

    /// <summary>
    /// What each test starts from, and the user's hands: typing, clicking, tapping, waiting.
    /// </summary>
    public abstract class AppTest
    {
        protected AppTest()
        {
            _ = TestServer.Address;
            // A settings file of the test's own: what an earlier test's app still writes goes to its file.
            Environment.SetEnvironmentVariable("APP_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), "belvotix-tests", Guid.NewGuid() + ".json"));
            CrossConnectivity.Current.IsConnected = true;
        }

        /// <summary>Starts the app as the phone does and waits for the page on top to be a T.</summary>
        protected static T Launch<T>(string intent = "") where T : Page
        {
            Phone.Start(intent);
            return Phone.WaitForPage<T>();
        }

        protected static T Page<T>() where T : Page => Phone.WaitForPage<T>();

        protected static long MemId => long.Parse(Settings.MemberId);

        protected static T Popup<T>() where T : Rg.Plugins.Popup.Pages.PopupPage => Phone.WaitForPopup<T>();

        protected static T Named<T>(Element root, string name) where T : Element => Phone.Invoke(() => root.FindByName<T>(name));

        protected static IEnumerable<Element> All(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(All));

        /// <summary>The first T in the page whose text (a Button's or Label's) is the given one.</summary>
        protected static T WithText<T>(Element root, string text) where T : Element =>
            Phone.Invoke(() => All(root).OfType<T>().First(e => (e as Button)?.Text == text || (e as Label)?.Text == text));

        protected static void Type(Element root, string entry, string text) =>
            Phone.Invoke(() => root.FindByName<InputView>(entry).Text = text);

        protected static void Click(Button button) => Phone.Invoke(() => button.SendClicked());

        protected static void Click(Element root, string button) => Click(Named<Button>(root, button));

        protected static void Tap(Xamarin.Forms.View view) =>
            Phone.Invoke(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

        /// <summary>Fills the Login page on top and taps its button.</summary>
        protected static Page LogIn(string mobile, string password)
        {
            var login = (Page)Phone.TopPage;
            Type(login, "tbMobile", mobile);
            Type(login, "tbPassword", password);
            Click(login, "btnLogin");
            return login;
        }

        /// <summary>Closes the popup on top, as its button does.</summary>
        protected static void ClosePopup() => Phone.Invoke(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

        protected static bool Visible(Element page, string name) => Phone.Invoke(() => page.FindByName<VisualElement>(name).IsVisible);

        /// <summary>Waits for a popup saying the text, and closes it.</summary>
        protected static void PopupSays(string text)
        {
            Popup<MyAlertsForm>();
            Until(() => PopupText().Contains(text), "a popup saying " + text);
            ClosePopup();
            Until(() => Phone.TopPopup == null, "the popup closes");
        }

        /// <summary>The texts of the popup on top, joined.</summary>
        protected static string PopupText() =>
            Phone.Invoke(() => string.Join(" ", All(Phone.TopPopup).OfType<Label>().Select(l => l.Text)));

        protected static void Until(Func<bool> condition, string what) =>
            Assert.True(Phone.WaitFor(condition), what + "; " + Phone.Describe());
    }
}
