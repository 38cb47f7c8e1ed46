/*
 * Runs a timed outdoor quiz behind an access code. The quiz has a 60-minute overall countdown and
 * a 7-minute countdown for each question. The page opens on the code-entry layout, and the right
 * code switches to the quiz layout. StartQuiz shuffles the questions, starts both timers and shows
 * the first question. Correct answers and question timeouts both go through MoveToNextQuestion,
 * which advances a shared index, so every path ends in the same finished screen. When the overall
 * countdown reaches zero instead, a separate time-up screen appears without the download button.
 */
namespace SolsaLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Position in shuffledQuizData rather than quizData. It equals the list's Count once every
        /// question is done, and ShowCurrentQuestion, OnSubmitClicked and MoveToNextQuestion all
        /// check that bound.
        /// </summary>
        private int currentQuestionIndex = 0;
        /// <summary>
        /// Both timers stay null until StartTimers creates them, which is why most later uses go
        /// through ?. to reach them.
        /// </summary>
        private System.Timers.Timer? quizTimer;
        private System.Timers.Timer? questionTimer;
        /// <summary>
        /// Seconds left in the whole quiz. StartQuiz sets it from timeLimit, and OnQuizTimerElapsed
        /// decrements it on the timer's thread before it is read on the main thread.
        /// </summary>
        private int remainingTime;

        /// <summary>
        /// Each entry is a question text, the expected answer and a hint shown under it. Answers
        /// are compared after lowercasing, so an entry such as "H2O" also accepts "h2o". The final
        /// entry here is always asked last, whatever the shuffle does.
        /// </summary>
        private readonly List<(string Question, string Answer, string Info)> quizData = new()
        {
            (
                "Mă vezi din depărtare, sunt alb, brăzdat și bătrân.\r\nUmbra mea e largă, iar trunchiul – sprijin pentru drumeți.\r\nNu-s mulți ca mine pe acest platou. Caută în spatele meu ?",
                "1985",
                "Îți dau un indiciu: M-ai vazut încă de la început aici.Caută-mă și află în ce an am văzut lumina pentru prima dată."
            ),
             (
                "Ai trecut prin pădure, acum pune mintea la treabă. Află raspunsul la acest test de matematică pentru a putea merge mai departe! \r\n5 × 3 + 24 ÷ 6 - 2 = ?",
                "17",
                "Poți solicita ajutorul oricărui turist sau vizitator de pe traseu – munca în echipă e binevenită!Nu folosi telefonul – adevărata aventură e în oameni și natură ."
             ),
            (
                "La marginea parcării auto de la Cota 730,unde drumul se oprește, dar curiozitatea începe,\r\nse află o piatră albă,cu o forma bine definită\r\nAceasta nu este doar o piatră, ci o piesă dintr-un cod bine ascuns.\r\nDescoperă piatra și introdu codul secret!",
                "SOARE",
                "Indiciu:Sunt mereu conectat cu Pământul!"
            ),
            (
                "Pe acest platou, se află un copac aparte. Nu e cel mai mare, nici cel mai bătrân, dar e unic.\r\nOamenii din Luncanii de Jos îl numeau cel care îndulcea drumul celor obosiți\r\nLegenda spune că acest copac a fost martorul tuturor generațiilor și că, undeva pe trunchiul lui, se ascunde un cod secret vizibil doar pentru cei care privesc cu inimă deschisă!",
                "2001",
                "Indiciu:Caută pe platou copacul care NU este brad, fag sau mesteacăn. Uită-te cu atenție pe trunchi – vei găsi răspunsul dorit!"
            ),
              (
                "Un cuvânt cu 8 litere stã ascuns.\r\nAre munte, luminã si drum în el.\r\nDar literele sunt amestecate, ca frunzele în vânt.\r\nCautã-le pe toate si pune-le in rând - vei descoperi locul din poveste!\"\r\n\r\n\r\nXEBDENZE",
                "zenbedex",
                "Indiciu: Descoperă ce înseamnă anagramă și proba este ca și rezolvată"
            ),
             (
                "De pe platoul Zenbedex, într-o zi senină, dacă privești cu atenție spre orizont, poți zări o siluetă puternică, tăcută, care veghează dincolo de păduri – Vârful Padeș, un simbol al înălțimii și perseverenței,ușor de zărit dacă vezi antena din vârful său.\r\n Legenda spune că cine îi cunoaște înălțimea cu precizie, se poate orienta mai bine pe orice cărare a Banatului Montan.",
                "1382",
                "Indiciu:Află ce altitudine are Vârful Padeș din Munții Poiana Ruscă. Poți întreba alți drumeți, ghizi, te poți uita pe indicatoare sau hărți montane din zonă. Nu folosi telefonul – adevărata aventură e în oameni și natură."
            ),
            (
                "Mica Unire! Caută pe catarg anul în care s-au unit cele două Principate.Două țări, un singur vis – așa a început povestea României moderne. Vrei să afli când s-a scris prima filă din această poveste? Privește spre steagul care flutură în vânt.",
                "1859",
                "Indiciu:Găsește anul inscripționat pe catargul steagului tricolor. Scrie cifra exactă – ea îți va dezvălui cheia pentru pasul următor"
            ),
            (
                "Nu curge râul, dar dă viață.\r\nNu e izvor, dar stă în piatră.\r\nCând sete ai, spre ea pornești –\r\nȘi uneori, un cod găsești",
                "H2O",
                "Indiciu:Găsește locul despre care vorbește ghicitoarea. Privește atent – poate fi mai ușor decât crezi!"
            ),

            (
                "Terasa din lemn (acoperită) ascunde un indiciu printre trunchiuri. Copacii care formează pereții n-au fost aleși întâmplător – ei poartă o legătură cu începutul vieții și al primăverii.Caută cu atenție, literele sunt ascunse printre scoarțe",
                "ament",
                "Indiciu:este numele florii de mesteacăn ce înverzește în luna aprilie"
            ),
            (
                "Ai ajuns într-un loc unde visele au greutate și ARIPILE devin reale. Nu toți pot vedea ce e scris aici. Numai cei care privesc dincolo de aparențe găsesc ceea ce nu e în față, ci… în spate.Apropie-te de simbolul visului.\r\n Întoarce privirea acolo unde alții nu se uită. Cuvântul care definește libertatea te așteaptă.",
                "zbor",
                "Indiciu:Caută festivalul zborului și nu te opri doar la poze."
                ),
             ( "Pe platou, inima nu e doar un simbol. Ea poartă povești, promisiuni și secrete închise cu chei..\r\n Printre zecile de lacăte inchise cu dorințele celor care ne-au vizitat, doar unul vorbește pe limba celor care simt cu adevărat. Este inscripționat cu un cuvânt puternic, care unește și leagă pentru totdeauna.",
                "dragoste",
                "Indiciu:Nu căuta nume sau inițiale – caută sentimentul"
                ),
            (
                "Cei care știu să ajungă unde vor, nu se tem să urmeze drumul necunoscut. Pe platou, semnele trecutului și ale viitorului se împletesc… doar cei atenți le pot citi.\r\n Pe unul dintre indicatoarele care arată direcții, stă ascuns un cuvânt-cheie. Nu e o destinație, ci mai degrabă drumul în sine. Privește din spatele unui călător adevărat.",
                "traseu",
                "Indiciu:Nu căuta nume sau destinații - caută secretul"
                ),
              (
                "Pe acest platou, există porți către visare. Nu-s de fier, nici din plastic, dar te țin suspendat între cer și pământ. Doar una ascunde cheia de care ai nevoie.",
                "relaxare",
                "Indiciu:Privește hamacele – par porți de fotbal. Doar una îți va arăta calea. Caută cu atenție și vei găsi cuvântul care definește starea ce ti-o oferă"
                ),
             (
                "Un cinema în aer liber, dar lipsește ceva... În fața ta, un ecran mare se înalță lângă un stejar bătrân. Proiectorul e pregătit, dar nu pornește. Ceva esențial încă lipsește...",
                "FILM",
                "Indiciu:Cineva a uitat ceva – un cuvânt simplu, dar esențial. Fără el, proiecția nu poate începe. Poveștile rămân tăcute, iar ecranul... alb și gol"
               ),
              (
                "La intrarea pe platou, un cuvânt s-a strecurat pe unul dintre stâlpii ce susțin literele mari Zenbedex.Este un cuvânt simplu, dar plin de semnificație.\r\nAre legătură cu primăvara, cu natura și cu frumusețea locului.”",
                "floare",
                "Indiciu:Caută la baza stâlpilor de metal. Doar unul dintre ei a înflorit…"
                ),
             (
                "Pe acest platou liniștit, se înalță doi frați bătrâni – mesteceni cu trunchi alb și inimi ascunse. Dacă te uiți de pe terasă la ei, cel din dreapta poate să păstreze un secret. La baza lui, natura a sculptat o deschidere, o intrare tăcută către povești nespuse.",
                "scorbura",
                "Indiciu:Dacă ascunzi un obiect în interiorul lui , se spune ca l-ai ascuns în ________ lui"
                ),
              (
                "Se spune că, atunci când soarele apune peste platoul Zenbedex, o lumină rătăcită prinde viață. O luminiță care nu arde, dar veghează. Nu e foc, nu e stea, ci un semn lăsat celor care caută răspunsuri.\r\nLegenda zice că unul dintre felinarele care veghează aleile ascunde un cuvânt. Un cuvânt simplu, dar puternic. Cei care îl găsesc, descoperă cheia către ceea ce contează cu adevărat: călăuzirea, claritatea, direcția",
                "lumina",
                "Indiciu:Plimbă-te printre aleile cu felinare. Nu toate sunt ce par a fi. Caută cu atenție – doar unul poartă în el un mesaj. Uită-te dedesubtul felinarului. Cuvântul scris pe el este răspunsul."
                ),
              (
                "Completeaza corect expresia :\r\n Timpul se așterne ca o _____ peste urmele pașilor tăi, dar adevărul rămâne mereu acolo, unde l-ai uitat.",
                "ceata",
                "Indiciu:Se așterne ușor, dar poate acoperi chiar și cele mai adânci urme."
                ),            
              (
                "Un grup de drumeți pleacă într-o excursie pe munte. În prima zi, ei urcă pe poteca principală, care are 25 de kilometri.\r\nÎn a doua zi, ei decid să parcurgă o distanță de 40 de kilometri.\r\nA treia zi, însă, drumeții se întorc pe aceeași potecă pe care au urcat-o prima dată, iar în ultima zi parcurg din nou 25 de kilometri.\r\nCât de mulți kilometri au parcurs în total în cele 4 zile?”.",
                "115",
                "Indiciu:Calculeaza distanțele parcurse în fiecare zi pentru a afla răspunsul."
                ),
             (
                "Există un loc pe platou unde nu doar că te așezi, ci simți că zbori. Un loc unde vântul îți șoptește, iar priveliștea îți taie respirația. Spun bătrânii că acolo, între cer și pământ, e scris un cuvânt ce descrie perfect ce vezi cu ochii și simți cu sufletul.",
                "panoramic",
                "Indiciu:Caută acel leagăn care te înalță deasupra locului. Privește, simte și apoi uită-te cu atenție la structura care îl susține. Pe unul dintre stâlpi vei găsi cuvântul care definește întreaga experiență.."
                ),
              (
                "Pe acest platou, printre munți și vânturi vechi, stă o ușă ce nu mai deschide o casă, ci o amintire. O ușă din lemn greu, martoră a deceniilor de viață din Luncanii de Sus, a fost odată prag pentru bucurii, plecări și întoarceri. A rămas în picioare, dârză și mândră, până în 2014, când a fost adusă aici pentru a deveni poarta dintre trecut și prezent...\r\nPrivește cu atenție în spatele ușii. Vei găsi gravat un cod antic – anul în care a fost montată pentru prima dată. Dar timpul nu ți-l dă pe tavă. Este scris în limbajul romanilor. Cine știe să traducă timpul, va găsi cheia evadării.",
                "1954",
                "Indiciu:Nu e un cod numeric la întâmplare. Este anul în care o poveste a început. Transformă literele în cifre.\r\nAnul complet e cheia. Scrie-l și deschide poarta către victorie"
                ),
        };

        // Amestecăm întrebările
        private List<(string Question, string Answer, string Info)> shuffledQuizData = new();

        /// <summary>
        /// Fixed length of the whole quiz. StartQuiz copies it into remainingTime, so this value
        /// itself never counts down.
        /// </summary>
        private int timeLimit = 3600; // 60 minute
        /// <summary>
        /// Serves as both the per-question limit and the live countdown: OnQuestionTimerElapsed
        /// decrements it in place and MoveToNextQuestion writes 420 back into it.
        /// </summary>
        private int questionTimeLimit = 420; // În secunde 
        public MainPage()
        {
            InitializeComponent();

            // Hides the navigation bar so this page fills the screen whether or not it is hosted
            // in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            // La pornirea aplicației, arătăm mai întâi layout-ul pentru codul de acces
            ShowCodeEntry();

        }

        /// <summary>
        /// Puts the page into its access-code state by toggling the two layouts and clearing the
        /// entry, its colours and any earlier error or result text.
        /// </summary>
        private void ShowCodeEntry()
        {
            // Ascundem quizLayout și arătăm codeEntryLayout
            quizLayout.IsVisible = false;
            codeEntryLayout.IsVisible = true;

            // Resetăm mesajele și câmpurile pentru codul de acces
            resultLabel.Text = "";
            codeEntry.Text = "";
            codeEntry.TextColor = Colors.Black;
            codeEntry.BackgroundColor = Colors.White;
            codeErrorLabel.IsVisible = false;

        }
        /// <summary>
        /// Needs to run before any timer tick or answer submission, because those read
        /// shuffledQuizData, currentQuestionIndex and the timers that are set up here.
        /// </summary>
        private void StartQuiz()
        {
            // Ascundem layout-ul pentru codul de acces și afișăm quizLayout
            codeEntryLayout.IsVisible = false;
            quizLayout.IsVisible = true;

            // Inițializăm și amestecăm întrebările
            Random rnd = new Random();
            // OrderBy evaluates the key selector once per element, so each question gets one
            // random integer and the list is sorted by those keys into a random order.
            shuffledQuizData = quizData.OrderBy(q => rnd.Next()).ToList();

            // Moves the last entry of quizData to the end of the shuffled list. Remove takes the
            // first value-equal tuple out of wherever the shuffle put it, then Add appends it, so
            // that question is always asked last.
            var last = quizData.Last();
            shuffledQuizData.Remove(last);
            shuffledQuizData.Add(last);

            // Resets progress before the timers start, so the first tick already sees index 0 and
            // the full time budget.
            currentQuestionIndex = 0;
            remainingTime = timeLimit;

            // Pornim timerele (de la întrebări și de la quiz general)
            StartTimers();

            // Afișăm prima întrebare
            ShowCurrentQuestion();
        }
        /// <summary>
        /// Creates two one-second timers, one for the whole quiz and one for the current question.
        /// Each label is refreshed right away so it shows its starting value before the first
        /// Elapsed event fires a second later.
        /// </summary>
        private void StartTimers()
        {
            // Timer general
            quizTimer = new System.Timers.Timer(1000);
            quizTimer.Elapsed += OnQuizTimerElapsed;
            quizTimer.Start();
            UpdateTimerLabel();

            // Timer pentru fiecare întrebare
            questionTimer = new System.Timers.Timer(1000);
            questionTimer.Elapsed += OnQuestionTimerElapsed;
            questionTimer.Start();
            UpdateQuestionTimerLabel();
        }

        /// <summary>
        /// Fires on a thread-pool thread once per second. The decrement happens here, while the
        /// label update and the time-up check are marshalled to the main thread, because UI
        /// elements may only be touched there.
        /// </summary>
        private void OnQuizTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            remainingTime--;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                UpdateTimerLabel();

                // The <= test still catches the end of time if a tick is missed or arrives late.
                // This branch stops both timers and hides the input and every timer label. Unlike
                // the finished branch in MoveToNextQuestion, it does not show the download button.
                if (remainingTime <= 0)
                {
                    quizTimer?.Stop();
                    questionTimer?.Stop();
                    questionTimerLabel.IsVisible = false;

                    questionLabel.Text = "⏰ Timpul a expirat!";
                    answerEntry.IsVisible = false;
                    submitButton.IsVisible = false;
                    resultLabel.TextColor = Colors.Red;
                    resultLabel.Text = "Nu ai reușit să finalizezi SolsaLin în timpul celor 60 minute, dar cu siguranta ai reusit sa dezlegi cateva din secretele Banatului Montan.";
                    infoLabel.IsVisible = false;
                    timerLabel.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Unlike the quiz timer, this handler decrements its counter inside the main-thread
        /// callback, so questionTimeLimit is only ever changed on the UI thread.
        /// </summary>
        private void OnQuestionTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                questionTimeLimit--;
                UpdateQuestionTimerLabel();

                // When the seven minutes run out, the timer is stopped before MoveToNextQuestion.
                // That method restarts it after resetting the counter to 420, or leaves it stopped
                // when no questions remain.
                if (questionTimeLimit <= 0) // Dacă an avut timp 7 minute să caute răspunsul
                {
                    questionTimer?.Stop();
                    MoveToNextQuestion();
                }
            });
        }

        /// <summary>
        /// Shared path for a correct answer and a per-question timeout. It advances the index first
        /// and then decides between showing the next question and ending the quiz.
        /// </summary>
        private void MoveToNextQuestion()
        {
            currentQuestionIndex++;
            // With 21 questions, indexes 0 to 20 show a question. When the index reaches 21, the
            // else branch ends the quiz, whether the final question was answered or timed out.
            if (currentQuestionIndex < shuffledQuizData.Count)
            {
                ShowCurrentQuestion();
                // Resetăm timerul pentru următoarea întrebare
                questionTimeLimit = 420;
                // Calling Start on a timer that is already running, as after a correct answer,
                // keeps it running. Because the counter was just set to 420, the next question
                // still gets the full seven minutes.
                questionTimer!.Start();
            }
            else
            {
                // Au fost răspunse toate întrebările (inclusiv ultima, dacă celelalte au trecut de timer)
                quizTimer?.Stop();
                questionTimer?.Stop();
                questionLabel.Text = "🎉 Felicitări! Ai reușit să dezlegi toate misterele în cadrul jocului SolsaLin în cele 60 de minute!";

                answerEntry.IsVisible = false;
                submitButton.IsVisible = false;
                resultLabel.Text = "Ca recompensă, poți descărca diploma de Mare Cercetaș al Banatului Montan de mai jos!";
                resultLabel.TextColor = Colors.Green;
                infoLabel.IsVisible = false;
                timerLabel.IsVisible = false;
                questionTimerLabel.IsVisible = false;
                 // This is the only place the download button becomes visible, so
                 // OnDownloadButtonClicked can be reached only after the index has passed the last
                 // question.
                 downloadButton.IsVisible = true;
            }
        }
        /// <summary>
        /// Splits the remaining seconds into minutes and seconds with D2 padding. For example, 3600
        /// shows as 60:00 and 425 shows as 07:05, because 425 / 60 = 7 and 425 % 60 = 5.
        /// </summary>
        private void UpdateTimerLabel()
        {
            int minutes = remainingTime / 60;
            int seconds = remainingTime % 60;
            timerLabel.Text = $"Timp rămas: {minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Same formatting as UpdateTimerLabel but for the per-question countdown: 420 shows as
        /// 07:00 and 59 shows as 00:59.
        /// </summary>
        private void UpdateQuestionTimerLabel()
        {
            int minutes = questionTimeLimit / 60;
            int seconds = questionTimeLimit % 60;
            questionTimerLabel.Text = $"Continuă cu un răspuns corect sau așteaptă 7 minute să treci automat: {minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Fills the question, hint and cleared answer field for the current index. Nothing happens
        /// when the index is out of range, so calling it after the last question leaves the
        /// finished screen untouched.
        /// </summary>
        private void ShowCurrentQuestion()
        {
            if (currentQuestionIndex < shuffledQuizData.Count)
            {
                // The answer is discarded here on purpose. Only OnSubmitClicked reads it, straight
                // from shuffledQuizData.
                var (question, _, info) = shuffledQuizData[currentQuestionIndex];

                questionLabel.Text = question;
                answerEntry.Text = "";
                // Clearing the result text also removes the green "Corect!" that OnSubmitClicked
                // sets just before MoveToNextQuestion, so that message never stays visible on the
                // next question.
                resultLabel.Text = "";
                resultLabel.TextColor = Colors.Black;
                infoLabel.Text = info; // textul de ajutor
            }
        }

        private void OnSubmitClicked(object sender, EventArgs e)
        {
            // Ignores taps once the quiz is finished. Without this check, indexing
            // shuffledQuizData at Count would throw.
            if (currentQuestionIndex >= shuffledQuizData.Count) return;

            // The user's text is trimmed and lowercased, and a null Text becomes an empty string.
            // The stored answer is only lowercased, so spaces typed around an answer do not count
            // against the player. For example, " Zenbedex " becomes "zenbedex" and matches.
            string userInput = answerEntry.Text?.Trim().ToLower() ?? "";
            string correctAnswer = shuffledQuizData[currentQuestionIndex].Answer.ToLower();

            // A wrong answer only shows an error and keeps the same question. The question timer
            // keeps running, so repeated wrong answers eventually lead to the automatic move after
            // seven minutes.
            if (userInput == correctAnswer)
            {
                resultLabel.TextColor = Colors.Green;
                resultLabel.Text = "✔ Corect!";
                MoveToNextQuestion();
            }
            else
            {
                resultLabel.TextColor = Colors.Red;
                resultLabel.Text = "✖ Greșit! Încearcă din nou.";
            }

        }
        /// <summary>
        /// Trims the typed code and compares it exactly, with case and every character counting,
        /// against a fixed string. A match starts the quiz; anything else shows an error.
        /// </summary>
        private void OnStartClicked(object sender, EventArgs e)
        {
            string enteredCode = codeEntry.Text?.Trim() ?? "";
            // Hides any previous error before checking, so a new wrong attempt re-shows the error
            // after the text has been cleared and set.
            codeErrorLabel.IsVisible = false;

            if (enteredCode == "58291759960")
            {
                StartQuiz();

            }
            else
            {
                codeErrorLabel.Text = "❌ Cod incorect!";
                codeErrorLabel.IsVisible = true;
            }
        }
        /// <summary>
        /// Hides the error as soon as the user edits the code, so the "incorrect" message never
        /// sits next to text that has not been checked yet.
        /// </summary>
        private void OnCodeEntryChanged(object sender, TextChangedEventArgs e)
        {
            codeErrorLabel.IsVisible = false;
        }

        /// <summary>
        /// Async void is the form an event handler needs in order to await. It opens the
        /// certificate document in the browser the system prefers, outside the app.
        /// </summary>
        private async void OnDownloadButtonClicked(object sender, EventArgs e)
        {
            // Atunci când sunt răspunse toate întrebările și se apasă butonul „Descarcă diploma”, browserul se va deschide automat
            await Browser.OpenAsync("https://diploma-host.example/wp-content/uploads/2025/04/Diploma-de-Mare-Cercetas-al-Banatului-Montan.pdf", BrowserLaunchMode.SystemPreferred);
        }
    }
}
