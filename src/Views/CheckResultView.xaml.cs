/*
 * Shows a paged table that checks each question against the answer that was entered, five rows to
 * a page. Page_Loaded binds the five label rows, loads questions, inputs and results from
 * QuestionManager, works out the page count and draws page 1. The prev/next handlers move curPage,
 * redraw through SetList and enable the buttons according to the page. The button to the result
 * view appears once the last page is reached, or at once when everything fits on one page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// CheckResultView.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckResultView : BaseView
    {
        /// <summary>
        /// Rows per page; this must match the five labels in each array built in Page_Loaded.
        /// </summary>
        private const int LIST_COLUMN_SIZE = 5;

        private List<string> input;
        private List<Question> questions;
        private List<string> result;
        /// <summary>
        /// The number of rows to show: the smaller of the question count and the input count.
        /// </summary>
        private int maxQes;

        private Label[] labelNo;
        private Label[] labelQes;
        private Label[] labelInput;
        private Label[] labelAnswer;
        private Label[] labelResult;

        private int curPage = 1;
        private int maxPage = 1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CheckResultView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // 判定リストの初期化
            labelNo = new Label[]{
                label_no_1, label_no_2, label_no_3, label_no_4, label_no_5
            };
            labelQes = new Label[]{
                label_qes1, label_qes2, label_qes3, label_qes4, label_qes5
            };
            labelInput = new Label[]{
                label_input_1, label_input_2, label_input_3, label_input_4, label_input_5
            };
            labelAnswer = new Label[]{
                label_answer_1, label_answer_2, label_answer_3, label_answer_4, label_answer_5
            };
            labelResult = new Label[]{
                label_result_1, label_result_2, label_result_3, label_result_4, label_result_5
            };

            // 問題と入力を取得して、判定用のリストを作成する
            questions = QuestionManager.Instance.GetQuestion();
            input = QuestionManager.Instance.GetInput();
            result = QuestionManager.Instance.GetResult();

            // A null or empty list leaves the page as the XAML built it, with no rows filled and
            // curPage and maxPage at 1.
            if (questions == null)
            {
                return;
            }
            if (input == null)
            {
                return;
            }
            if (questions.Count <= 0)
            {
                return;
            }
            if (input.Count <= 0)
            {
                return;
            }

            // 問題の数と入力した答えの数で小さい方の数だけループを回す
            maxQes = questions.Count < input.Count ? questions.Count : input.Count;

            // 現在のページ番号と最大のページ番号を計算する
            curPage = 1;
            // For example, 12 rows give ceil(12 / 5) = 3 pages, and 5 rows give 1 page.
            maxPage = (int)Math.Ceiling((double)maxQes / LIST_COLUMN_SIZE);

            // 前ページボタンを使用不可にする
            button_prev_result.IsEnabled = false;

            // もし最大ページ番号が１より大きいなら、次ページボタンを使用可能にする
            button_next_result.IsEnabled = (LIST_COLUMN_SIZE < maxQes) ? true : false;

            // もし最大ページ番号が１以下なら、次へボタンを表示する
            button_next_question.Visibility = (LIST_COLUMN_SIZE < maxQes) ? Visibility.Hidden : Visibility.Visible;

            // 現在のページを表示
            curPage = 1;
            SetList();
        }

        /// <summary>
        /// 前ページボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_prev_result_Click(object sender, RoutedEventArgs e)
        {
            // 前のページへ
            curPage--;

            // 現在のページ番号が、最小のページ番号より小さい場合
            if (curPage < 1)
            {
                // Already on the first page, so the page number is clamped and nothing is redrawn.
                curPage = 1;
                return;
            }

            // 現在のページを表示
            SetList();

            // 次ページボタンを使用可能にする
            button_next_result.IsEnabled = true;

            // 現在のページ番号が、最小のページ番号と同じ場合
            if (curPage == 1)
            {
                // 前へボタンを使用不可能にする
                button_prev_result.IsEnabled = false;

                // もし最大ページ番号が１より大きいなら、次ページボタンを使用可能にする
                button_next_result.IsEnabled = (LIST_COLUMN_SIZE < maxQes) ? true : false;
            }

        }

        /// <summary>
        /// 次ページボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_next_result_Click(object sender, RoutedEventArgs e)
        {
            // 次のページへ
            curPage++;

            // もし現在のページ番号が最大のページ番号より多いなら
            if (maxPage < curPage)
            {
                // Already on the last page, so the page number is clamped and nothing is redrawn.
                curPage = maxPage;
                return;
            }

            // 判定用リストのNoをクリア
            for (int i = 0; i < LIST_COLUMN_SIZE; i++) labelNo[i].Content = null;

            // 次のページを表示
            SetList();

            // 前ページボタンを使用可能にする
            button_prev_result.IsEnabled = true;

            // もし現在のページ番号が最大のページ番号と同じなら
            if (curPage == maxPage)
            {
                // 次へボタンを使用不可能にする
                button_next_result.IsEnabled = false;

                // 判定結果画面へボタンを表示して、フォーカスをあてる
                button_next_question.Visibility = Visibility.Visible;
                button_next_question.Focus();
            }
            button_next_result.Focus();

        }

        /// <summary>
        /// 次へボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_next_Click(object sender, RoutedEventArgs e)
        {
            StopAutoStart();
            ((Button)sender).IsHitTestVisible = false;
            GoToResultPage();
        }

        /// <summary>
        /// リスト表示メソッド
        /// </summary>
        private void SetList()
        {
            // 表示するリストの範囲を求める
            // 始点=(現在のページ番号-1)*行の数
            // 終点=現在のページ番号*行の数
            int start = (curPage - 1) * LIST_COLUMN_SIZE;
            // For example, page 3 with maxQes 12 covers i = 10 to 14. Rows 0 and 1 show questions
            // 11 and 12, and rows 2 to 4 are blanked.
            int end = curPage * LIST_COLUMN_SIZE;

            // ページから始点と終点までのリストに表示する
            int j = 0;
            for (int i = start; i < end; i++)
            {
                // 最大数の範囲内である場合
                if (i < maxQes)
                {
                    Question question = questions[i];
                    String qes = "";
                    // Zero entries are skipped and the rest are stacked one per line, so the
                    // numbers 12, 0, 7 display as "12\n7".
                    foreach (int n in question.Numbers)
                    {
                        if (n == 0) continue;
                        if (qes == "") qes = n.ToString();
                        else
                        {
                            qes += "\n";
                            qes += n.ToString();
                        }
                    }
                    labelNo[j].Content = (i + 1).ToString();
                    labelQes[j].Content = qes;
                    // input and result are indexed by the same i as questions. maxQes bounds
                    // input, and result must hold at least that many entries too.
                    labelInput[j].Content = input[i];
                    // Formatted with thousands separators, so 12345 becomes "12,345".
                    labelAnswer[j].Content = String.Format("{0:#,0}", question.Answer);
                    labelResult[j].Content = result[i];
                    // Only the "◎" result is drawn in black; any other string is drawn in red.
                    if (result[i] == "◎")
                    {
                        labelResult[j].Foreground = Brushes.Black;
                    }
                    else
                    {
                        labelResult[j].Foreground = Brushes.Red;
                    }
                }
                else
                {
                    // 最大数を超えた場合は、空文字をセット
                    labelQes[j].Content = "";
                    // labelNo is not blanked here. button_next_result_Click clears it before
                    // drawing, so a short last page shows no stale numbers.
                    labelInput[j].Content = "";
                    labelAnswer[j].Content = "";
                    labelResult[j].Content = "";
                }

                // j counts the rows on the page from 0 to 4 while i runs through the question
                // indexes.
                j++;
            }
        }
    }
}
