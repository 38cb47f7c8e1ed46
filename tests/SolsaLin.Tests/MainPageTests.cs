/*
 * Tests MainPage's code screen, answer checking, end screen, diploma download and both timeouts by
 * driving its named views. Each test builds the app the way startup does, with a synchronous
 * dispatcher and, where needed, a recording browser. Private members are read or set through
 * reflection to skip the code screen, read the shuffled questions or shorten the timers. Because
 * xUnit creates a new instance for each test, every test starts on a fresh page.
 */
using System.Reflection;
using Microsoft.Maui.Dispatching;

namespace SolsaLin.Tests
{
    // Dispecer sincron: MainThread rulează acțiunea pe loc
    class InlineDispatcher : IDispatcher, IDispatcherProvider
    {
        /// <summary>
        /// Returning false, with Dispatch calling the action at once, runs any main-thread work
        /// synchronously on whichever thread posted it.
        /// </summary>
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) { action(); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        public IDispatcher? GetForCurrentThread() => this;
    }

    // Browser care ține minte ce i s-a cerut
    class RecordingBrowser : IBrowser
    {
        /// <summary>
        /// Keeps each opened address and launch mode in call order, so a test can assert that
        /// exactly one was opened.
        /// </summary>
        public List<(Uri Uri, BrowserLaunchMode Mode)> Opened { get; } = new();

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Opened.Add((uri, options.LaunchMode));
            return Task.FromResult(true);
        }
    }

    public class MainPageTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private readonly MainPage page;

        public MainPageTests()
        {
            // Set before the app is built so that anything created during startup finds this
            // dispatcher.
            DispatcherProvider.SetCurrent(new InlineDispatcher());
            var mauiApp = MauiProgram.CreateMauiApp();
            var app = mauiApp.Services.GetRequiredService<IApplication>();
            var window = (Window)app.CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
            page = (MainPage)((NavigationPage)window.Page!).CurrentPage;
        }

        T View<T>(string name) where T : Element => page.FindByName<T>(name);

        void Type(string entry, string text) => View<Entry>(entry).Text = text;

        /// <summary>
        /// Invokes the private StartQuiz directly, bypassing the code entry screen.
        /// </summary>
        void StartQuiz() => typeof(MainPage).GetMethod("StartQuiz", Private)!.Invoke(page, null);

        /// <summary>
        /// Reads the private shuffled list; the tests treat its order as the order in which
        /// questions are shown.
        /// </summary>
        List<(string Question, string Answer, string Info)> Quiz() =>
            (List<(string Question, string Answer, string Info)>)typeof(MainPage).GetField("shuffledQuizData", Private)!.GetValue(page)!;

        /// <summary>
        /// Only int fields can be set; an unknown name makes GetField return null, which fails on
        /// the null-forgiving access.
        /// </summary>
        void SetField(string name, int value) => typeof(MainPage).GetField(name, Private)!.SetValue(page, value);

        void Answer(string text)
        {
            Type("answerEntry", text);
            View<Button>("submitButton").SendClicked();
        }

        /// <summary>
        /// Swaps the case of each letter, so "Abc" becomes "aBC", to check that answers are matched
        /// regardless of case.
        /// </summary>
        static string SwapCase(string text) =>
            new(text.Select(c => char.IsUpper(c) ? char.ToLower(c) : char.ToUpper(c)).ToArray());

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for up to 5 seconds, then asserts once more so that a timeout
            // fails the test.
            var end = DateTime.UtcNow.AddSeconds(5);
            while (!condition() && DateTime.UtcNow < end) Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void WrongOrEmptyCode_ShowsErrorAndKeepsQuizHidden()
        {
            // Single throws unless the layout holds exactly one Button.
            var start = View<StackLayout>("codeEntryLayout").Children.OfType<Button>().Single();
            var error = View<Label>("codeErrorLabel");

            // A wrong code and an empty code must both show the error and keep the quiz hidden.
            foreach (var code in new[] { "12345", "" })
            {
                Type("codeEntry", code);
                start.SendClicked();
                Assert.True(error.IsVisible);
                Assert.Equal("❌ Cod incorect!", error.Text);
                Assert.False(View<StackLayout>("quizLayout").IsVisible);
            }

            // Typing into the code field again is expected to hide the error.
            Type("codeEntry", "1");
            Assert.False(error.IsVisible);
        }

        [Fact]
        public void WrongAnswerKeepsQuestion_RightAnswerMovesOn()
        {
            StartQuiz();
            var quiz = Quiz();
            var question = View<Label>("questionLabel");

            Answer("gresit");
            Assert.Equal("✖ Greșit! Încearcă din nou.", View<Label>("resultLabel").Text);
            Assert.Equal(quiz[0].Question, question.Text);

            // Surrounding spaces plus swapped case must still count as correct.
            Answer($"  {SwapCase(quiz[0].Answer)} ");
            Assert.Equal(quiz[1].Question, question.Text);

            // Anagrama are exact literele răspunsului
            var anagram = quiz.Single(q => q.Info.Contains("anagramă"));
            // Compares the sorted letters, so an answer of "munte" and a last line of "TUNEM" both
            // sort to "EMNTU".
            Assert.Equal(anagram.Answer.ToUpper().Order(), anagram.Question.Split('\n').Last().Order());
            // The question must state the answer's letter count, as in " 5 litere".
            Assert.Contains($" {anagram.Answer.Length} litere", anagram.Question);
        }

        [Fact]
        public void AllAnswered_ShowsEndAndDownloadOpensDiploma()
        {
            var browser = new RecordingBrowser();
            typeof(Browser).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { browser });
            StartQuiz();
            var quiz = Quiz();

            // After shuffling, the last question must still be the one answered 1954.
            Assert.Equal("1954", quiz.Last().Answer);
            // Answers every question in the order shown, each padded with spaces and case-swapped.
            foreach (var (_, answer, _) in quiz) Answer($" {SwapCase(answer)} ");

            Assert.StartsWith("🎉 Felicitări!", View<Label>("questionLabel").Text);
            Assert.False(View<Entry>("answerEntry").IsVisible);
            Assert.False(View<Button>("submitButton").IsVisible);
            var download = View<Button>("downloadButton");
            Assert.True(download.IsVisible);

            download.SendClicked();
            var (uri, mode) = Assert.Single(browser.Opened);
            Assert.EndsWith("/Diploma-de-Mare-Cercetas-al-Banatului-Montan.pdf", uri.ToString());
            Assert.Equal(BrowserLaunchMode.SystemPreferred, mode);
        }

        [Fact]
        public void GameTimeOut_EndsTheGame()
        {
            StartQuiz();
            // Shrinking the remaining game time lets the countdown run out within WaitFor's five
            // seconds.
            SetField("remainingTime", 1);

            WaitFor(() => View<Label>("questionLabel").Text == "⏰ Timpul a expirat!");
            Assert.False(View<Entry>("answerEntry").IsVisible);
            Assert.False(View<Button>("submitButton").IsVisible);
        }

        [Fact]
        public void QuestionTimeOut_MovesToNextQuestionAndRestartsCountdown()
        {
            StartQuiz();
            var quiz = Quiz();
            // A one-unit limit makes the current question expire, after which the label is checked
            // for a restarted countdown ending in 06:59.
            SetField("questionTimeLimit", 1);

            WaitFor(() => View<Label>("questionLabel").Text == quiz[1].Question);
            WaitFor(() => View<Label>("questionTimerLabel").Text.EndsWith("06:59"));
        }
    }
}
