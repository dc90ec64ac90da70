/*
 * Hosts a series of screens in one window by swapping its content control, and keeps the session
 * settings that those screens read and write. The constructor stores the window in a static field,
 * so views and Finish can reach it without holding a reference. Each GoTo method builds a new
 * view, copies that view's background onto the window, then shows it. The settings are static
 * fields, so their values outlive any one window and last until the process ends.
 */
using System.Windows;
using System.Windows.Controls;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// FlashWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FlashWindow : BaseWindow
    {
        /// <summary>
        /// Set by every constructor, so it points to the most recently created window and stays
        /// null until the first one is built.
        /// </summary>
        public static FlashWindow Instance = null;

        public FlashWindow()
        {
            Instance = this;
            this.InitializeComponent();
            // This runs after InitializeComponent because grid_wrapper exists only once the XAML
            // has been loaded.
            AdjustFullScreen(this.grid_wrapper);
            // Clearing the brush after loading overrides any background set in XAML, so the window
            // shows none until a view is navigated to.
            this.Background = null;
        }

        /// <summary>
        /// These starting values apply once per process and are shared by all instances, so a
        /// setter called on one window is seen by every later window.
        /// </summary>
        private static int inputTime = 5;
        private static int qesCount = 10;
        private static int passCount = 8;
        private static int ans_preCount = 0;
        private static int ans_inpCount = 0;
        private static bool answer_timing_together = true;
        private static int flashFontSize_view = 450;
        private static int flashFontSize_input = 450;
        private static bool isInput = false;

        /// <summary>
        /// 画面（View）を切り替える
        /// </summary>
        public void Navigate(Views.BaseView view)
        {
            // Assigning the content replaces the previous view outright, and no navigation history
            // is kept.
            this.content.Content = view;
        }

        public void start()
        {
            // The level display is always the first screen shown by a new run.
            GoToLevelDisplayView() ;
        }
        public void GoToLevelDisplayView()
        {
            Views.LevelDisplayView nextView = new Views.LevelDisplayView();
            // The view's background is read right after it is built, so it is the value its own
            // XAML set, and the window takes it on before the view appears.
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToCountDownView()
        {
            Views.CountDownView nextView = new Views.CountDownView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToFlashView()
        {
            Views.FlashView nextView = new Views.FlashView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToEnterAnswerView()
        {
            Views.EnterAnswerView nextView = new Views.EnterAnswerView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToAnswerView()
        {
            Views.AnswerView nextView = new Views.AnswerView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }

        public void GoToSettingView()
        {
            Views.SettingView nextView = new Views.SettingView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToInputView()
        {
            Views.InputView nextView = new Views.InputView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToCheckResultView()
        {
            Views.CheckResultView nextView = new Views.CheckResultView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        public void GoToOneResultView()
        {
            Views.OneResultView nextView = new Views.OneResultView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
         public void GoToResultView()
        {
            Views.ResultView nextView = new Views.ResultView();
            this.Background = nextView.Background;
            this.Navigate(nextView);
        }
        /// <summary>
        /// It closes whichever window Instance holds, which is the last one constructed.
        /// </summary>
        public static void Finish()
        {
            Instance.Close();
        }

        /// <summary>
        /// These accessors are instance methods but touch only static fields, and the setters store
        /// any value unchecked, so SetQesCount(0) keeps 0 as is.
        /// </summary>
        public int GetInputTime()
        {
            return inputTime;
        }

        public void SetInputTime(int cnt)
        {
            inputTime = cnt;
        }
        public int GetQesCount()
        {
            return qesCount;
        }

        public void SetQesCount(int cnt)
        {
            qesCount = cnt;
        }
        public int GetPassCount()
        {
            return passCount;
        }

        public void SetPassCount(int cnt)
        {
            passCount = cnt;
        }

        public int Getans_preCount()
        {
            return ans_preCount;
        }

        public void Setans_preCount(int cnt)
        {
            ans_preCount = cnt;
        }

        public int Getans_inpCount()
        {
            return ans_inpCount;
        }

        public void Setans_inpCount(int cnt)
        {
            ans_inpCount = cnt;
        }

        public bool Getanswer_timing_together()
        {
            return answer_timing_together;
        }

        public void Setanswer_timing_together(bool rst)
        {
            answer_timing_together = rst;
        }
        public int GetflashFontSize_view()
        {
            return flashFontSize_view;
        }

        public void SetflashFontSize_view(int rst)
        {
            flashFontSize_view = rst;
        }
        public int GetflashFontSize_input()
        {
            return flashFontSize_input;
        }
        public void SetflashFontSize_input(int rst)
        {
            flashFontSize_input = rst;
        }
        public bool GetIsInput()
        {
            return isInput;
        }
        public void SetIsInput(bool isIn)
        {
            isInput = isIn;
        }
    }
}
