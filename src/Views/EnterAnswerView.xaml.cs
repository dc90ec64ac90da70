/*
 * Shows the answer page after a flash round. In input mode it only announces that answers are
 * being checked. Otherwise it records the current question's answer and history once per question
 * and sets up the next button. In together-timing exam runs (kentei_mode above 0, not input mode),
 * Page_Loaded starts a timer, and then either TimeoutInput or the button moves on. Both end the
 * run at a question limit and otherwise return to the level display. The constructor reads shared
 * QuestionManager and FlashWindow state, so that state must be set before this page is built.
 */
namespace FlashAnzanKyogi.Views
{
	/// <summary>
	/// EnterAnswerView.xaml の相互作用ロジック
	/// </summary>
	public partial class EnterAnswerView : BaseView
	{
		/// <summary>
		/// Question limit used by TimeoutInput when kentei_mode is neither 1 nor 2; modes 1 and 2
		/// stop at 15 instead.
		/// </summary>
		const int MAX_SERIAL_QUESTIONS = 30;
        /// <summary>
        /// Started only in Page_Loaded for together-timing exam runs, and stopped by TimeoutInput
        /// on its first tick.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer inputTimer = new System.Windows.Threading.DispatcherTimer();

        public EnterAnswerView()
		{
			this.InitializeComponent();

			if (FlashWindow.Instance.GetIsInput()) {
				this.label_comment.Content = "答え合わせをします";
			} else if (!FlashWindow.Instance.GetIsInput())
            {
				this.label_comment.Content = "答えを記入してください";

				// IsQuestionAgain skips re-adding the answer and history for a repeated display. It
				// is cleared at the end of this constructor, so it covers this one page only.
				if(!QuestionManager.Instance.IsQuestionAgain)
                {
					QuestionManager.Instance.AddAnswer(QuestionManager.Instance.CurrentQuestion.Answer);
					QuestionManager.Instance.WriteHistory();
				}
				// 答え合わせ一緒のとき回答ボタンを不可視にする
				if (FlashWindow.Instance.Getanswer_timing_together() && (QuestionManager.Instance.Count != QuestionManager.Instance.Settings.NumberOfQuestions))
				{
					this.label_comment.Content = "答えを記入してください";
					this.button_next.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					this.button_next.Visibility = System.Windows.Visibility.Visible;
				}

				// kentei_mode 0 always shows the button labelled 解答を表示; other modes hide it when
				// answers are taken together and show it otherwise.
				if (QuestionManager.Instance.kentei_mode == 0)
				{
					this.button_next.Visibility = System.Windows.Visibility.Visible;
					this.button_next.Content = "解答を表示";
				}
				else if (FlashWindow.Instance.Getanswer_timing_together())
				{
					this.button_next.Visibility = System.Windows.Visibility.Collapsed;
				}
				else
				{
					this.button_next.Visibility = System.Windows.Visibility.Visible;
					this.button_next.Content = "解答を表示";
				}
            }
			QuestionManager.Instance.IsQuestionAgain = false;
		}

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e) {

            if (FlashWindow.Instance.Getanswer_timing_together()
                && QuestionManager.Instance.kentei_mode > 0
                && !FlashWindow.Instance.GetIsInput()) {
                // GetInputTime is read as whole seconds, since TimeSpan(0, 0, n) is n seconds; for
                // example, 5 gives a 5 second limit.
                int setTime = FlashWindow.Instance.GetInputTime();
                this.inputTimer.Interval = new System.TimeSpan(0, 0, setTime);
                this.inputTimer.Tick += new System.EventHandler(TimeoutInput);
                this.inputTimer.Start();
            }
        }


		// 手動でNEXT QUESTION
		private void button_next_Click(object sender, System.Windows.RoutedEventArgs e)
		{
            (sender as System.Windows.Controls.Button).IsEnabled = false;
			// These are the same conditions as the timer in Page_Loaded. In a together-timing exam
			// run the button either ends the run or counts one more exam question and goes back to
			// the level display.
			if (FlashWindow.Instance.Getanswer_timing_together()
                && QuestionManager.Instance.kentei_mode > 0
                && !FlashWindow.Instance.GetIsInput())
			{
				// Once Count reaches NumberOfQuestions the run ends: examine mode goes to the
				// result check page, and other runs go to the answer page.
				if (QuestionManager.Instance.Count >= QuestionManager.Instance.Settings.NumberOfQuestions)
				{
                    if (QuestionManager.Instance.GetIsExamine()) {
                        this.GoToCheckResultPage();
                        return;
                    }

                    this.GoToAnswerPage();
                    return;
				}

                QuestionManager.Instance.AddExamineCount();


                this.GoToLevelDisplayPage();
				return;
			}


			// Outside that case, input mode goes to the result check and every other case shows
			// the answer page.
			if (FlashWindow.Instance.GetIsInput()) {
                this.GoToCheckResultPage();
                return;
			}
			this.GoToAnswerPage();
        }


        public void TimeoutInput(object sender, System.EventArgs e) {
            // On timeout the correct answer itself is stored as the result, and then the timer is
            // stopped so it cannot tick again on this page.
            QuestionManager.Instance.AddResult(QuestionManager.Instance.CurrentQuestion.Answer.ToString());
            this.inputTimer.Stop();
            // Modes 1 and 2 end after 15 questions: for example, Count 15 goes to the answer page,
            // while Count 14 returns to the level display for another question.
            if (QuestionManager.Instance.kentei_mode == 1 
                || QuestionManager.Instance.kentei_mode == 2) {
                if (QuestionManager.Instance.Count >= 15) {
                    this.GoToAnswerPage();
                    return;
                }
                this.GoToLevelDisplayPage();
                return;
            }

            if (QuestionManager.Instance.Count >= MAX_SERIAL_QUESTIONS) {
                this.GoToAnswerPage();
                return;
            }


            this.GoToLevelDisplayPage();
        }
    }
}
