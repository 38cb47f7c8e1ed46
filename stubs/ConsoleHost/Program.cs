// Stand-in for the phone, not part of the app: it gives SolsaLin a main thread, a screen as text,
// a keyboard (one line typed fills the visible field and presses the first visible button) and a browser.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using Microsoft.Maui.Dispatching;

namespace SolsaLin.ConsoleHost
{
    // Firul principal: coada de acțiuni, rulate una câte una pe firul buclei
    class LoopDispatcher : IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> queue = new();
        private readonly Thread loopThread = Thread.CurrentThread;

        public bool IsDispatchRequired => Thread.CurrentThread != loopThread;

        public bool Dispatch(Action action)
        {
            queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("Aplicația nu folosește timere de dispecer");

        public IDispatcher? GetForCurrentThread() => this;

        // Bucla: rulează acțiunile până când afterEach spune stop
        public void Run(Func<bool> afterEach)
        {
            do queue.Take()();
            while (afterEach());
        }
    }

    // Browserul: afișează adresa cerută
    class ConsoleBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"(browser {options.LaunchMode}) {uri}");
            return Task.FromResult(true);
        }
    }

    static class Program
    {
        static void Main()
        {
            var dispatcher = new LoopDispatcher();
            DispatcherProvider.SetCurrent(dispatcher);
            // Essentials pe net10.0 simplu nu are un mod public de a seta browserul
            typeof(Browser).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { new ConsoleBrowser() });

            var mauiApp = MauiProgram.CreateMauiApp();
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            var window = (Window)app.CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
            var page = ((NavigationPage)window.Page!).CurrentPage;

            bool running = true;
            new Thread(() =>
            {
                while (Console.ReadLine() is string line)
                    dispatcher.Dispatch(() => Type(page, line));
                dispatcher.Dispatch(() => running = false);
            }) { IsBackground = true }.Start();

            string shown = "";
            bool Show()
            {
                var text = Render(page);
                if (text != shown)
                {
                    shown = text;
                    Console.WriteLine("--------");
                    Console.Write(shown);
                }
                return running;
            }
            Show();
            dispatcher.Run(Show);
        }

        // Tastatura: textul intră în câmpul vizibil, apoi se apasă primul buton vizibil
        static void Type(Element page, string line)
        {
            var views = Visible(page).ToList();
            var entry = views.OfType<Entry>().FirstOrDefault();
            if (entry != null) entry.Text = line;
            views.OfType<Button>().FirstOrDefault()?.SendClicked();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement { IsVisible: false }) yield break;
            yield return element;
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                foreach (var e in Visible(child))
                    yield return e;
        }

        // Ecranul ca text, în ordinea arborelui
        static string Render(Element page)
        {
            var text = new StringBuilder();
            foreach (var element in Visible(page))
            {
                switch (element)
                {
                    case Label { Text: { Length: > 0 } label }: text.AppendLine(label); break;
                    case Entry entry: text.AppendLine($"[{(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text)}]"); break;
                    case Button button: text.AppendLine($"<{button.Text}>"); break;
                    case Image { Source: FileImageSource file }: text.AppendLine(file.File); break;
                }
            }
            return text.ToString();
        }
    }
}
