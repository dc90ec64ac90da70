/*
 * Shows the outcome of a finished round once the page loads. It reads the correct-answer count,
 * the exam flag and kentei_mode from the shared QuestionManager instance, and the question and
 * pass counts from FlashWindow. Exam runs show a score of ten points per correct answer together
 * with a rank. Other runs show a question count, a correct count and a pass or rank verdict. Modes
 * 1 and 2 hide the verdict labels in both paths. The single button hands control back through
 * FlashWindow.Finish, but only once the view has existed for more than two seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// ResultView.xaml の相互作用ロジック
    /// </summary>
    public partial class ResultView : BaseView
    {
        /// <summary>
        /// Captured when the view instance is constructed; the click handler measures elapsed time
        /// against it to decide whether a click counts.
        /// </summary>
        private DateTime startDt = DateTime.Now;

        public ResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both branches set the visibility of all seven result labels, so the final layout never
        /// depends on their XAML defaults.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //結果表示
            QuestionSetting qes = QuestionManager.Instance.Settings;
            // Filled in both paths, but the exam branch below hides this label again.
            label_level.Content = qes.level;
            
            int resultcnt = QuestionManager.Instance.GetResultCnt();
            if (QuestionManager.Instance.GetIsExamine()){
                label_qes_cnt.Visibility = Visibility.Hidden;
                label_crct_cnt.Visibility = Visibility.Hidden;
                label_level.Visibility = Visibility.Hidden;
                label_result.Visibility = Visibility.Hidden;
                label_comment.Visibility = Visibility.Hidden;
                label_score.Visibility = Visibility.Visible;
                label_result_level.Visibility = Visibility.Visible;

                // Each correct answer is worth 10 points, so the score is always a multiple of
                // ten; 14 correct answers give 140.
                int score= resultcnt * 10;
                string score_text = string.Format("得点　{0:D}点", score);

                string level_text = "";
                // Ranks step every 20 points from 100, and the top rank also takes 300. For
                // example, 140 falls in the 140/150 pair and gets 参段, and 90 gets なし. A score
                // above 300 matches no case and leaves the rank text empty. 100 points means 10
                // correct, which lines up with the mode 3 count thresholds further down.
                if (score < 100){
                    level_text = "なし";
                }
                else if (score == 100 || score == 110)
                {
                    level_text = "段位：初段";
                }else if (score == 120 || score == 130)
                {
                    level_text = "段位：弐段";
                }
                else if (score == 140 || score == 150)
                {
                    level_text = "段位：参段";
                }
                else if (score == 160 || score == 170)
                {
                    level_text = "段位：四段";
                }
                else if (score == 180 || score == 190)
                {
                    level_text = "段位：五段";
                }
                else if (score == 200 || score == 210)
                {
                    level_text = "段位：六段";
                }
                else if (score == 220 || score == 230)
                {
                    level_text = "段位：七段";
                }
                else if (score == 240 || score == 250)
                {
                    level_text = "段位：八段";
                }
                else if (score == 260 || score == 270)
                {
                    level_text = "段位：九段";
                }
                else if (score == 280 || score == 290 || score == 300)
                {
                    level_text = "段位：十段";
                }

                label_score.Content = score_text;
                label_result_level.Content = level_text;

                // Modes 1 and 2 show only the score; the rank label made visible above is hidden
                // again here.
                if(QuestionManager.Instance.kentei_mode==1 || QuestionManager.Instance.kentei_mode==2)
                {
                    label_comment.Visibility = Visibility.Hidden;
                    label_result.Visibility = Visibility.Hidden;
                    label_result_level.Visibility = Visibility.Hidden;
                }

            }else{
                label_score.Visibility = Visibility.Hidden;
                label_result_level.Visibility = Visibility.Hidden;
                label_qes_cnt.Visibility = Visibility.Visible;
                label_crct_cnt.Visibility = Visibility.Visible;
                label_level.Visibility = Visibility.Visible;
                label_result.Visibility = Visibility.Visible;

                // Mode 3 always reports 30 questions and modes 1 and 2 always report 15; any other
                // mode reports the count configured in FlashWindow.
                if (QuestionManager.Instance.kentei_mode == 3)
                {
                    label_qes_cnt.Content = "出題数 30問";
                    label_result_level.Visibility = Visibility.Visible;
                }
                else if (QuestionManager.Instance.kentei_mode == 1 || QuestionManager.Instance.kentei_mode == 2)
                {
                    label_qes_cnt.Content = "出題数 15問";
                    label_result_level.Visibility = Visibility.Hidden;
                }else{
                    label_qes_cnt.Content = "出題数 " + FlashWindow.Instance.GetQesCount().ToString() + "問";
                    label_result_level.Visibility = Visibility.Hidden;
                }

                label_crct_cnt.Content = "正解数 " + resultcnt.ToString() + "問";

                if(QuestionManager.Instance.kentei_mode == 3)
                {
                    // Ten or more correct answers reveal the comment. Fewer set the encouragement
                    // text, which the rank chain below leaves alone because its lowest case also
                    // needs more than 9.
                    if (resultcnt > 9)
                    {
                        label_comment.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        label_result.Content = "次は頑張りましょう";
                        label_comment.Visibility = Visibility.Hidden; 
                    }


                    // Thresholds are tested from the top, so the first one passed wins, and each
                    // rank covers two counts. For example, 20 correct fails >21 but passes >19 and
                    // gets 六段; 28 to 30 give 十段.
                    if (resultcnt > 27)
                    {
                        label_result.Content = "十段";
                    }else if (resultcnt > 25)
                    {
                        label_result.Content = "九段";
                    }
                    else if (resultcnt > 23)
                    {
                        label_result.Content = "八段";
                    }
                    else if (resultcnt > 21)
                    {
                        label_result.Content = "七段";
                    }
                    else if (resultcnt > 19)
                    {
                        label_result.Content = "六段";
                    }
                    else if (resultcnt > 17)
                    {
                        label_result.Content = "五段";
                    }
                    else if (resultcnt > 15)
                    {
                        label_result.Content = "四段";
                    }
                    else if (resultcnt > 13)
                    {
                        label_result.Content = "参段";
                    }
                    else if (resultcnt > 11)
                    {
                        label_result.Content = "弐段";
                    }
                    else if (resultcnt > 9)
                    {
                        label_result.Content = "初段";
                    }
                }
                else if (QuestionManager.Instance.kentei_mode == 1 || QuestionManager.Instance.kentei_mode == 2)
                {
                    label_comment.Visibility = Visibility.Hidden;
                    label_result.Visibility = Visibility.Hidden;
                    label_result_level.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Clears once the correct count reaches the pass count: with a pass count of
                    // 8, 8 correct clears and 7 does not.
                    if (FlashWindow.Instance.GetPassCount() <= resultcnt)
                    {
                        label_result.Content = "クリア";
                        label_comment.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        label_result.Content = "次は頑張りましょう";
                        label_comment.Visibility = Visibility.Hidden;
                    }
                }
            }
            // Focusing the button lets the keyboard activate it without the mouse.
            button_question_setting.Focus();
        }

        /// <summary>
        /// StopAutoStart runs even when the two-second guard swallows the click.
        /// </summary>
        private void button_question_setting_Click(object sender, RoutedEventArgs e)
        {
            StopAutoStart();
            Button button = sender as Button;
            var elapsed = DateTime.Now - startDt;
            // A click within two seconds of the view being created is swallowed. This keeps a key
            // press left over from answering from skipping the result.
            if (elapsed.TotalSeconds > 2)
            {
                // Turning off hit testing keeps a repeated mouse click from calling Finish a
                // second time.
                button.IsHitTestVisible = false;
                FlashWindow.Finish();
            }
        }
    }
}
