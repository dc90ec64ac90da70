/*
 * Flashes the current question's numbers one after another, timing each step with a one-shot
 * multimedia timer and a Stopwatch so the whole sequence lasts Settings.Time seconds. When the
 * page loads, LoadCompleted sizes the text and picture and runs one muted, hidden dummy frame;
 * after START_DELAY_TIME, StartFlash resets the counters and runs the real frames. Each
 * processFrame call schedules the next timer callback, and TimerProc spins until the planned
 * moment before calling processFrame again, while the visible change and the timing log are queued
 * onto the UI dispatcher. Even steps show a number and odd steps a blank. Once the last step has
 * passed, EndFlash opens the input or answer page after END_DELAY_TIME.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Contexts;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// FlashView.xaml の相互作用ロジック
    /// </summary>
    public partial class FlashView : BaseView
    {
        #region Constants
        /// <summary>
        /// Wait in milliseconds between the page loading and StartFlash beginning the real frames.
        /// </summary>
        private const int START_DELAY_TIME = 750;
        /// <summary>
        /// Pause in milliseconds after the finishing step before EndFlash leaves the page.
        /// </summary>
        private const int END_DELAY_TIME = 750;
        private const bool USE_TEXTBLOCK = true;
        private const bool USE_DRAWING_CONTEXT = false;
        #endregion

        #region Members
        /// <summary>
        /// frame counts steps from 0. totalFrame is 2 × Number − 1, which is one step per number
        /// plus a blank between each pair, so 3 numbers give steps 0–4, and step 5 finishes the
        /// run.
        /// </summary>
        int frame;
        int totalFrame;
        /// <summary>
        /// Planned milliseconds per step, computed as Time × 1000 / totalFrame; for example, 3 s
        /// over 5 steps gives 600 ms.
        /// </summary>
        double base_interval;
        /// <summary>
        /// Stopwatch reading at the previous UI update, used to log the actual lap.
        /// </summary>
        double last_elapsed_time;
        Stopwatch stopWatch = new Stopwatch();
        /// <summary>
        /// Target Stopwatch time for the next step; last_expected_elapsed_time keeps the previous
        /// target, so the log shows when the step being drawn was due.
        /// </summary>
        long expected_elapsed_time;
        double last_expected_elapsed_time;
        /// <summary>
        /// Wait that the previous processFrame call asked for, logged as the planned lap of the
        /// step now drawn.
        /// </summary>
        long required_lap;
        List<string> logs = new List<string>();
        Brush textBrush;
        double fontSize = 100;
        Typeface typeFace;
        #endregion


        #region MultiTaskPart

        /// <summary>
        /// Passed to timeSetEvent as the timer type, so each callback fires once; processFrame
        /// schedules a new one for every step.
        /// </summary>
        const uint TIME_ONESHOT = 0;    /* program timer for single event */
        private delegate void TimerEventHandler(uint id, uint msg, uint userCtx, uint rsv1, uint rsv2);

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern uint timeSetEvent(
            uint msDelay, uint msResolution, TimerEventHandler handler, uint userCtx, uint eventType);

        [DllImport("winmm.dll", SetLastError = true)]
        private static extern uint timeKillEvent(uint timerEventId);

        /// <summary>
        /// Only compared against the user context in TimerProc: dummy frames pass context 1, which
        /// equals this value, so their callback returns at once.
        /// </summary>
        const uint TIME_PERIODIC = 1;   /* program timer for periodic event */

        [DllImport("winmm.dll")]
        public static extern uint timeBeginPeriod(uint uMilliseconds);

        [DllImport("winmm.dll")]
        public static extern uint timeEndPeriod(uint uMilliseconds);

        uint TimerID;
        /// <summary>
        /// Holding the callback delegate in a field keeps it reachable while the native timer holds
        /// it, so it cannot be garbage-collected before the callback fires.
        /// </summary>
        TimerEventHandler teh;

        #endregion

        /// <summary>
        /// Folder of the entry assembly; picture paths are appended to it to build absolute file
        /// URIs.
        /// </summary>
        private string basePath = "";
        /// <summary>
        /// Counts UI updates from 1: the dummy frame uses 1, and the first real frame uses 2.
        /// </summary>
        int cnt;

        /// <summary>
        /// One picture per digit 0–9, indexed by the flashed number's text.
        /// </summary>
        string[] paths = { "/picture/tama0.JPG", "/picture/tama1.JPG", "/picture/tama2.JPG", 
                           "/picture/tama3.JPG", "/picture/tama4.JPG", "/picture/tama5.JPG",
                           "/picture/tama6.JPG", "/picture/tama7.JPG", "/picture/tama8.JPG", 
                           "/picture/tama9.JPG"
                         };

        public FlashView()
        {
            this.InitializeComponent();
            cnt = 1;

            textBrush = this.textBlock_number.Foreground;
            fontSize = this.textBlock_number.FontSize;
            this.textBlock_number.Text = string.Empty;
            this.textBlock_number.Visibility = System.Windows.Visibility.Visible;

            // LoadCompleted sets TextAlignment again in both of its DigitType branches, replacing
            // this value.
            this.textBlock_number.TextAlignment =
                QuestionManager.Instance.Settings.TextAlgnment == QuestionSetting.TextAlgments.Center ?
                System.Windows.TextAlignment.Center : System.Windows.TextAlignment.Right;

            this.Loaded += new RoutedEventHandler(this.LoadCompleted);


            var assy = new FileInfo(Assembly.GetEntryAssembly().Location);
            this.basePath = assy.Directory.FullName;
        }

        private void LoadCompleted(object sender, RoutedEventArgs e)
        {
            // Send priority runs the tick ahead of other queued dispatcher work, and the timer
            // stops itself after its single StartFlash call.
            var startTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
            startTimer.Interval = new System.TimeSpan(0, 0, 0, 0, START_DELAY_TIME);
            startTimer.Tick += new System.EventHandler(
                (_sender, _e) =>
                {
                    this.StartFlash();
                    startTimer.Stop();
                });
            startTimer.Start();

            var fontType = new FontFamily();
            // 450 is only a starting value, because both branches replace it with the size
            // configured for input or viewing mode.
            int flashFontSize = 450;
            if (FlashWindow.Instance.GetIsInput()) {
                flashFontSize = FlashWindow.Instance.GetflashFontSize_input();
            } else {
                flashFontSize = FlashWindow.Instance.GetflashFontSize_view();
            }

            if (QuestionManager.Instance.Settings.Font == QuestionSetting.Fonts.Soroban)
            {
                fontType = new FontFamily(new Uri("pack://application:,,,/"), "./fonts/#zenshurenFlash");
            }

            else
            {
                fontType = new FontFamily("MS PGothic");
            }

            typeFace = fontType.GetTypefaces().First();
            this.textBlock_number.FontFamily = fontType;
            {
                // For DigitType values up to 3 the configured size is used: the picture is capped
                // at 460 and LineHeight is size + 50 (for example, 400 gives 450). Larger digit
                // types use a fixed 350 font and 400 line height.
                if ((int)QuestionManager.Instance.Settings.DigitType <= 3)
                {
                    this.image_tama.Height = flashFontSize;
                    this.image_tama.Width = flashFontSize;
                    if (flashFontSize > 460)
                    {
                        this.image_tama.Height = 460;
                        this.image_tama.Width = 460;
                    }
                    this.textBlock_number.FontSize = flashFontSize;
                    this.textBlock_number.LineHeight = 500 - (450 - flashFontSize);
                }
                else
                {
                    this.textBlock_number.FontSize = 350;
                    this.textBlock_number.LineHeight = 400;
                }

                if (QuestionManager.Instance.Settings.DigitType == QuestionSetting.DigitTypes._1)
                {
                    this.textBlock_number.TextAlignment = System.Windows.TextAlignment.Center;
                    this.textBlock_number.Width = 975;
                    this.textBlock_number.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

                    // Any negative number switches the single-digit layout to right-aligned text
                    // in a narrower box, with width 630 + (size − 450) / 5 using integer division;
                    // for example, size 500 gives 640.
                    foreach (var value in QuestionManager.Instance.CurrentQuestion.Numbers) {
                        if (value < 0) {
                            this.textBlock_number.TextAlignment = System.Windows.TextAlignment.Right;
                            this.textBlock_number.Width = 630 + ((flashFontSize - 450) /5);
                            this.textBlock_number.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        }
                    }
                }
                else
                {
                    this.textBlock_number.TextAlignment = System.Windows.TextAlignment.Center;
                    this.textBlock_number.Width = 975;
                    this.textBlock_number.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                }


            }


            this.Background = null;
            this.textBlock_number.Text = string.Empty;
            {
                var num = QuestionManager.Instance.Settings.Number;

                // Number is how many values are flashed; totalFrame adds a blank step between each
                // pair of values.
                this.totalFrame = (2 * num) - 1;
                this.frame = 0;

                this.expected_elapsed_time = 0;
                this.base_interval = 1.0;
                this.textBlock_number.Visibility = System.Windows.Visibility.Hidden;
                // The dummy frame runs muted and hidden with a 1 ms interval. Its timer carries
                // context 1, so TimerProc does not continue, and StartFlash later resets every
                // counter it touched.
                SoundManager.SetVolume(0);
                this.stopWatch.Start();
                this.processFrame(isDummy: true);
            }
        }

        private void StartFlash()
        {
            this.frame = 0;
            this.last_elapsed_time = 0.0;
            this.expected_elapsed_time = 0;
            this.last_expected_elapsed_time = 0;
            this.required_lap = 0;
            var time = Convert.ToDouble(QuestionManager.Instance.Settings.Time);
            // Time is spread evenly over the steps; processFrame pins the last step to exactly
            // Time × 1000, except at level 20級.
            this.base_interval = time * 1000.0 / this.totalFrame;

            this.textBlock_number.Visibility = System.Windows.Visibility.Visible;
            SoundManager.SetVolume(1);
            this.processFrame();
        }

        private void TimerProc(uint id, uint msg, uint userCtx, uint rsv1, uint rsv2)
        {
            // Runs on the multimedia timer's thread rather than the UI thread.
            if (userCtx == TIME_PERIODIC)
            {
                return;
            }

            // The timer is set about 5 ms early, so this loop spins until the Stopwatch reaches
            // the target; processFrame then runs on this same thread.
            do
            {
            }
            while (this.expected_elapsed_time > this.stopWatch.ElapsedMilliseconds);

            this.processFrame();
        }

        private void processFrame(bool isDummy = false)
        {
            // Restarting at step 0 makes every target time relative to the first step.
            if (this.frame == 0)
            {
                this.stopWatch.Restart();
            }
            var elapsedMilliseconds = this.stopWatch.ElapsedMilliseconds;
            this.last_expected_elapsed_time = this.expected_elapsed_time;

            int _required_lap = 0;
            if (this.frame < this.totalFrame)
            {
                // Level 20級 skips this pinning and keeps the evenly spaced time for the last step.
                if (this.frame == (this.totalFrame - 1) && "20級" != QuestionManager.Instance.Settings.level)
                {
                    this.expected_elapsed_time = (int)(1000 * QuestionManager.Instance.Settings.Time);
                }
                else
                {
                    this.expected_elapsed_time = (int)((this.frame + 1) * this.base_interval);
                }

                // The wait lasts until the target, with a minimum of 1 ms: for example, a target
                // of 1200 with 1183 elapsed gives 17. The timer is then set 5 ms shorter (12), and
                // TimerProc spins for the rest.
                double diff = (this.expected_elapsed_time - elapsedMilliseconds);
                _required_lap = Math.Max(1, (int)diff);

                // 理論値にて再計算した時間となるように SetTimerして、改めて

                teh = TimerProc;
                TimerID = timeSetEvent(
                    (uint)Math.Max(1, (_required_lap - 5)),        /* delay in ms */
                    1,                                                  /* delay resolution (set to 1 ms) */
                    teh,                                               /* your timer proc callback */
                    isDummy ? 1u : 0u,                                            /* user callback context */
                    TIME_ONESHOT                                        /* timer type one shot */);
            }

            var text = string.Empty;
            // Only even steps show a number (step 4 shows Numbers[2]). Odd steps leave text empty,
            // which blanks the display below. The flash sound plays with each shown number.
            if (this.frame % 2 == 0 && this.frame < this.totalFrame)
            {
                SoundManager.PlaySound(SoundManager.SoundType.Flash);

                var num = this.frame / 2;
                var _num = QuestionManager.Instance.CurrentQuestion.Numbers[num];
                // Formats with group separators, so 12345 becomes 12,345.
                text = string.Format("{0:#,0}", _num);
            }

            // These are copied before queueing because frame, required_lap and
            // last_expected_elapsed_time change before the queued UI work runs.
            var current_frame = this.frame;
            var last_required_lap = this.required_lap;
            var last_expected_elapsed_time = this.last_expected_elapsed_time;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                string level = QuestionManager.Instance.Settings.level;
                bool useMa = false;
                // Levels 20級 to 17級 show the first real number as a picture; cnt 1 is the dummy
                // frame, which hides everything anyway.
                if((level == "20級") || (level == "19級") || (level == "18級") || (level == "17級")) {
                    if((cnt == 1) || (cnt == 2))
                        useMa = true;
                }

                if (cnt == 1) {
                    this.image_tama.Visibility = System.Windows.Visibility.Hidden;
                    this.textBlock_number.Visibility = System.Windows.Visibility.Hidden;
                } else if (text != string.Empty) {
                    if(useMa)  {
                        this.textBlock_number.Visibility = System.Windows.Visibility.Hidden;
                        this.image_tama.Visibility = System.Windows.Visibility.Visible;
                        // The formatted text is parsed back to index the picture table, so this
                        // path relies on the value being a single digit 0–9.
                        this.image_tama.Source = new BitmapImage(new Uri(basePath + paths[int.Parse(text)], UriKind.Absolute));
                    }   else   {
                        this.image_tama.Visibility = System.Windows.Visibility.Hidden;
                        this.textBlock_number.Visibility = System.Windows.Visibility.Visible;
                        this.textBlock_number.Text = text;
                    }
                    
                    

                } else {
                    this.textBlock_number.Visibility = System.Windows.Visibility.Hidden;
                    this.image_tama.Visibility = System.Windows.Visibility.Hidden;
                }
                cnt++;

                this.DoEvents();

                // The lap is measured on the UI thread, so it includes the dispatcher delay before
                // this update ran.
                var current_elapsed_time = this.stopWatch.ElapsedMilliseconds;
                var lap = current_elapsed_time - this.last_elapsed_time;
                this.last_elapsed_time = current_elapsed_time;
                // current_frame equals totalFrame only on the blank finishing step, which stops
                // the Stopwatch and ends the run.
                if (current_frame == this.totalFrame)
                {
                    this.stopWatch.Stop();
                }

                var log = string.Format("[{0:00}]: {1,5} ({2,4}ms / {3,4}ms) ({4,3}ms / {5,3}ms)",
                                        current_frame + 1, text,
                                        current_elapsed_time, last_expected_elapsed_time,
                                        lap, last_required_lap);
                // Dummy entries are kept out of the log, and the dummy run never queues EndFlash
                // below.
                if (!isDummy)
                {
                    this.logs.Add(log);
                }

                if (current_frame == this.totalFrame)
                {
                    var total = string.Format("合計時間：{0}ms", this.stopWatch.ElapsedMilliseconds);
                    
                    // The header and total line are added, and the log written, only when the
                    // OutputLog setting is on; logs collects entries either way.
                    if(global::FA_Practice.Properties.Settings.Default.OutputLog)
                    {
                        this.logs.Insert(0, "[No]:  数字 経過時間(実測 / 理論) ラップタイム(実測 / 理論)");
                        this.logs.Add(total);
                        this.logs.Add("");
                        QuestionManager.Instance.WriteLog(this.logs);
                    }
                    
                    // The wait happens on a pool thread and EndFlash is queued back onto the
                    // dispatcher, so the UI thread is not held for END_DELAY_TIME.
                    Task.Run(async () =>
                    {
                        await Task.Delay(END_DELAY_TIME);
                        if (!isDummy)
                        {
                            this.Dispatcher.BeginInvoke((Action)this.EndFlash);
                        }
                    });
                }
            }));

            // Stored after queueing, so the UI work above logs the previous wait rather than this
            // one.
            this.required_lap = _required_lap;
            // The finishing step leaves frame at totalFrame, and no further timer is scheduled for
            // it.
            if (this.frame == this.totalFrame)
            {
                return;
            }

            this.frame++;
        }

        private void StartEndTimer()
        {
            // One-shot DispatcherTimer that runs EndFlash on the UI thread after END_DELAY_TIME.
            var endTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
            endTimer.Interval = new System.TimeSpan(0, 0, 0, 0, END_DELAY_TIME);
            endTimer.Tick += new System.EventHandler(
                (_sender, _e) =>
                {
                    endTimer.Stop();
                    this.EndFlash();
                });
            endTimer.Start();
        }

        private void EndFlash()
        {
            // The OneAtATime answer format turns on one-answer-at-a-time display for the pages
            // that follow.
            QuestionManager.Instance.IsDisplayOneAnswerMode =
                QuestionManager.Instance.Settings.AnswerFormat == QuestionSetting.AnswerFormats.OneAtATime;

            // 入力形式は数字入力画面へ遷移、そうでない場合は解答入力画面へ遷移
            if (FlashWindow.Instance.GetIsInput()) {
                this.GoToInputPage();
                return;
            }
            this.GoToEnterAnswerPage();
        }

        /// <summary>
        /// Adds no drawing of its own; all rendering is left to the base class.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}
