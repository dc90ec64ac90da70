/*
 * Collects the player's typed answer to the flashed question within a time limit, with the mouse
 * cursor hidden until the answer is sent. Page_Loaded works out whether this is the last question
 * (by exam count in examine mode, by Count otherwise) and starts the timer. Enter, the button or
 * the timer then calls NextQes. NextQes marks the answer ◎ or ×, records it in QuestionManager,
 * moves to the next dan's settings after the last exam question, and picks the next page. The
 * input handlers keep the box to digits with at most one thousands comma.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace FlashAnzanKyogi.Views {
    /// <summary>
    /// InputView.xaml の相互作用ロジック
    /// </summary>
    public partial class InputView : BaseView {
        /// <summary>
        /// Its interval comes from GetInputTime in seconds, and NextQes stops it first so no
        /// further tick follows a submit.
        /// </summary>
        protected DispatcherTimer inputTimer = new DispatcherTimer();
        /// <summary>
        /// Set by the first Enter press; later Enter presses are ignored until a button click
        /// clears it.
        /// </summary>
        bool isClickEnter = false;
        /// <summary>
        /// Read by NextQes in examine mode to decide whether to advance to the next level.
        /// </summary>
        bool isLastQuestion = false;
        bool isExamine = false;
        /// <summary>
        /// True while OnTextChanged's own reformatting is raising another TextChanged.
        /// </summary>
        bool isSetComma = false;

        public InputView() {
            this.InitializeComponent();
            // Both this page and the window hide the cursor; NextQes restores the window's arrow.
            Cursor = Cursors.None;
            FlashWindow.Instance.Cursor = Cursors.None;
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            

            this.isClickEnter = false;

            this.isExamine = QuestionManager.Instance.GetIsExamine();

            // [検定モードの場合]
            //   検定回数が終了条件を満たていない場合は、終了では無いことを保持する
            if (this.isExamine) {
                // For example, with NumberOfQuestions 2, exam count 1 is not the last question and
                // 2 is.
                if (QuestionManager.Instance.GetExamineCount() < QuestionManager.Instance.Settings.NumberOfQuestions) {
                    this.isLastQuestion = false;
                }   else     {
                    this.isLastQuestion = true;
                }
            }

            // [通常モードの場合]
            //   問題が終了条件を満たすか判定
            else if (QuestionManager.Instance.Count < QuestionManager.Instance.Settings.NumberOfQuestions)
                this.isLastQuestion = false;
            else
                this.isLastQuestion = true;


            // [通常/検定共通]
            //   問題が最終問題かを判定する。
            //   ※問題が最終問題かの判定は終了条件で行う
            if (isLastQuestion && !this.isExamine)
                QuestionManager.Instance.isLastQuestion = true;
            else
                QuestionManager.Instance.isLastQuestion = false;


            this.text_answer.Focus();

            // 制限時間の計測開始
            var setTime = FlashWindow.Instance.GetInputTime();
            // TimeSpan(0, 0, n) is n seconds.
            this.inputTimer.Interval = new System.TimeSpan(0, 0, setTime);
            this.inputTimer.Tick += new System.EventHandler(TimeoutInput);
            this.inputTimer.Start();

        }

        // 実際には押されたキーをチェックしている
        private void uxMynumber_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // The 6-character limit includes the comma, so after 12,345 no more digits are taken,
            // which caps an answer at 5 digits.
            if (6 <= this.text_answer.Text.Length) {
                //入力させない
                e.Handled = true;
                return;
            }

            // A lone 0 accepts nothing after it, so no answer can start with a leading zero.
            if (this.text_answer.Text == "0") {
                //入力させない
                e.Handled = true;
                return;
            }

            // Checks the box text plus the new character; anything other than digits and commas is
            // rejected.
            var regex = new Regex("[^0-9,]+");
            var pressKey = this.text_answer.Text + e.Text;
            //正しくなければ入力させない
            e.Handled = regex.IsMatch(pressKey);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e) {
            // Assigning Text below raises TextChanged again, and this flag makes that second call
            // only move the caret to the end.
            if (this.isSetComma) {
                this.isSetComma = false;
                text_answer.Select(text_answer.Text.Length, 0);
                return;
            }

            var textBox = sender as TextBox;
            var text = textBox.Text;
            text = text.Replace(" ", ""); // 半角スペースを除去
            text = text.Replace("　", ""); // 全角スペースを除去

            if (text != "") {
                var val = text.Replace(",", "");
                var valInt = 0;
                // If the text without commas is not an int, it is kept as typed, apart from the
                // removed spaces.
                if (int.TryParse(val, out valInt)) {
                    // One comma goes before the last three digits (12345 becomes 12,345 and 1,2345
                    // becomes 12,345); three digits or fewer lose any comma, so 1,23 becomes 123.
                    if (3 < val.Length) {
                        text = val.Substring(0, val.Length - 3) + "," + val.Substring(val.Length - 3, val.Length - (val.Length - 3));
                        this.isSetComma = text != textBox.Text; // 同じ文字列ならTextChangedは起きない
                    } else {
                        text = text.Replace(",", "");
                        this.isSetComma = false;
                    }
                }
            }

            this.text_answer.Text = text;
            this.text_answer.Select(this.text_answer.Text.Length, 0);
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e) {
            // Only the first Enter is acted on, and only when text is present; on an empty box it
            // just sets the flag.
            if (e.Key == Key.Return && !this.isClickEnter) {
                this.isClickEnter = true;
                if (this.text_answer.Text != "") {
                    this.NextQes();
                }
            }
        }

        private void button_next_question_Click(object sender, System.Windows.RoutedEventArgs e) {
            // A click arriving after Enter on an empty box only clears the flag, so the next Enter
            // is handled again.
            if (this.isClickEnter && this.text_answer.Text == "") {
                this.isClickEnter = false;
                return;
            }

            (sender as System.Windows.Controls.Button).IsHitTestVisible = false;
            // The button has already stopped taking hits here, so repeated clicks cannot call
            // NextQes again.
            this.NextQes();

        }

        //自動でNEXT QUESTION
        public void TimeoutInput(object sender, System.EventArgs e) {
            this.NextQes();
        }
        private void NextQes() {
            // Stopping first keeps the timer from calling NextQes again after a manual submit.
            this.inputTimer.Stop();
            FlashWindow.Instance.Cursor = Cursors.Arrow;
            var inputText = this.text_answer.Text;
            // × is the default, so empty or unparsable input counts as wrong.
            var result = "×";

            // 暗算した結果と解答の照合(正誤記号を保持)
            if (inputText != "") {
                var inputText_Number = inputText.Replace(",", "");
                int inputNumber = 0;

                if (int.TryParse(inputText_Number, out inputNumber)) {
                    if (inputNumber == QuestionManager.Instance.CurrentQuestion.Answer) {
                        result = "◎";
                    }   else   {
                        result = "×";
                    }
                }
            }
            //出題記録用に変数を用意
            QuestionManager.Instance.inputVal = inputText;
            QuestionManager.Instance.answerVal = QuestionManager.Instance.CurrentQuestion.Answer.ToString();
            QuestionManager.Instance.res = result;

            // 入力した値、答えの値、正誤記号を保存(問題)
            QuestionManager.Instance.AddQuestion(QuestionManager.Instance.CurrentQuestion);
            QuestionManager.Instance.AddInput(inputText);
            QuestionManager.Instance.AddResult(result);
            if (result == "◎")
                QuestionManager.Instance.AddResultCnt();

            // 検定か通常かによって処理を変える
            if (this.isExamine) {
                // [検定モード]
                // 問題の終了とみなせる場合
                if (isLastQuestion && (QuestionManager.Instance.GetExamineCount() <= QuestionManager.Instance.Settings.NumberOfQuestions))
                {
                    // Each dan passes the next level's settings to SetQuestion; for example, 1級
                    // becomes 初段 with 4 numbers in 4 s and 2 questions. 十段 goes straight to the
                    // answer page and returns, skipping the reset and the navigation below. A
                    // level outside this chain gets no new settings but still has its exam count
                    // reset.
                    if (QuestionManager.Instance.Settings.level == "1級")
                        this.SetQuestion("初段", QuestionSetting.DigitTypes._3, 4, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "初段")
                        this.SetQuestion("弐段", QuestionSetting.DigitTypes._3, 5, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "弐段")
                        this.SetQuestion("参段", QuestionSetting.DigitTypes._3, 6, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "参段")
                        this.SetQuestion("四段", QuestionSetting.DigitTypes._3, 7, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "四段")
                        this.SetQuestion("五段", QuestionSetting.DigitTypes._3, 8, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "五段")
                        this.SetQuestion("六段", QuestionSetting.DigitTypes._3, 9, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "六段")
                        this.SetQuestion("七段", QuestionSetting.DigitTypes._3, 10, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "七段")
                        this.SetQuestion("八段", QuestionSetting.DigitTypes._3, 12, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "八段")
                        this.SetQuestion("九段", QuestionSetting.DigitTypes._3, 15, 4, 2, true);
                    else if (QuestionManager.Instance.Settings.level == "九段")
                        this.SetQuestion("十段", QuestionSetting.DigitTypes._3, 15, 3, 4, true);
                    else if (QuestionManager.Instance.Settings.level == "十段")
                    {
                        this.GoToEnterAnswerPage();
                        return;
                    }

                    QuestionManager.Instance.ResetExamineCount();
                }
                else
                {
                    QuestionManager.Instance.AddExamineCount();

                }
            }                
            else
            {
                // [通常モード]
                QuestionManager.Instance.AddExamineCount();

            }

                
            #region ページ遷移
                // After SetQuestion, Settings.NumberOfQuestions is the new level's value, so this
                // comparison uses it. Together timing collects answers at the end; otherwise each
                // question gets its own result page.
                if (FlashWindow.Instance.Getanswer_timing_together())
                {
                    // 問題をすべて読み上げた場合は答えを書く画面へ遷移
                    if (QuestionManager.Instance.Count >= QuestionManager.Instance.Settings.NumberOfQuestions)
                    {
                        this.GoToEnterAnswerPage();
                    }

                    // それ以外は次の問題のレベル表示へ遷移
                    else
                    {
                        this.GoToLevelDisplayPage();
                    }
                }

                // 個別に正誤記号を表明する場合
                else
                {
                    this.GoToOneResultPage();
                }
            #endregion ページ遷移
        }

        /// <summary>
        /// Replaces Settings with a new QuestionSetting holding only these fields. tm becomes Time,
        /// the flash duration in seconds as used by FlashView, and cnt becomes the number of
        /// questions.
        /// </summary>
        private void SetQuestion(string lvl, QuestionSetting.DigitTypes digit, int num, int tm, int cnt, bool isExamine)
        {
            QuestionManager.Instance.SetIsExamine(isExamine);
            var setting = new QuestionSetting();
            setting.level = lvl;
            setting.DigitType = digit;
            setting.Number = num;
            setting.Time = tm;
            setting.NumberOfQuestions = cnt;

            QuestionManager.Instance.Settings = setting;

            QuestionManager.Instance.IncrementNumberOfQuestions();
            QuestionManager.Instance.IsDisplayOneAnswerMode = false;
            QuestionManager.Instance.IsAnswerDisplayFirstTime = true;
        }
    }
}
