/*
 * Shows the answer screen after a round of questions and decides which navigation buttons appear
 * and which one gets focus. The choice depends on the examine flag, the answer-timing setting, the
 * examine count and the level. When answers are shown together, the prev/next answer buttons page
 * through the result list one entry at a time, using the 1-based CurAnswer. The next-question
 * handler either adds one to the examine count or, on the last question of a level, swaps in the
 * next level's settings through SetQuestion and resets the count. Every exit goes through BaseView
 * navigation, which stops the auto-start timer first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// AnswerView.xaml の相互作用ロジック
    /// </summary>
    public partial class AnswerView : BaseView
    {
        /// <summary>
        /// Set in Page_Loaded by comparing the examine count with Settings.NumberOfQuestions. The
        /// next-question handler reads it to choose between moving up a level and counting one more
        /// question.
        /// </summary>
        bool isLastQuestion;
        /// <summary>
        /// Cached from QuestionManager on load so the answer-paging handlers can pick the title
        /// text without asking again.
        /// </summary>
        bool isExamine;
        /// <summary>
        /// 1-based position in the list of answers; result is read at CurAnswer - 1.
        /// </summary>
        int CurAnswer = 1;
        /// <summary>
        /// Per-question result strings from QuestionManager, loaded in Page_Loaded and indexed by
        /// the paging handlers at CurAnswer - 1.
        /// </summary>
        List<string> result;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnswerView()
        {
            InitializeComponent();
            // Shows the current question's answer with thousands separators, so 12345 becomes
            // "12,345". Page_Loaded overwrites it with the first result entry when answers are
            // shown together in examine mode.
            label_answer.Content = String.Format("{0:#,0}", QuestionManager.Instance.CurrentQuestion.Answer);

        }

        /// <summary>
        /// View表示イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            isExamine = QuestionManager.Instance.GetIsExamine();
            result = QuestionManager.Instance.GetResult();

            // Only in examine mode with all answers shown together does the title carry the
            // question number and the label show a result entry instead of the single answer.
            if (isExamine && FlashWindow.Instance.Getanswer_timing_together() == true)
            {
                label_title.Content = (CurAnswer.ToString() + "問目");
                label_answer.Content = result[CurAnswer-1];
            }
            else
            {
                label_title.Content = "答";
            }

            if (isExamine)
            {
                // The question is last once the examine count has reached NumberOfQuestions. For
                // example, a count of 2 with NumberOfQuestions 2 marks it last and swaps the
                // next-question button for the setting button.
                if (QuestionManager.Instance.GetExamineCount() < QuestionManager.Instance.Settings.NumberOfQuestions)
                {
                    isLastQuestion = false;
                    button_next_question.Visibility = Visibility.Visible;
                    button_question_setting.Visibility = Visibility.Hidden;
                }
                else
                {
                    isLastQuestion = true;
                    button_next_question.Visibility = Visibility.Hidden;
                    button_question_setting.Visibility = Visibility.Visible;
                }

                // When answers are not shown together there is nothing to page through, so both
                // answer arrows are hidden.
                if (FlashWindow.Instance.Getanswer_timing_together() == false)
                {
                    button_next_question.Visibility = Visibility.Visible;
                    button_prev_Answer.Visibility = Visibility.Hidden;
                    button_next_Answer.Visibility = Visibility.Hidden;
                }

                // The level string "十段" has no successor in button_next_question_Click, so on its
                // last question only the setting button is left.
                if (isLastQuestion && QuestionManager.Instance.Settings.level == "十段")
                {
                    button_see_answer_again.Visibility = Visibility.Hidden;
                    button_next_question.Visibility = Visibility.Hidden;
                    button_question_setting.Visibility = Visibility.Visible;
                }
                else
                {
                    // Together mode starts at the first answer, so only the forward arrow is shown
                    // and given focus. Reaching the last answer in Button_next_Answer_Click then
                    // reveals the setting button.
                    if (FlashWindow.Instance.Getanswer_timing_together() == true)
                    {
                        button_see_answer_again.Visibility = Visibility.Hidden;
                        button_prev_Answer.Visibility = Visibility.Hidden;
                        button_next_Answer.Visibility = Visibility.Visible;
                        button_next_Answer.Focus();
                        button_next_question.Visibility = Visibility.Hidden;


                    }
                    else
                    {
                        button_see_answer_again.Visibility = Visibility.Hidden;
                        button_prev_Answer.Visibility = Visibility.Hidden;
                        button_next_Answer.Visibility = Visibility.Hidden;
                        button_next_question.Visibility = Visibility.Visible;
                        // 次の問題ボタンにフォーカスをあてる
                        button_next_question.Focus();
                        // Focus moves again so that on the final question the visible setting
                        // button, not the hidden next-question button, takes the key press.
                        if (isLastQuestion)
                        {
                            button_next_question.Visibility = Visibility.Hidden;
                            // 次画面へボタンにフォーカスをあてる
                            button_question_setting.Focus();
                        }
                    }
                }

            }
            else
            {
                button_prev_Answer.Visibility = Visibility.Hidden;
                button_next_Answer.Visibility = Visibility.Hidden;

                // Outside examine mode the same last-question test runs; it drives the kentei_mode
                // branch below and the later next-question click.
                if (QuestionManager.Instance.GetExamineCount() < QuestionManager.Instance.Settings.NumberOfQuestions)
                {
                    isLastQuestion = false;

                }
                else
                {
                    isLastQuestion = true;
                }

                // When kentei_mode is positive, see-again is never offered, and the next-question
                // button appears only before the last question.
                if (QuestionManager.Instance.kentei_mode > 0)
                {
                    if (isLastQuestion)
                    {
                        button_see_answer_again.Visibility = Visibility.Hidden;
                        button_question_setting.Visibility = Visibility.Visible;
                        button_next_question.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        button_see_answer_again.Visibility = Visibility.Hidden;
                        button_question_setting.Visibility = Visibility.Visible;
                        button_next_question.Visibility=Visibility.Visible;
                        button_next_question.Focus();
                    }
                }
                else
                {
                    // Otherwise both see-again and the setting button are offered, with focus on
                    // the setting button.
                    button_see_answer_again.Visibility = Visibility.Visible;
                    button_question_setting.Visibility = Visibility.Visible;
                    button_question_setting.Focus();
                    button_next_question.Visibility = Visibility.Hidden;
                }
            }

            

        }

        /// <summary>
        /// もう一度見るボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_see_answer_again_Click(object sender, RoutedEventArgs e)
        {
            StopAutoStart();
            ((Button)sender).IsEnabled = false;
            // The flag is set on the shared manager before navigating, so it is already in place
            // when the level display view loads.
            QuestionManager.Instance.IsQuestionAgain = true;
            GoToLevelDisplayPage();
        }

        /// <summary>
        /// 問題設定ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_question_setting_Click(object sender, RoutedEventArgs e)
        {
            StopAutoStart();
            ((Button)sender).IsHitTestVisible = false;
            // Hit testing on the button was turned off just above, so further clicks do not reach
            // this handler while the window finishes.
            FlashWindow.Finish();
        }

        /// <summary>
        /// 次の問題へボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_next_question_Click(object sender, RoutedEventArgs e)
        {
            // On the last question, each level string maps to the next one with its own settings.
            // For example, "1級" becomes "初段" with Number 4, Time 4 and 2 questions. A level with
            // no branch here, such as "十段", keeps its settings and only has its count reset.
            if(isLastQuestion)
            {
                if (QuestionManager.Instance.Settings.level == "1級"){
                    SetQuestion("初段", QuestionSetting.DigitTypes._3, 4, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "初段")
                {
                    SetQuestion("弐段", QuestionSetting.DigitTypes._3, 5, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "弐段")
                {
                    SetQuestion("参段", QuestionSetting.DigitTypes._3, 6, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "参段")
                {
                    SetQuestion("四段", QuestionSetting.DigitTypes._3, 7, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "四段")
                {
                    SetQuestion("五段", QuestionSetting.DigitTypes._3, 8, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "五段")
                {
                    SetQuestion("六段", QuestionSetting.DigitTypes._3, 9, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "六段")
                {
                    SetQuestion("七段", QuestionSetting.DigitTypes._3, 10, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "七段")
                {
                    SetQuestion("八段", QuestionSetting.DigitTypes._3, 12, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "八段")
                {
                    SetQuestion("九段", QuestionSetting.DigitTypes._3, 15, 4, 2, true);
                }
                else if (QuestionManager.Instance.Settings.level == "九段")
                {
                    SetQuestion("十段", QuestionSetting.DigitTypes._3, 15, 3, 4, true);
                }

                // The count restarts for the new level's questions, and also when the level did
                // not change.
                QuestionManager.Instance.ResetExamineCount();
            }
            else
            {
                // Not the last question, so one more question is counted at the same settings.
                QuestionManager.Instance.AddExamineCount();
            }

            GoToLevelDisplayPage();
        }

        /// <summary>
        /// Replaces the manager's settings with a new QuestionSetting built from the arguments, so
        /// any field not set here keeps QuestionSetting's defaults. It then marks the examine flag,
        /// calls IncrementNumberOfQuestions and sets the two display flags for the new level.
        /// </summary>
        private void SetQuestion(string lvl, QuestionSetting.DigitTypes digit, int num, int tm, int cnt, bool isExamine)
        {
            QuestionManager.Instance.SetIsExamine(isExamine);
            
            QuestionSetting newSettings = new QuestionSetting();
            newSettings.level = lvl;
            newSettings.DigitType = digit;
            newSettings.Number = num;
            newSettings.Time = tm;
            newSettings.NumberOfQuestions = cnt;

            QuestionManager.Instance.Settings = newSettings;
            QuestionManager.Instance.IncrementNumberOfQuestions();
            QuestionManager.Instance.IsDisplayOneAnswerMode = false;
            QuestionManager.Instance.IsAnswerDisplayFirstTime = true;
        }

        private void Button_next_Answer_Click(object sender, RoutedEventArgs e)
        {
            // Count is the number of answers available. For example, with Count 3 and CurAnswer 2
            // it moves to 3 and shows result[2]. Because 3 then equals Count, the forward arrow is
            // hidden and the setting button gets focus.
            if (QuestionManager.Instance.Count > CurAnswer)
            {
                CurAnswer++;
                if (isExamine && FlashWindow.Instance.Getanswer_timing_together() == true)
                {
                    label_title.Content = (CurAnswer.ToString() + "問目");
                }
                else
                {
                    label_title.Content = "答";
                }
                label_answer.Content = result[CurAnswer - 1];
                // After any forward step there is an earlier answer, so the back arrow is shown.
                button_prev_Answer.Visibility = Visibility.Visible;
                if(QuestionManager.Instance.Count == CurAnswer)
                {
                    button_question_setting.Visibility = Visibility.Visible;
                    button_next_Answer.Visibility = Visibility.Hidden;
                    // 次画面へボタンにフォーカスをあてる
                    button_question_setting.Focus();
                }
            }
        }

        private void Button_prev_Answer_Click(object sender, RoutedEventArgs e)
        {
            // CurAnswer is kept at 1 or more because result is read at CurAnswer - 1. Reaching 1
            // hides the back arrow, and the forward arrow is shown again since a later answer now
            // exists.
            if (CurAnswer > 1)
            {
                CurAnswer--;
                if (isExamine && FlashWindow.Instance.Getanswer_timing_together() == true)
                {
                    label_title.Content = (CurAnswer.ToString() + "問目");
                }
                else
                {
                    label_title.Content = "答";
                }
                label_answer.Content = result[CurAnswer - 1];
                if (CurAnswer == 1)
                {
                    button_prev_Answer.Visibility = Visibility.Hidden;
                }
                button_next_Answer.Visibility = Visibility.Visible;
            }

        }
    }
}
