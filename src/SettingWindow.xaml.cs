/*
 * Sets up the shared QuestionManager singleton for a chosen grade drill or an examination run,
 * then opens and starts a FlashWindow that presents the questions. Each grade button calls
 * DoQuestion with its own level number, label, digit type, count of numbers and time. Each
 * examination button sets kentei_mode and calls DoQuestion2, which uses fixed values. Both paths
 * clear the manager's question, input, answer and result state, fill its fields, store a
 * QuestionSetting, bump the question counter, and only then create, own, show and start the flash
 * window. The back button opens StartupWindow and closes this window 500 ms after that window has
 * rendered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// SettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindow : BaseWindow
    {
        private const int MAX_NUMBER = 100;

        public SettingWindow()
        {
            InitializeComponent();

            // IMEを無効にする
            InputMethod.SetIsInputMethodEnabled(this, false);

            // BGColorの変更
            System.Windows.Media.BrushConverter bc = new BrushConverter();
            // The background depends on the state reported by the existing FlashWindow.Instance:
            // yellow (#FFFF00) when GetIsInput() is true, light green (#99FF66) otherwise. It is
            // read once at construction, so a later change in that state does not recolor this
            // window.
            if (FlashWindow.Instance.GetIsInput())
            {
                grid_wrapper.Background = (Brush)bc.ConvertFrom("#FFFF00");
            }else{
                grid_wrapper.Background = (Brush)bc.ConvertFrom("#99FF66");
            }
            // フルスクリーンに設定
            BaseWindow.AdjustFullScreen(grid_wrapper);
        }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // On every load the manager's question, input, answer and result state is cleared and
            // examine mode is turned off. This stops an earlier examination's flag or results from
            // carrying into the next drill started from this screen.
            QuestionManager.Instance.ResetQuestion();
            QuestionManager.Instance.ResetInput();
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetResult();

            QuestionManager.Instance.SetIsExamine(false);

        }

        /// <summary>
        /// 検定
        /// </summary>
        private void button_do_examine_Click(object sender, RoutedEventArgs e)
        {

            // kentei_mode is set to 3 before DoQuestion2 runs because DoQuestion2 reads it to
            // choose 30 questions, where modes 1 and 2 give 15. ResetExamineCount runs only on the
            // examination paths, never in DoQuestion.
            QuestionManager.Instance.SetIsExamine(true);

            QuestionManager.Instance.kentei_mode = 3;

            QuestionManager.Instance.ResetQuestion();
            QuestionManager.Instance.ResetInput();
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetResult();
            QuestionManager.Instance.ResetExamineCount();

            DoQuestion2();
        }

        /* 20*/
        private void button_do_low_20_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // The arguments are the level number, the display label, the digit type, the count of
            // numbers per question, the time, and a question count. A count of 0 makes DoQuestion
            // take the count from the flash window in input mode, or use 10 otherwise.
            DoQuestion(20, "20級", QuestionSetting.DigitTypes._1, 1, 2, 0, false);
        }
        /* 19*/
        private void button_do_low_19_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(19, "19級", QuestionSetting.DigitTypes._1, 2, 4, 0, false);
        }
        /* 18*/
        private void button_do_low_18_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(18, "18級", QuestionSetting.DigitTypes._1, 3, 6, 0, false);
        }
        /* 17*/
        private void button_do_low_17_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(17, "17級", QuestionSetting.DigitTypes._1, 4, 8, 0, false);
        }
        /* 16*/
        private void button_do_low_16_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(16, "16級", QuestionSetting.DigitTypes._1, 5, 5, 0, false);
        }
        /* 15*/
        private void button_do_low_15_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(15, "15級", QuestionSetting.DigitTypes._1, 6, 6, 0, false);
        }
        /* 14*/
        private void button_do_low_14_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(14, "14級", QuestionSetting.DigitTypes._1, 8, 8, 0, false);
        }
        /* 13*/
        private void button_do_low_13_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(13, "13級", QuestionSetting.DigitTypes._1, 10, 10, 0, false);
        }
        /* 12*/
        private void button_do_low_12_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // From 12級 down the level number falls below 13, so DoQuestion enables the mixed
            // calculation type. That is why the count of numbers drops back to 3 here after 10 at
            // 13級.
            DoQuestion(12, "12級", QuestionSetting.DigitTypes._1, 3, 4, 0, false);
        }
        /* 11*/
        private void button_do_low_11_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(11, "11級", QuestionSetting.DigitTypes._1, 4, 4, 0, false);
        }
        /* 10*/
        private void button_do_low_10_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(10, "10級", QuestionSetting.DigitTypes._1, 4, 4, 0, false);
        }
        /* 9*/
        private void button_do_low_9_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(9, "9級", QuestionSetting.DigitTypes._1, 5, 5, 0, false);
        }
        /* 8*/
        private void button_do_low_8_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(8, "8級", QuestionSetting.DigitTypes._1, 6, 6, 0, false);
        }
        /* 7*/
        private void button_do_low_7_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // 7級 is the first grade with two-digit numbers. Its level number is still inside 7–20,
            // so kuriagari stays 0.
            DoQuestion(7, "7級", QuestionSetting.DigitTypes._2, 3, 3, 0, false);
        }
        /* 6*/
        private void button_do_low_6_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // Level numbers 6 and 5 are the only ones DoQuestion maps to kuriagari 2. Grades 4 and
            // above, and all dan levels, get 1.
            DoQuestion(6, "6級", QuestionSetting.DigitTypes._2, 3, 3, 0, false);
        }
        /* 5*/
        private void button_do_low_5_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(5, "5級", QuestionSetting.DigitTypes._2, 4, 4, 0, false);
        }
        /* 4*/
        private void button_do_low_4_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(4, "4級", QuestionSetting.DigitTypes._2, 5, 5, 0, false);
        }
        /* 3*/
        private void button_do_low_3_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // From 3級 the time is shorter than the count of numbers; here 6 numbers have a time
            // value of 5.
            DoQuestion(3, "3級", QuestionSetting.DigitTypes._2, 6, 5, 0, false);
        }
        /* 2*/
        private void button_do_low_2_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(2, "2級", QuestionSetting.DigitTypes._2, 8, 7, 0, false);
        }
        /* 1*/
        private void button_do_low_1_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(1, "1級", QuestionSetting.DigitTypes._2, 10, 8, 0, false);
        }
        /* 初*/
        private void button_do_hi_1_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // Dan levels use level numbers 21–30, above every range DoQuestion tests. They
            // therefore get the mixed calculation type and kuriagari 1, and they use three-digit
            // numbers.
            DoQuestion(21, "初段", QuestionSetting.DigitTypes._3, 4, 4, 0, false);
        }
        /* 二*/
        private void button_do_hi_2_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(22, "弐段", QuestionSetting.DigitTypes._3, 5, 4, 0, false);
        }
        /* 三*/
        private void button_do_hi_3_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(23, "参段", QuestionSetting.DigitTypes._3, 6, 4, 0, false);
        }

        /* 四*/
        private void button_do_hi_4_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(24, "四段", QuestionSetting.DigitTypes._3, 7, 4, 0, false);
        }
        /* 五*/
        private void button_do_hi_5_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(25, "五段", QuestionSetting.DigitTypes._3, 8, 4, 0, false);
        }
        /* 六*/
        private void button_do_hi_6_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(26, "六段", QuestionSetting.DigitTypes._3, 9, 4, 0, false);
        }
        /* 七*/
        private void button_do_hi_7_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(27, "七段", QuestionSetting.DigitTypes._3, 10, 4, 0, false);
        }
        /* 八*/
        private void button_do_hi_8_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(28, "八段", QuestionSetting.DigitTypes._3, 12, 4, 0, false);
        }
        /* 九*/
        private void button_do_hi_9_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            DoQuestion(29, "九段", QuestionSetting.DigitTypes._3, 15, 4, 0, false);
        }
        /* 十*/
        private void button_do_hi_10_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(false);

            // 十段 keeps the 15 numbers of 九段 but lowers the time from 4 to 3.
            DoQuestion(30, "十段", QuestionSetting.DigitTypes._3, 15, 3, 0, false);
        }

        /// <summary>
        /// Every caller in this window passes cnt 0 and isExamine false, so the resets always run
        /// and the question count comes from input mode or the default. kentei_mode is forced to 0
        /// so a mode left over from an examination does not affect this drill.
        /// </summary>
        private void DoQuestion(int lvlNum, string lvl, QuestionSetting.DigitTypes digit, int num, int tm, int cnt, bool isExamine)
        {
            QuestionManager.Instance.kentei_mode = 0;

            QuestionManager.Instance.SetIsExamine(isExamine);
            if (!isExamine)
            {
                QuestionManager.Instance.ResetQuestion();
                QuestionManager.Instance.ResetInput();
                QuestionManager.Instance.ResetAnswers();
                QuestionManager.Instance.ResetResult();
            }
            QuestionManager.Instance.Questions.Clear();
            QuestionManager.Instance.Level = lvlNum;
            QuestionManager.Instance.mainasusyutudai = 0;

            // Worked example: lvlNum 12 fails 13 <= 12 and takes the else branch, so
            // Calculation_Type becomes true. lvlNum 21 also fails the upper bound and takes the
            // else branch.
            if (13 <= lvlNum && lvlNum <= 20)
            {
                QuestionManager.Instance.Calculation_Type = false;//種目は足し算のみ
            }
            else
            {
                QuestionManager.Instance.Calculation_Type = true;//種目はたし算、ひき算、掛け算
            }

            QuestionManager.Instance.Number_Balance = true;

            // Worked examples: lvlNum 20 or 7 gives 0, lvlNum 6 or 5 gives 2, and lvlNum 4, 1 or
            // 21 gives 1.
            if (7 <= lvlNum && lvlNum <= 20)
            { QuestionManager.Instance.kuriagari = 0; }
            else if (5 <= lvlNum && lvlNum <= 6)
            { QuestionManager.Instance.kuriagari = 2; }
            else
            { QuestionManager.Instance.kuriagari = 1; }

            QuestionManager.Instance.kutisu = num;

            // Slots 1 through 20 of ketasu all receive the digit count parsed from the enum member
            // name. For example, DigitTypes._2 gives "_2", then "2", then 2. Slot 0 is not
            // written. int.Parse throws if a member name ever contains anything but digits once
            // underscores are removed.
            for (int i = 1; i <= 20; i++)
            {
                QuestionManager.Instance.ketasu[i] = int.Parse(digit.ToString().Replace("_", ""));
            }

            //「Flashの新規表示」	FlashWindowを作る
            FlashWindow flash = new FlashWindow();

            var settings = new QuestionSetting();
            settings.level = lvl;
            settings.DigitType = digit;
            settings.Number = num;
            settings.Time = tm;
            // settings.NumberOfQuestions and mondaisu are always given the same value. A positive
            // cnt wins, then the flash window's input-mode count, then 10.
            if (0 < cnt)
            {
                settings.NumberOfQuestions = cnt;
                QuestionManager.Instance.mondaisu = cnt;
            }
            else if (FlashWindow.Instance.GetIsInput())
            {
                settings.NumberOfQuestions = FlashWindow.Instance.GetQesCount();
                QuestionManager.Instance.mondaisu = FlashWindow.Instance.GetQesCount();
            }
            else
            {
                settings.NumberOfQuestions = 10;
                QuestionManager.Instance.mondaisu = 10;
            }
            QuestionManager.Instance.Settings = settings;

            // Outside serial mode the counters and answers are cleared for a fresh run. In serial
            // mode they are kept, so results build up across runs. IncrementNumberOfQuestions runs
            // either way.
            if (!QuestionManager.Instance.IsSerialQuestionMode)
            {
                QuestionManager.Instance.ResetCount();
                QuestionManager.Instance.ResetAnswers();
            }
            QuestionManager.Instance.IncrementNumberOfQuestions();

            QuestionManager.Instance.IsDisplayOneAnswerMode = false;

            //「%%%%%%回目」が最初から表示されるようにする
            QuestionManager.Instance.IsAnswerDisplayFirstTime = true;

            // Setting Owner before Show makes the flash window a WPF owned window, which stays in
            // front of this one and is minimized and closed along with it.
            flash.Owner = this;

            //「フラッシュ暗算」Windowを表示する
            flash.Show();

            //「フラッシュ暗算」Windowを動かす
            flash.start();
        }

        /// <summary>
        /// Examination setup with fixed values: level 1, label 1級, 10 numbers, time 8, mixed
        /// calculation type and kuriagari 1. kutisu and every ketasu slot are set to 0, and
        /// DigitType is left at QuestionSetting's default. It neither sets kentei_mode nor calls
        /// SetIsExamine, so callers must do both first, as the three examination buttons do.
        /// </summary>
        private void DoQuestion2()
        {
            QuestionManager.Instance.ResetQuestion();
            QuestionManager.Instance.ResetInput();
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetResult();

            QuestionManager.Instance.Questions.Clear();
            QuestionManager.Instance.Level = 1;
            QuestionManager.Instance.mainasusyutudai = 0;
            QuestionManager.Instance.Calculation_Type = true;
            QuestionManager.Instance.Number_Balance = true;
            QuestionManager.Instance.kuriagari = 1;
            QuestionManager.Instance.kutisu = 0;

            for (int i = 1; i <= 20; i++)
            {
                QuestionManager.Instance.ketasu[i] = 0;
            }

            //「Flashの新規表示」	FlashWindowを作る
            FlashWindow flash = new FlashWindow();

            var settings = new QuestionSetting();
            settings.level = "1級";

            settings.Number = 10;
            settings.Time = 8;

            // kentei_mode 3, from the full examination button, gives 30 questions. Any other mode
            // gives 15, which here means 1 or 2 from the split examination buttons.
            if (QuestionManager.Instance.kentei_mode == 3)
            {
                settings.NumberOfQuestions = 30;//題数の数
                QuestionManager.Instance.mondaisu = 30;
            }
            else
            {
                settings.NumberOfQuestions = 15;//題数の数
                QuestionManager.Instance.mondaisu = 15;
            }
            QuestionManager.Instance.Settings = settings;

            if (!QuestionManager.Instance.IsSerialQuestionMode)
            {
                QuestionManager.Instance.ResetCount();
                QuestionManager.Instance.ResetAnswers();
            }
            QuestionManager.Instance.IncrementNumberOfQuestions();

            QuestionManager.Instance.IsDisplayOneAnswerMode = false;

            //「%%%%%%回目」が最初から表示されるようにする
            QuestionManager.Instance.IsAnswerDisplayFirstTime = true;

            flash.Owner = this;

            //「フラッシュ暗算」Windowを表示する
            flash.Show();

            //「フラッシュ暗算」Windowを動かす
            flash.start();
        }

        /* もどる */

        private void button_back_Click(object sender, RoutedEventArgs e)
        {
            // The new window must finish rendering before this one closes. ContentRendered then
            // makes it the application's main window and starts a 500 ms timer that closes this
            // window.
            StartupWindow window1 = new StartupWindow();

            // 起動後に最前面に表示するための「おまじない」
            window1.ContentRendered += (_sender, _e) =>
            {
                // MainWindow is pointed at the new window so Application.Current no longer refers
                // to this window once it closes.
                Application.Current.MainWindow = window1;

                // 500ms後に閉じる
                DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                int interval = 500;
                timer.Interval = new TimeSpan(0, 0, 0, 0, interval);
                timer.Tick += (_s2, _e2) =>
                {
                    // The timer is stopped before Close so the tick runs only once and Close is
                    // not called again.
                    timer.Stop();
                    this.Close();
                };
                timer.Start();
            };
            window1.Show();
        }

        /* おわり */
        private void button_exit_Click(object sender, RoutedEventArgs e)
        {
            processExit();
        }

        /// <summary>
        /// 検定１－１５開始
        /// </summary>
        private void Button_examine_1to15_Click(object sender, RoutedEventArgs e)
        {
            // kentei_mode 1 makes DoQuestion2 set 15 questions. ResetExamineCount clears the
            // examination counter before the run starts.
            QuestionManager.Instance.SetIsExamine(true);

            QuestionManager.Instance.kentei_mode = 1;

            QuestionManager.Instance.ResetQuestion();
            QuestionManager.Instance.ResetInput();
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetResult();
            QuestionManager.Instance.ResetExamineCount();

            DoQuestion2();

        }

        /// <summary>
        /// 検定１６－３０開始
        /// </summary>
        private void Button_examine_16to30_Click(object sender, RoutedEventArgs e)
        {
            QuestionManager.Instance.SetIsExamine(true);

            // Mode 2 also gives 15 questions in DoQuestion2. The mode value is kept on the manager
            // so it can be read back after this setup.
            QuestionManager.Instance.kentei_mode = 2;

            QuestionManager.Instance.ResetQuestion();
            QuestionManager.Instance.ResetInput();
            QuestionManager.Instance.ResetAnswers();
            QuestionManager.Instance.ResetResult();
            QuestionManager.Instance.ResetExamineCount();

            DoQuestion2();
        }
    }
}
