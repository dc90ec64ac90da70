/*
 * Shows the settings for the next flash-anzan question and leads to the countdown page, either
 * through the start button or through a 3-second auto-start timer. The constructor fills the
 * labels from QuestionManager's settings. onLoaded then makes the question unless one is being
 * repeated. In kentei mode it takes digit type, operand count and time from kentei_settei, both
 * for display and written back into Settings.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace FlashAnzanKyogi.Views
{
	public partial class LevelDisplayView : BaseView
	{
		public LevelDisplayView()
		{
			InitializeComponent();

			QuestionSetting q_setting = QuestionManager.Instance.Settings;

			this.label_level.Content = q_setting.level;
			string digitStr = q_setting.DigitType.ToString();
			// Enum names carry a leading underscore, so DigitType _2, for example, shows as "2".
			this.label_digit.Content = digitStr.Replace("_", "");
			this.label_operand.Content = q_setting.Number;
			this.label_time.Content = q_setting.TimeString;
			this.label_count.Text = "";

			if (QuestionManager.Instance.kentei_mode > 0)
			{
				this.label_level.Content = "検定方式";
			}
			// The question number is shown in input, examine or kentei mode, and hidden otherwise;
			// onLoaded fills it under the same three conditions.
			if (FlashWindow.Instance.GetIsInput())
			{
				this.label_count.Visibility = System.Windows.Visibility.Visible;
				this.label_count_unit.Visibility = System.Windows.Visibility.Visible;
			}
			else if (QuestionManager.Instance.GetIsExamine())
			{
				this.label_count.Visibility = System.Windows.Visibility.Visible;
				this.label_count_unit.Visibility = System.Windows.Visibility.Visible;
			}
			else if (QuestionManager.Instance.kentei_mode > 0)
			{
				this.label_count.Visibility = System.Windows.Visibility.Visible;
				this.label_count_unit.Visibility = System.Windows.Visibility.Visible;
			}
			else
			{
				this.label_count.Visibility = System.Windows.Visibility.Hidden;
				this.label_count_unit.Visibility = System.Windows.Visibility.Hidden;
			}
			this.button_start.Visibility = System.Windows.Visibility.Visible;

		}

		private void onLoaded(object sender, RoutedEventArgs e)
		{
			// A repeated question keeps the current question, so no new one is made and both
			// buttons are hidden, leaving the auto-start timer to move on.
			if (QuestionManager.Instance.IsQuestionAgain)
			{
				this.button_start.Visibility = System.Windows.Visibility.Hidden;
				this.button_stop.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				QuestionManager.Instance.MakeCurrentQuestion();
			}

			if (QuestionManager.Instance.kentei_mode > 0)
			{
				// Columns 2, 3 and 4 of the row indexed by Count hold digit type, operand count
				// and time; they override what the constructor showed.
				this.label_digit.Content = QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 2];
				this.label_operand.Content = QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 3];
				this.label_time.Content = QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 4];

				QuestionManager.Instance.Settings.DigitType = ChgStrToDigit(QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 2].ToString());
				QuestionManager.Instance.Settings.Number = QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 3];
				QuestionManager.Instance.Settings.Time = QuestionManager.Instance.kentei_settei[QuestionManager.Instance.Count, 4];
				QuestionManager.Instance.Settings.level = "検定";
			}
			if (FlashWindow.Instance.GetIsInput() || QuestionManager.Instance.GetIsExamine() || QuestionManager.Instance.kentei_mode > 0)
			{
				this.label_count.Text = QuestionManager.Instance.Count.ToString();
			}

			// Parsed as (not serial mode and Count > 1) or repeat; then the start button is hidden
			// and the countdown opens after 3000 ms.
			if (!QuestionManager.Instance.IsSerialQuestionMode && QuestionManager.Instance.Count> 1 || QuestionManager.Instance.IsQuestionAgain)
			{
				this.button_start.Visibility = System.Windows.Visibility.Hidden;
				timer_auto_start.Interval = new TimeSpan(0, 0, 0, 0, 3000);
				timer_auto_start.Tick += (_sender, _e) => { this.GoToCountDownPage(); };
				timer_auto_start.Start();
			}
		}

		private void button_start_Click(object sender, RoutedEventArgs e)
		{
			(sender as Button).IsEnabled = false;
			this.GoToCountDownPage();
		}

		private void button_stop_Click(object sender, RoutedEventArgs e)
		{
			(sender as Button).IsEnabled = false;
			this.StopAutoStart();
			FlashWindow.Finish();
		}

		/// <summary>
		/// Any string other than "2" or "3" maps to _1.
		/// </summary>
		private QuestionSetting.DigitTypes ChgStrToDigit(string digitStr)
		{
			if (digitStr == "2")
			{
				return QuestionSetting.DigitTypes._2;
			}
			else if (digitStr == "3")
			{
				return QuestionSetting.DigitTypes._3;
			}
			else
			{
				return QuestionSetting.DigitTypes._1;
			}
		}
	}
}
