// Stand-in for the phone platform, which does not build here: a headless Xamarin.Forms platform
// with a main-thread queue, and what a renderer does for the page on screen (platform enabled,
// appearing and disappearing, layout at a phone's size, answers to alerts and action sheets).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MarketingMobileApp.DependencyServiceInterfaces;
using MarketingMobileApp.Sharing;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public class HeadlessPhone : SynchronizationContext, IPlatformServices, ISystemResourcesProvider
    {
        public static readonly Size ScreenSize = new Size(360, 640);

        private readonly BlockingCollection<Action> mainThreadQueue = new BlockingCollection<Action>();
        private int mainThreadId = Thread.CurrentThread.ManagedThreadId;
        private Page shownRoot;
        private Page shownPage;
        private bool layoutNeeded;
        private readonly HashSet<Page> enabledPages = new HashSet<Page>();

        /// <summary>
        /// Sets the platform up on the calling thread, which becomes the main thread, and
        /// registers the device services the platform heads register.
        /// </summary>
        public HeadlessPhone(Action<string> output)
        {
            Output = output;
            SetSynchronizationContext(this);
            Device.PlatformServices = this;
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<IAssetReaderService>(new AssetReaderService());
            DependencyService.RegisterSingleton<IDeviceCapabilityService>(DeviceServices = new DeviceCapabilityService(this));
            DependencyService.RegisterSingleton<IToast>(DeviceServices);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Prompt(alert, $"Alert: {alert.Title}: {alert.Message} [{alert.Accept}/{alert.Cancel}]"));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) =>
                Prompt(sheet, $"Action sheet: {sheet.Title} [{string.Join("/", sheet.Buttons.Append(sheet.Cancel).Where(b => b != null))}]"));
        }

        public Action<string> Output { get; set; }

        public DeviceCapabilityService DeviceServices { get; }

        /// <summary>
        /// The alert or action sheet waiting for an answer.
        /// </summary>
        public object Pending { get; private set; }

        /// <summary>
        /// The page on screen: the current page inside the app's tabs and navigation pages.
        /// </summary>
        public Page ShownPage => shownPage;

        public string RuntimePlatform { get; set; } = Xamarin.Forms.Device.Android;

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != mainThreadId;

        /// <summary>
        /// Always Light here, whereas a real platform reports the device's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void Log(string line) => Output?.Invoke(line);

        /// <summary>
        /// Answers the pending alert (true is its accept button) or action sheet (the button's text).
        /// </summary>
        public void Answer(object answer)
        {
            var pending = Pending;
            Pending = null;
            Log($"  answered: {answer}");
            if (pending is AlertArguments alert)
            {
                alert.SetResult((bool)answer);
            }
            else
            {
                ((ActionSheetArguments)pending).SetResult((string)answer);
            }
        }

        /// <summary>
        /// Runs the main thread's work until the condition holds or the time is up; true when it
        /// holds.
        /// </summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            SetSynchronizationContext(this);
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                UpdateScreen();
                if (condition())
                {
                    return true;
                }
                var left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }
                if (mainThreadQueue.TryTake(out var action, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20)))
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Runs the main thread's work until nothing has come for a while.
        /// </summary>
        public void RunUntilIdle(int quietMilliseconds = 300)
        {
            var quietSince = DateTime.UtcNow;
            RunUntil(() =>
            {
                if (mainThreadQueue.Count > 0)
                {
                    quietSince = DateTime.UtcNow;
                }
                return DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(quietMilliseconds);
            }, TimeSpan.FromSeconds(30));
        }

        private void Prompt(object prompt, string text)
        {
            Log(text);
            Pending = prompt;
        }

        private static Page LeafPage(Page page)
        {
            var modal = page?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                return LeafPage(modal);
            }
            return page is IPageContainer<Page> container ? LeafPage(container.CurrentPage) : page;
        }

        /// <summary>
        /// What a renderer does when the app's page on screen changes or needs a new layout.
        /// </summary>
        private void UpdateScreen()
        {
            var root = Application.Current?.MainPage;
            var leaf = LeafPage(root);
            if (leaf != shownPage)
            {
                if (root != shownRoot)
                {
                    shownRoot?.SendDisappearing();
                }
                shownPage?.SendDisappearing();
                if (shownPage != null)
                {
                    shownPage.MeasureInvalidated -= OnMeasureInvalidated;
                }
                shownRoot = root;
                shownPage = leaf;
                if (leaf == null)
                {
                    return;
                }
                Log($"Page: {leaf.GetType().Name}");
                EnablePlatform(root);
                EnablePlatform(leaf);
                leaf.MeasureInvalidated += OnMeasureInvalidated;
                leaf.Layout(new Rectangle(Point.Zero, ScreenSize));
                root.SendAppearing();
                leaf.SendAppearing();
            }
            else if (layoutNeeded && leaf != null)
            {
                layoutNeeded = false;
                leaf.ForceLayout();
            }
        }

        private void OnMeasureInvalidated(object sender, EventArgs e) => layoutNeeded = true;

        /// <summary>
        /// Marks the page and its descendants as shown by the platform, and those added later.
        /// </summary>
        private void EnablePlatform(Page page)
        {
            if (enabledPages.Add(page))
            {
                EnableElement(page);
                page.DescendantAdded += (sender, e) => EnableElement(e.Element);
            }
        }

        private static void EnableElement(Element element)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                EnableElement(child);
            }
        }

        public override void Post(SendOrPostCallback callback, object state) => BeginInvokeOnMainThread(() => callback(state));

        public void BeginInvokeOnMainThread(Action action) => mainThreadQueue.Add(() =>
        {
            var previous = Current;
            SetSynchronizationContext(this);
            action();
            SetSynchronizationContext(previous);
        });

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public Ticker CreateTicker() => new PhoneTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Title => 28,
            NamedSize.Header => 32,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws here, whereas the Android platform returns the app's isolated storage, which
        /// Xamarin.Forms uses, for example, to cache images loaded from addresses.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this platform.");

        /// <summary>
        /// Records the address in the outbox and output instead of opening it in the device's
        /// browser, as a real platform does.
        /// </summary>
        public void OpenUriAction(Uri uri) => DeviceServices.Record($"Browser: {uri}");

        public void QuitApplication() => Log("Quit");

        /// <summary>
        /// Text is measured at about 0.6 of the font size a character, wrapped to the width it
        /// may take; any other view asks for 40 by 40.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A real platform asks the view's native renderer to measure it; here only labels,
            // buttons and pickers are sized, from their text. For example, 10 characters at size
            // 14 give 84 by 18.2, or two lines, 50 by 36.4, when only 50 of width is free.
            var (text, fontSize) = view switch
            {
                Label label => (label.Text ?? label.FormattedText?.ToString(), label.FontSize),
                Button button => (button.Text, button.FontSize),
                Picker picker => (picker.SelectedItem?.ToString(), picker.FontSize),
                _ => (null, 0d)
            };
            if (text == null)
            {
                return new SizeRequest(new Size(40, 40));
            }
            var width = text.Length * fontSize * 0.6;
            var lines = 1.0;
            if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
            {
                lines = Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, lines * fontSize * 1.3));
        }

        /// <summary>
        /// An empty dictionary here, whereas the platforms fill it with their text styles for
        /// Device.Styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        private class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenSize.Width * 2, ScreenSize.Height * 2);
            public override Size ScaledScreenSize => ScreenSize;
            public override double ScalingFactor => 2;
        }

        private class PhoneTicker : Ticker
        {
            private readonly HeadlessPhone phone;
            private Timer timer;

            public PhoneTicker(HeadlessPhone phone)
            {
                this.phone = phone;
            }

            protected override void EnableTimer() =>
                timer = new Timer(state => phone.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}
