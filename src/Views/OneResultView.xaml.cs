/*
 * Reports whether the last answer was right, plays the matching sound, and shows the correct and
 * entered values. It then moves either to the next question's level page or to the answer-check
 * page. In kentei mode the switch to answer checking comes at Count 15 for modes 1 and 2 and at 30
 * for mode 3, as well as on the last question.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace FlashAnzanKyogi.Views
{
	public partial class OneResultView : BaseView
	{
		/// <summary>
		/// Set when the page loads; clicks within 2 seconds of it are ignored.
		/// </summary>
		public DateTime startDt;

		public OneResultView()
		{
			InitializeComponent();

			if (QuestionManager.Instance.res == "×")
			{
				SoundManager.PlaySound(SoundManager.SoundType.Incorrect_answer);
			}
			else
			{
				SoundManager.PlaySound(SoundManager.SoundType.correct_answer);
			}
		}

		private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			if (QuestionManager.Instance.isLastQuestion)
			{
				this.button_next.Content = "答え合わせへ";
			}
			else
			{
				if(QuestionManager.Instance.kentei_mode == 1 || QuestionManager.Instance.kentei_mode == 2)
				{
					if(QuestionManager.Instance.Count >= 15)
					{
						this.button_next.Content = "答え合わせへ";
					}
					else
					{
						this.button_next.Content = "次の問題へ";
					}
				}
				else if(QuestionManager.Instance.kentei_mode == 3)
				{
					if(QuestionManager.Instance.Count >= 30)
					{
						this.button_next.Content = "答え合わせへ";
					}
					else
					{
						this.button_next.Content = "次の問題へ";
					}
				}
				else
				{
					this.button_next.Content = "次の問題へ";
				}
			}

			if (QuestionManager.Instance.res == "×")
			{
				this.label_result.Content = "残念";
			}
			else
			{
				this.label_result.Content = "正解";
			}

			string ansVal = QuestionManager.Instance.answerVal;
			// Inserts one comma before the last three characters, e.g. "12345" becomes "12,345"
			// and "1234567" becomes "1234,567".
			if (ansVal.Length > 3)
			{
				ansVal = ansVal.Substring(0, ansVal.Length - 3) + "," + ansVal.Substring(ansVal.Length - 3);
			}
			this.label_answer.Content = ansVal;
			this.label_input.Content = QuestionManager.Instance.inputVal;
			this.startDt = DateTime.Now;
			
			this.button_next.Focus();
		}
		
		private void button_next_Click(object sender, RoutedEventArgs e)
		{
			StopAutoStart();

			// An early click does nothing and leaves the button clickable; a later one turns off
			// hit testing so the page changes only once.
			if ((DateTime.Now - this.startDt).TotalSeconds > 2)
			{
				(sender as Button).IsHitTestVisible = false;
				if (QuestionManager.Instance.isLastQuestion)
				{
					GoToEnterAnswerPage();
				}
				else if (QuestionManager.Instance.kentei_mode == 1 || QuestionManager.Instance.kentei_mode == 2)
				{
					if (QuestionManager.Instance.Count >= 15)
					{
						GoToEnterAnswerPage();
					}
					else
					{
						GoToLevelDisplayPage();
					}
				}
				else if (QuestionManager.Instance.kentei_mode == 3)
				{
					if (QuestionManager.Instance.Count >= 30)
					{
						GoToEnterAnswerPage();
					}
					else
					{
						GoToLevelDisplayPage();
					}
				}
				else
				{
					GoToLevelDisplayPage();
				}
				
			}
		}
	}
}
