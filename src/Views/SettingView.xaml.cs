/*
 * Loads, edits and saves the practice settings: answer input time, question count, pass count, two
 * answer-method choices and two flash font sizes. The constructor reads setting.ini, a key:value
 * file in a folder under the user's documents directory, and creates the folder if it is missing.
 * Any key absent from the file, or every key when there is no file, is taken from the current
 * FlashWindow values. The pass-count list runs from 1 to the chosen question count and is rebuilt
 * when the question-count drop-down closes. Saving validates the choices, pushes the time, counts
 * and font sizes to FlashWindow, rewrites the file and finishes through FlashWindow.Finish.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace FlashAnzanKyogi.Views
{
    /// <summary>
    /// SettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingView : BaseView
    {
        /// <summary>
        /// Set by the constructor to the full setting.ini path and reused by the save handler, so
        /// reading and writing target the same file.
        /// </summary>
        string filePath = "";
        public SettingView()
        {
            InitializeComponent();

            int initInputTime = 5;
            int initQesCount = 10;
            int initPassCount = 8;
            int initAnswerPreset = 0;
            int initAnswerInput = 0;
            int initFontSize_input = 0;
            int initFontSize_view = 0;
            // Environment.SpecialFolder.Personal resolves to the user's documents folder. The
            // subfolder is created up front so the later write can open a file inside it.
            string dirPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\フラッシュ暗算ソフト";
            if (!System.IO.Directory.Exists(dirPath))
            {
                System.IO.Directory.CreateDirectory(dirPath);
            }
            filePath = dirPath + "\\setting.ini";
            if (System.IO.File.Exists(filePath))
            {
                // The file holds one key:value pair per line.
                System.IO.StreamReader sr = new System.IO.StreamReader(filePath);
                // Each flag records whether its key appeared in the file, so only the settings
                // actually missing fall back to FlashWindow below.
                bool B_inputTime = false;
                bool B_qesCount = false;
                bool B_passCount = false;
                bool B_AnswerPreset = false;
                bool B_AnswerInput = false;
                bool B_FontSize_input = false;
                bool B_FontSize_view = false;
                while (sr.Peek() != -1)
                {
                    // Split breaks the line at every colon: "qes:12" gives the key "qes" and the
                    // value "12", and only the first two parts are used. Lines with an unknown
                    // key, including blank lines, are skipped. A key repeated in the file keeps
                    // its last value.
                    string[] sLine = sr.ReadLine().Split(':');
                    if (sLine[0] == "input")
                    {
                        B_inputTime = true;
                        initInputTime = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "qes")
                    {
                        B_qesCount = true;
                        initQesCount = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "pass")
                    {
                        B_passCount = true;
                        initPassCount = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "ans_pre")
                    {
                        B_AnswerPreset = true;
                        initAnswerPreset = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "ans_inp")
                    {
                        B_AnswerInput = true;
                        initAnswerInput = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "flashFontSize_input")
                    {
                        B_FontSize_input = true;
                        initFontSize_input = int.Parse(sLine[1]);
                    }
                    else if (sLine[0] == "flashFontSize_view")
                    {
                        B_FontSize_view  = true;
                        initFontSize_view = int.Parse(sLine[1]);
                    }
                }
                sr.Close();
                // Each missing key falls back to the value FlashWindow currently holds for that
                // setting.
                if (!B_inputTime)
                {
                    initInputTime = FlashWindow.Instance.GetInputTime();
                }
                if (!B_qesCount)
                {
                    initQesCount = FlashWindow.Instance.GetQesCount();
                }
                if (!B_passCount)
                {
                    initPassCount = FlashWindow.Instance.GetPassCount();
                }
                if (!B_AnswerPreset)
                {
                    initAnswerPreset = FlashWindow.Instance.Getans_preCount();
                }
                if (!B_AnswerInput)
                {
                    initAnswerInput = FlashWindow.Instance.Getans_inpCount();
                }
                if (!B_FontSize_input)
                {
                    initFontSize_input = FlashWindow.Instance.GetflashFontSize_input();
                }
                if (!B_FontSize_view)
                {
                    initFontSize_view = FlashWindow.Instance.GetflashFontSize_view();
                }
            }
            else
            {
                initInputTime = FlashWindow.Instance.GetInputTime();
                initQesCount = FlashWindow.Instance.GetQesCount();
                initPassCount = FlashWindow.Instance.GetPassCount();
                initAnswerPreset = FlashWindow.Instance.Getans_preCount();
                initAnswerInput = FlashWindow.Instance.Getans_inpCount();
                initFontSize_input = FlashWindow.Instance.GetflashFontSize_input();
                initFontSize_view = FlashWindow.Instance.GetflashFontSize_view();
            }
            // The input-time list offers 1 to 30 and the question-count list offers 1 to 20.
            for (int i = 1; i <= 30; i++)
            {
                this.Combo_input_time.Items.Add(i.ToString());
            }
            this.Combo_input_time.Text = initInputTime.ToString();
            for (int i = 1; i <= 20; i++)
            {
                this.Combo_qes_count.Items.Add(i.ToString());
            }
            this.Combo_qes_count.Text = initQesCount.ToString();
            // i runs from 30 to 60, so both font-size lists hold the 31 sizes 300, 310 … 600.
            for (int i = 30; i <= 60; i++)
            {
                this.Combo_FontSize_input_type.Items.Add((i * 10).ToString());
                this.Combo_FontSize_view_type.Items.Add((i * 10).ToString());
            }

            // Pass-count options run from 1 to the loaded question count; with 10 questions the
            // list is 1 to 10.
            for (int i = 1; i <= initQesCount; i++)
            {
                this.Combo_pass_count.Items.Add(i.ToString());
            }
            this.Combo_pass_count.Text=initPassCount.ToString();
            // Both answer-method lists use index 0 and 1 for the two methods, and the saved
            // numbers are these indices. ans_inp drives the input list and ans_pre drives the view
            // list.
            this.Combo_answer_method_input.Items.Add("まとめて");
            this.Combo_answer_method_input.Items.Add("1問ずつ");
            this.Combo_answer_method_view.Items.Add("まとめて");
            this.Combo_answer_method_view.Items.Add("1問ずつ");

            Combo_answer_method_input.SelectedIndex = initAnswerInput;
            Combo_answer_method_view.SelectedIndex = initAnswerPreset;
            Combo_FontSize_input_type.Text = initFontSize_input.ToString();
            Combo_FontSize_view_type.Text = initFontSize_view.ToString();

        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A new question count makes the old pass count meaningless, so the choice and list are
        /// cleared first. An empty count leaves the list empty, and saving is then refused until a
        /// pass count is picked. Choosing 5 rebuilds the list as 1 to 5.
        /// </summary>
        private void Combo_qes_count_DropDownClosed(object sender, EventArgs e)
        {
            this.Combo_pass_count.Text = "";
            this.Combo_pass_count.Items.Clear();
            ComboBox cb = (ComboBox)sender;
            if (cb.Text == "")
            {
                return;
            }

            int iValue = int.Parse(cb.Text);
            for (int i = 1; i <= iValue; i++)
            {
                this.Combo_pass_count.Items.Add(i.ToString());
            }
        }


        /// <summary>
        /// Checks run in order and each failure shows a message and stops before anything is
        /// stored.
        /// </summary>
        private void button_question_setting_Click(object sender, RoutedEventArgs e)
        {
            if(this.Combo_input_time.Text == "")
            {
                MessageBox.Show("解答入力時間が設定されていません。");
                return;
            }
            if (this.Combo_qes_count.Text == "")
            {
                MessageBox.Show("入力方式の出題数が設定されていません。");
                return;
            }
            if (this.Combo_pass_count.Text == "")
            {
                MessageBox.Show("入力方式のクリア正解数が設定されていません。");
                return;
            }
            // Both texts are known to be non-empty here. 10 questions with a pass count of 12 is
            // rejected; 10 with 10 is allowed.
            if (int.Parse(this.Combo_qes_count.Text) < int.Parse(this.Combo_pass_count.Text))
            {
                MessageBox.Show("出題数よりクリア数が大きくなってはいけません");
                return;
            }

            String input_time = this.Combo_input_time.Text;
            String qes_count = this.Combo_qes_count.Text;
            String pass_count = this.Combo_pass_count.Text;

            // The values are applied to the shared FlashWindow instance before the file is
            // written.
            FlashWindow flashWindow = FlashWindow.Instance;
            flashWindow.SetInputTime(int.Parse(input_time));
            flashWindow.SetQesCount(int.Parse(qes_count));
            flashWindow.SetPassCount(int.Parse(pass_count));
            flashWindow.SetflashFontSize_view(int.Parse(Combo_FontSize_view_type.Text));
            flashWindow.SetflashFontSize_input(int.Parse(Combo_FontSize_input_type.Text));
            if (filePath != "")
            {
                // Writes the same keys the constructor reads, one key:value per line ending in \n,
                // so the next start restores these choices.
                string hitori_text = "input:";
                hitori_text += input_time;
                hitori_text += "\n";
                hitori_text += "qes:";
                hitori_text += qes_count;
                hitori_text += "\n";
                hitori_text += "pass:";
                hitori_text += pass_count;
                hitori_text += "\n";
                hitori_text += "ans_pre:";
                hitori_text += Combo_answer_method_view.SelectedIndex.ToString();
                hitori_text += "\n";
                hitori_text += "ans_inp:";
                hitori_text += Combo_answer_method_input.SelectedIndex.ToString();
                hitori_text += "\n";
                hitori_text += "flashFontSize_input:";
                hitori_text += Combo_FontSize_input_type.Text;
                hitori_text += "\n";
                hitori_text += "flashFontSize_view:";
                hitori_text += Combo_FontSize_view_type.Text;
                hitori_text += "\n";

                // UTF8Encoding(false) writes no byte-order mark. With append set to false, the
                // file is replaced rather than extended.
                System.Text.Encoding enc = new System.Text.UTF8Encoding(false);
                System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath, false, enc);
                sw.Write(hitori_text);
                sw.Close();
            }

            StopAutoStart();
            Button button = sender as Button;
            // As in the result view, disabling hit testing before Finish stops a repeated click
            // from running it twice.
            button.IsHitTestVisible = false;
            FlashWindow.Finish();
        }

    }
}
