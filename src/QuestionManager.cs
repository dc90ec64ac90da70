/*
 * Builds batches of multi-row addition and subtraction problems and keeps the shared session state
 * around them: answers with a cursor, inputs, results, counters and settings. A caller resets
 * Count and then calls MakeCurrentQuestion once per problem. The call that sees Count 1 runs
 * CreateQuestion, which appends mondaisu problems to Questions, and each later call just reads the
 * next entry. For each problem CreateQuestion repeats Settei_Reset and Not_Limit until the result
 * differs from the problems already stored. Not_Limit draws digits place by place and checks each
 * one against the kasan/genzan category tables, a five-part carry test and neighbour rules,
 * retrying whole attempts until every check passes. WriteHistory and WriteLog append plain-text
 * logs under the user's Personal folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlashAnzanKyogi
{
    /// <summary>
    /// Instance exposes one shared object, and WriteHistory reads its state through Instance rather
    /// than through this.
    /// </summary>
    public class QuestionManager
    {
        /// <summary>
        /// Steers generation: Settei_Reset opens addition categories by it, Not_Limit uses it for
        /// zero bans, trick edits and extra rejections, and CreateQuestion uses it to mark
        /// problems. In exam mode CreateQuestion overwrites it for each problem from kentei_settei
        /// column 1.
        /// </summary>
        public int Level = 0;
        public int mainasusyutudai = 0;
        /// <summary>
        /// Only Not_Limit reads it: while false, each row after the first is subtracted with even
        /// odds; while true, every row is added.
        /// </summary>
        public bool Calculation_Type = false;//数字を変化させるかどうか（true:変化）
        public bool Number_Balance = false;//バランスモード（true:モード適用）
        /// <summary>
        /// Any value other than 0 or 2 skips every carry check, both while drawing digits and at
        /// the end of Not_Limit.
        /// </summary>
        public int kuriagari = 0;//繰り上がりの計算ミスについて（２：必ずある、０：必ずなし）
        /// <summary>
        /// Rows (terms) per problem, used as the upper bound of every 1-based row loop; in exam
        /// mode it is set per problem from kentei_settei column 3.
        /// </summary>
        public int kutisu = 0;
        /// <summary>
        /// CreateQuestion's main loop uses this field as its loop variable, so Settei_Reset and
        /// Not_Limit read it to find the current problem's marks in bunrui46_7_10 and
        /// kuriagarimondai.
        /// </summary>
        public int mondai_bangou = 0;
        private static QuestionManager instance = new QuestionManager();
        private int kuriagari_count = 0;
        /// <summary>
        /// Running total of the rows accepted so far; Not_Limit advances it row by row and
        /// Bunrui_Count rebuilds it from zero.
        /// </summary>
        private int totyu_kotae = 0;
        private int mainasu_count = 0;
        private int kotae = 0;
        /// <summary>
        /// CreateQuestion appends mondaisu entries here, and MakeQuestion reads the entry at Count
        /// - 1.
        /// </summary>
        public List<Question> Questions = new List<Question>();
        /// <summary>
        /// Pass flag for the current attempt in Not_Limit: set true at the start of each attempt,
        /// cleared by any failed check (including must_check), and the attempt repeats while it is
        /// false.
        /// </summary>
        private bool check3;
        public QuestionSetting Settings = new QuestionSetting();
        /// <summary>
        /// Digit count of each row, indexed from 1 by row number.
        /// </summary>
        public int[] ketasu = new int[21];
        /// <summary>
        /// Per-problem marks for problems 1 to 15, set in CreateQuestion for Levels 8 to 10; a
        /// marked problem must contain category 46.
        /// </summary>
        public bool[] bunrui46_7_10 = new bool[21];
        //定数
        bool[] kasan_bunrui_must = new bool[47];//必ず出題される分類
        /// <summary>
        /// These four arrays are indexed by category number. hantei and mainasuhantei accept a
        /// digit when its must or Whichever flag is on, and must_check rejects a problem that lacks
        /// a category whose must flag is on. Settei_Reset rewrites only the addition flags 31 to
        /// 46, so subtracted digits pass only in categories 11 and 21 to 23, as ReadSetting leaves
        /// them.
        /// </summary>
        bool[] genzan_bunrui_must = new bool[47];
        bool[] kasan_bunrui_Whichever = new bool[47];//どれか出題される分類
        bool[] genzan_bunrui_Whichever = new bool[47];
        /// <summary>
        /// The first index is the running total's digit at a place and the second is the digit
        /// added there; the value is the category. Column 0 is always 11. Example: total digit 3
        /// plus 4 reads row 3, column 4, giving 32; total digit 2 plus 9 gives 42.
        /// </summary>
        int[,] kasan_bunrui = new int[10, 10] {
        {11, 21, 21, 21, 21, 22, 23, 23, 23, 23},
        {11, 21, 21, 21, 31, 22, 23, 23, 23, 41},
        {11, 21, 21, 31, 32, 22, 23, 23, 41, 42},
        {11, 21, 31, 32, 32, 22, 23, 41, 42, 42},
        { 11, 31, 32, 32, 32, 22, 41, 42, 42, 42},
        { 11, 21, 21, 21, 21, 43, 46, 46, 46, 46},
        { 11, 21, 21, 21, 44, 43, 46, 46, 46, 42},
        { 11, 21, 21, 44, 45, 43, 46, 46, 42, 42},
        { 11, 21, 44, 45, 45, 43, 46, 42, 42, 42},
        { 11, 44, 45, 45, 45, 43, 42, 42, 42, 42},
        };//10同数字の計算順に並んだ12分類。下位桁から加数、被加数の順
        /// <summary>
        /// Indexed the same way as kasan_bunrui, but for subtraction: total digit first, subtracted
        /// digit second. Example: total digit 0 minus 1 gives 44, and total digit 7 minus 3 reads
        /// row 7 at column 3, giving 32.
        /// </summary>
        int[,] genzan_bunrui = new int[10, 10] {
        { 11, 44, 44, 44, 44, 43, 41, 41, 41, 41},
        { 11, 21, 45, 45, 45, 43, 46, 42, 42, 42},
        { 11, 21, 21, 45, 45, 43, 46, 46, 42, 42},
        { 11, 21, 21, 21, 45, 43, 46, 46, 46, 42},
        { 11, 21, 21, 21, 21, 43, 46, 46, 46, 46},
        { 11, 31, 31, 31, 31, 22, 42, 42, 42, 42},
        { 11, 21, 32, 32, 32, 22, 23, 42, 42, 42},
        { 11, 21, 21, 32, 32, 22, 23, 23, 42, 42},
        { 11, 21, 21, 21, 32, 22, 23, 23, 23, 42},
        { 11, 21, 21, 21, 21, 22, 23, 23, 23, 23},
        };
        /// <summary>
        /// Times each category occurs in the finished problem, filled by Bunrui_Count and read by
        /// must_check and by the Level 8 to 19 limits in Not_Limit.
        /// </summary>
        int[] kasan_bunrui_count = new int[47];//チェック用
        int[] genzan_bunrui_count = new int[47];//チェック用
        /// <summary>
        /// Digits of the problem being built. The first index is the row from 1 and the second is
        /// the place from 1 (ones) upward. Example: 3 at place 1 and 5 at place 2 make 53.
        /// </summary>
        int[,] sakusei_suuzi = new int[31, 21];
        /// <summary>
        /// Signed value of each row, negated for subtracted rows; entries after kutisu stay 0.
        /// </summary>
        int[] mondai = new int[31];
        /// <summary>
        /// Digits of the running total with index 1 as ones, filled from its decimal string.
        /// </summary>
        int[] totyu_kotae_bunkai = new int[31];
        /// <summary>
        /// True when row i is subtracted.
        /// </summary>
        bool[] genzan = new bool[21];
        /// <summary>
        /// Pool of digits not yet used in this attempt. Not_Limit draws only available digits and
        /// refills the pool once 1 to 9 are all used, so a digit is reused only after the pool runs
        /// dry or when a place gives up after 50 draws.
        /// </summary>
        bool[] suuzi = new bool[10];
        /// <summary>
        /// One row per stored problem and one column per term. A new problem is compared against
        /// every row to reject repeats, and after CreateQuestion's loop rows 1 to mondaisu hold the
        /// problems in the order they were made.
        /// </summary>
        double[,] kako_mondai = new double[31, 31];
        /// <summary>
        /// Marks problems that must contain a carry when kuriagari is 2; only Levels 5 and 6, at
        /// the moment CreateQuestion starts, set any marks.
        /// </summary>
        bool[] kuriagarimondai = new bool[31];//繰り上がりの色付け
        /// <summary>
        /// Occurrences of each digit 0 to 9 in the finished problem.
        /// </summary>
        int[] count_suuzi = new int[10];//数字の重複チェック
        /// <summary>
        /// Digits the replacement step in Not_Limit may still write in.
        /// </summary>
        bool[] change_suuzi_check = new bool[10];//変えられる数字かどうかチェック


        List<Question> _questions = new List<Question>();
        List<int> _answers = new List<int>();
        /// <summary>
        /// Cursor into _answers: -1 means the list is empty; otherwise it is meant to stay between
        /// 0 and Count - 1.
        /// </summary>
        int _current_answer_index = -1;

        public int[] Answers
        {
            get
            {
                // ToArray returns a copy, so changes to the returned array leave the stored
                // answers untouched.
                return _answers.ToArray();
            }
        }

        public void ResetAnswers()
        {
            // Clearing the list also puts the cursor back to -1, the empty marker.
            _answers.Clear();
            _current_answer_index = -1;
        }

        public void AddAnswer(int answer)
        {
            // Appending does not move the cursor, except that the first answer puts it on index 0.
            _answers.Add(answer);
            if (_current_answer_index == -1)
            {
                _current_answer_index = 0;
            }
        }

        /// <summary>
        /// Does nothing when no answer has been added. Otherwise it drops the last answer and moves
        /// the cursor back one only when it was on that answer, so the cursor stays inside the list
        /// (-1 once the list is empty).
        /// </summary>
        public void RemoveLastAnswer()
        {
            if (_current_answer_index == -1) return;
            _answers.RemoveAt(_answers.Count - 1);
            if (_current_answer_index > _answers.Count - 1) _current_answer_index--;
        }

        public int CurrentAnswer
        {
            get {
                // The list indexer throws ArgumentOutOfRangeException while the cursor is -1 or
                // outside the list, so check CountOfAnswer first.
                return _answers[_current_answer_index];           
            }
        }

        public int CurrentAnswerNumber
        {
            get
            {
                // 1-based position for display; 0 when the list is empty.
                return _current_answer_index + 1;
            }
        }

        public int CountOfAnswer
        {
            get
            {
                return _answers.Count;
            }
        }

        public void PrevAnswer()
        {
            // Neither PrevAnswer nor NextAnswer clamps the cursor; callers stop at the ends by
            // checking IsFirstAnswer and IsLastAnswer.
            _current_answer_index--;
        }
        public void NextAnswer()
        {
            _current_answer_index++;
        }

        public void FirstAnswer()
        {
            _current_answer_index = 0;
        }
        public void LastAnswer()
        {
            // Gives -1 on an empty list, the same value as the empty marker.
            _current_answer_index = _answers.Count - 1;
        }

        public bool IsFirstAnswer {
            get
            {
                return _current_answer_index == 0;
            }
        }

        public bool IsLastAnswer
        {
            get
            {
                // Also true on an empty list, where both sides are -1.
                return _answers.Count - 1 == _current_answer_index;
            }
        }

        /**
         * Question for giving response
         */ 

        public void ResetQuestion()
        {
            _questions.Clear();
        }

        public void AddQuestion(Question qes)
        {
            _questions.Add(qes);
        }

        public List<Question> GetQuestion()
        {
            // Returns the stored list itself, so changes a caller makes to it show up here.
            return _questions;
        }

        public string inputVal = "";
        public string answerVal = "";
        public string res = "";

        /*
         * Input Answer for each question
         */
        List<string> _inputs = new List<string>();
        List<string> _results = new List<string>();

        public void ResetInput()
        {
            _inputs.Clear();
        }

        public void AddInput(string input)
        {
            _inputs.Add(input);
        }

        public List<string> GetInput()
        {
            return _inputs;
        }

        public void ResetResult()
        {
            _results.Clear();
            // Clearing results also zeroes the counter that AddResultCnt advances.
            _resultCnt = 0;
        }

        public void AddResult(string res)
        {
            _results.Add(res);
        }

        public List<string> GetResult()
        {
            return _results;
        }

        int _resultCnt = 0;

        public void AddResultCnt()
        {
            _resultCnt += 1;
        }

        public int GetResultCnt()
        {
            return _resultCnt;
        }

        bool isExamine = false;
        int examineCount = 0;

        public bool IsAnswerDisplayFirstTime = true;

        public bool isLastQuestion = false;
        public bool IsSerialQuestionMode = false;
        public bool IsDisplayOneAnswerMode = false;
        public bool IsQuestionAgain = false;

        public void SetIsExamine(bool isExm)
        {
            isExamine = isExm;
        }

        public bool GetIsExamine()
        {
            return isExamine;
        }

        public void ResetExamineCount()
        {
            // Restarts at 1, not 0, so the count right after a reset is 1.
            examineCount = 1;
        }


        public void AddExamineCount()
        {
            examineCount += 1;
        }

        public int GetExamineCount()
        {
            return examineCount;
        }

        public static QuestionManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 1-based number of the current problem; MakeCurrentQuestion advances it before reading
        /// Questions.
        /// </summary>
        int _Count = 0;

        public int Count
        {
            get { return _Count; }
        }

        public void IncrementCount()
        {
            _Count += 1;
        }

        public void DecrementCount()
        {
            _Count -= 1;
        }

        public void ResetCount()
        {
            _Count = 0;
        }

        int _number_of_questions = 0;

        public int NumberOfQuestions
        {
            get {
                // A setting of 1 switches to the counter kept by IncrementNumberOfQuestions; any
                // other setting is returned as it stands.
                if (Settings.NumberOfQuestions == 1)
                {
                    return _number_of_questions;
                }
                else
                {
                    return Settings.NumberOfQuestions;
                }
            }
        }

        public void IncrementNumberOfQuestions()
        {
            _number_of_questions += 1;
        }

        public void ResetNumberOfQuestions()
        {
            _number_of_questions = 0;
        }

        Question _currentQuestion;
        Question _previousQuestion;

        public Question CurrentQuestion
        {
            get {
                return _currentQuestion;
            }
        }

        public Question PreviousQuestion
        {
            get
            {
                return _previousQuestion;
            }
        }

        public bool IsLastQuestion
        {
            get
            {
                // Compares with the setting, not with the NumberOfQuestions property, so with a
                // setting of 1 it is true only while Count is 1.
                return Settings.NumberOfQuestions == Count;
            }
        }

        /// <summary>
        /// 0 is practice; 1, 2 and 3 make CreateQuestion fill kentei_settei and mondaisu from fixed
        /// exam tables.
        /// </summary>
        public int kentei_mode = 0;
        /// <summary>
        /// Problems per batch. Marks in kuriagarimondai and bunrui46_7_10 reach only problem 15.
        /// </summary>
        public int mondaisu = 0;
        /// <summary>
        /// Row is the problem number from 1; CreateQuestion writes columns 1 to 4.
        /// </summary>
        public int[,] kentei_settei = new int[31, 6];
        public String[] kentei_name = new String[31];

        public static List<int> DigitTypeToDigits(QuestionSetting.DigitTypes digitType)
        {
            // Maps a digit type to a one-item list holding its digit count. Other types throw
            // NotImplementedException, which WriteHistory catches and turns into a false return.
            var ret_val = new List<int>();
            switch (digitType)
            {
                case QuestionSetting.DigitTypes._1:
                    ret_val.Add(1);
                    break;
                case QuestionSetting.DigitTypes._2:
                    ret_val.Add(2);
                    break;
                case QuestionSetting.DigitTypes._3:
                    ret_val.Add(3);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return ret_val;
        }

        public void ResetCurrentQuestion()
        {
            _currentQuestion = null;
        }

        public void MakeCurrentQuestion()
        {
            // Count has to move before MakeQuestion runs, because MakeQuestion reads
            // Questions[Count - 1]; the old current question becomes PreviousQuestion. ResetCount
            // must come first so that the first call sees Count 1 and builds the batch.
            IncrementCount();
            _previousQuestion = _currentQuestion;
            _currentQuestion = MakeQuestion();
        }
        //**********************************************************問題を作成しているメソッド
        public Question MakeQuestion()
        {
            // Only the call that sees Count 1 generates problems; later calls only read. Example:
            // Count 3 returns Questions[2].
            if (_Count == 1)
            {
                CreateQuestion();
            }
            return Questions[_Count - 1];
        }

        /// <summary>
        /// Builds a whole batch: it sets the exam limits, clears history, marks problems for
        /// carries or category 46, generates each problem until it is new, and then turns the
        /// kako_mondai rows into Question objects.
        /// </summary>
        void CreateQuestion()
        {
            //検定モードの時の設定更新
            if (kentei_mode > 0)
            {
                // Column 1 is Level, 2 the digits per row, 3 the rows and 4 the time WriteHistory
                // logs in seconds. Example: mode 1 gives problems 1 to 8 at Level 1 with 10
                // two-digit rows and 8 seconds, then 9 to 15 at Levels 21 to 24 with three-digit
                // rows. With kentei_mode 0 nothing is set here, so mondaisu, kutisu, ketasu and
                // Level keep the values they already hold.
                if (kentei_mode == 1)//初級
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        kentei_settei[i, 1] = 1; kentei_settei[i, 2] = 2; kentei_settei[i, 3] = 10; kentei_settei[i, 4] = 8;
                    }
                    for (int i = 9; i <= 10; i++)
                    {
                        kentei_settei[i, 1] = 21; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 4; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 11; i <= 12; i++)
                    {
                        kentei_settei[i, 1] = 22; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 5; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 13; i <= 14; i++)
                    {
                        kentei_settei[i, 1] = 23; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 6; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 15; i <= 15; i++)
                    {
                        kentei_settei[i, 1] = 24; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 7; kentei_settei[i, 4] = 4;
                    }
                    mondaisu = 15;
                }
                else if (kentei_mode == 2)//準上級
                {
                    for (int i = 1; i <= 1; i++)
                    {
                        kentei_settei[i, 1] = 24; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 7; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 2; i <= 3; i++)
                    {
                        kentei_settei[i, 1] = 25; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 8; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 4; i <= 5; i++)
                    {
                        kentei_settei[i, 1] = 26; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 9; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 6; i <= 7; i++)
                    {
                        kentei_settei[i, 1] = 27; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 10; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 8; i <= 9; i++)
                    {
                        kentei_settei[i, 1] = 28; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 12; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 10; i <= 11; i++)
                    {
                        kentei_settei[i, 1] = 29; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 15; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 12; i <= 15; i++)
                    {
                        kentei_settei[i, 1] = 30; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 15; kentei_settei[i, 4] = 3;
                    }
                    mondaisu = 15;
                }
                else if (kentei_mode == 3)//上級
                {
                    // Mode 3 repeats mode 1's first 14 problems, then runs Levels 24 to 29 with
                    // two problems each and Level 30 for the last four, giving 30 problems.
                    mondaisu = 30;

                    for (int i = 1; i <= 8; i++)
                    {
                        kentei_settei[i, 1] = 1; kentei_settei[i, 2] = 2; kentei_settei[i, 3] = 10; kentei_settei[i, 4] = 8;
                    }
                    for (int i = 9; i <= 10; i++)
                    {
                        kentei_settei[i, 1] = 21; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 4; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 11; i <= 12; i++)
                    {
                        kentei_settei[i, 1] = 22; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 5; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 13; i <= 14; i++)
                    {
                        kentei_settei[i, 1] = 23; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 6; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 15; i <= 16; i++)
                    {
                        kentei_settei[i, 1] = 24; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 7; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 17; i <= 18; i++)
                    {
                        kentei_settei[i, 1] = 25; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 8; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 19; i <= 20; i++)
                    {
                        kentei_settei[i, 1] = 26; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 9; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 21; i <= 22; i++)
                    {
                        kentei_settei[i, 1] = 27; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 10; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 23; i <= 24; i++)
                    {
                        kentei_settei[i, 1] = 28; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 12; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 25; i <= 26; i++)
                    {
                        kentei_settei[i, 1] = 29; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 15; kentei_settei[i, 4] = 4;
                    }
                    for (int i = 27; i <= 30; i++)
                    {
                        kentei_settei[i, 1] = 30; kentei_settei[i, 2] = 3; kentei_settei[i, 3] = 15; kentei_settei[i, 4] = 3;
                    }
                }
            }

            //過去出題のリセット
            for (int i = 1; i <= 29; i++)
            {
                // Clears stored problems so that the repeat check in the main loop compares only
                // against this batch.
                for (int j = 1; j <= 20; j++)
                {
                    kako_mondai[i, j] = 0;
                }
            }

            //分類の設定
            ReadSetting();

            //繰り上がり指定
            for (int i = 1; i <= 15; i++)//初期化
            {
                kuriagarimondai[i] = false;
            }
            int pick = 0;

            // Next excludes its upper bound, so Level 6 marks 2 to 4 problem numbers among 1 to 15
            // and Level 5 marks 4 to 6. Any other Level leaves pick at 0, and nothing is marked.
            if (Level == 6)
            {
                pick = new Random().Next(2, 5);
            }
            else if (Level == 5)
            {
                pick = new Random().Next(4, 7);
            }

            int pick_kazu = pick;
            for (int i = 1; i <= pick_kazu; i++)
            {
                Random rnd = new Random();
                do
                {
                    // Draws again until an unmarked number comes up, so each pass adds exactly one
                    // new mark.
                    pick = rnd.Next(1, 16);
                } while (kuriagarimondai[pick] == true);

                kuriagarimondai[pick] = true;

            }

            //46,47,48番を含む問題の指定
            pick = 0;
            for (int i = 1; i < 16; i++)//初期化
            {
                bunrui46_7_10[i] = false;
            }
            // Level 8 marks 5 distinct problems, Level 9 marks 3 and Level 10 marks 2, all within
            // 1 to 15; Settei_Reset and Not_Limit then require category 46 in the marked problems.
            if (Level == 8)
            {
                for (int i = 1; i < 6; i++)
                {
                    Random rnd = new Random();
                    do
                    {
                        pick = rnd.Next(1, 16);
                    } while (bunrui46_7_10[pick] == true);
                    bunrui46_7_10[pick] = true;
                }
            }
            else if (Level == 9)
            {
                int pick_no = 1;
                while (pick_no < 4)
                {
                    pick = new Random().Next(1, 16);
                    if (bunrui46_7_10[pick]) continue;
                    bunrui46_7_10[pick] = true;
                    pick_no++;
                }

            }
            else if (Level == 10)
            {
                int pick_no = 1;
                while (pick_no < 3)
                {
                    pick = new Random().Next(1, 16);
                    if (bunrui46_7_10[pick]) continue;
                    bunrui46_7_10[pick] = true;
                    pick_no++;
                }
            }

            //メインループ
            for (mondai_bangou = 1; mondai_bangou <= mondaisu; mondai_bangou++)
            {

                // In exam mode each problem takes its Level, row count and digits from its own
                // kentei_settei row before generation starts.
                if (kentei_mode > 0)
                {// 桁数 口数
                    kutisu = kentei_settei[mondai_bangou, 3];
                    for (int i = 1; i <= kutisu; i++)
                    {
                        ketasu[i] = kentei_settei[mondai_bangou, 2];
                    }
                    Level = kentei_settei[mondai_bangou, 1];
                }

                bool is_new = true;

                do
                {
                    is_new = true;
                    // Each try rebuilds the category flags for the current Level and problem, and
                    // Not_Limit returns only a problem that passed all of its own checks.
                    Settei_Reset();//Level変更を受けて変数を作り直すメソッド
                    Not_Limit();//数字の作成メソッド

                    //数字のbool変数化
                    for (int i = 1; i <= kutisu; i++)
                    {
                        mondai[i] = 0;
                        for (int j = 1; j <= ketasu[i]; j++)
                        {
                            // Joins the digits by place, with j = 1 as ones. Example: 3 in the
                            // ones place and 5 in the tens give 3 + 50 = 53, stored as -53 for a
                            // subtracted row.
                            mondai[i] = mondai[i] + sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                        }
                        if (genzan[i]) mondai[i] = mondai[i] * -1;
                    }

                    //　また同じmondaiがあるか調べる
                    int same_count = 0;
                    // A stored row matches only when all 20 term columns are equal; terms after
                    // kutisu are 0 on both sides.
                    for (int i = 1; i <= 30; i++)
                    {
                        bool differs = false;
                        for (int j = 1; j <= 20; j++)
                        {
                            if (kako_mondai[i, j] != mondai[j])
                            {
                                differs = true;
                                break;
                            }
                        }
                        if (!differs) same_count++;
                    }
                    if (same_count > 0) is_new = false;
                    // With a single row the history match is ignored, but the next check can still
                    // reject the problem.
                    if (kutisu == 1) is_new = true;//口数1のためにおきた不具合を回避

                    //直前の問題と同じならやり直し
                    if (mondai[1] == kako_mondai[mondaisu, 1]) is_new = false;

                } while (!is_new);

                //過去の出題を一つずらす。mondaiを新作問題に上書き
                for (int i = 1; i <= mondaisu - 1; i++)
                {
                    for (int j = 1; j <= 20; j++)
                    {
                        kako_mondai[i, j] = kako_mondai[i + 1, j];
                    }
                }
                for (int j = 1; j <= 20; j++)
                {
                    kako_mondai[mondaisu, j] = mondai[j];
                }

            }


            // Each Question takes all 20 columns, so Numbers always has 20 entries with zeros
            // after the last real term, and Answer is their signed sum.
            for (int i = 1; i <= mondaisu; i++)
            {
                Question question = new Question();
                for (int j = 1; j <= 20; j++)
                {
                    question.Numbers.Add((int)kako_mondai[i, j]);
                    question.Answer += (int)kako_mondai[i, j];
                }


                Questions.Add(question);
            }// mondai end

            //ログ用フォルダ作成
            try
            {
                // Only creates a folder; any failure is ignored and does not affect the batch
                // already built.
                string dir = "FLASH_Practice";
                System.IO.Directory.CreateDirectory(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/" + dir);
            }
            catch
            {
            }
        }//CreateQuestion END

        //必ず出題される分類が含まれているかチェック
        void must_check()
        {
            // Only the categories Settei_Reset marks as must for Levels 8 to 12 can trigger this,
            // because ReadSetting leaves every must flag off.
            for (int i = 1; i <= 46; i++)
            {
                if (kasan_bunrui_must[i] && kasan_bunrui_count[i] == 0) check3 = false;
                if (genzan_bunrui_must[i] && genzan_bunrui_count[i] == 0) check3 = false;
            }
        }

        //生成された問題の分類を数える
        void Bunrui_Count()
        {
            // Replays the rows from a zero total. For each row it splits the total so far into
            // digits and looks up each of the row's digits against the total's digit at the same
            // place, and only then applies the row. Example: a total of 4 followed by an added row
            // of 7 counts kasan_bunrui[4, 7] = 42.
            for (int i = 1; i <= 46; i++)
            {
                kasan_bunrui_count[i] = 0;
                genzan_bunrui_count[i] = 0;
            }
            totyu_kotae = 0;
            for (int i = 1; i <= kutisu; i++)
            {
                for (int j = 1; j <= 20; j++) totyu_kotae_bunkai[j] = 0;
                string totyu = totyu_kotae.ToString();

                for (int j = 1; j <= totyu.Length; j++)
                {
                    // Reverses the decimal string so that index 1 is ones. Example: a total of 507
                    // gives [1] = 7, [2] = 0 and [3] = 5.
                    totyu_kotae_bunkai[totyu.Length + 1 - j] = int.Parse(totyu.Substring(j - 1, 1));
                }
                for (int j = 1; j <= ketasu[i]; j++)
                {
                    if (!genzan[i])
                    {
                        kasan_bunrui_count[kasan_bunrui[totyu_kotae_bunkai[j], sakusei_suuzi[i, j]]] += 1;
                    }
                    else if (genzan[i])
                    {
                        genzan_bunrui_count[genzan_bunrui[totyu_kotae_bunkai[j], sakusei_suuzi[i, j]]] += 1;
                    }
                }
                for (int j = 1; j <= ketasu[i]; j++)
                {
                    if (!genzan[i])
                    {
                        totyu_kotae += sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                    }
                    else if (genzan[i])
                    {
                        totyu_kotae -= sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                    }
                }
            }
        }

        //加え算分類から数字変更できるかどうかのチェック
        bool hantei(int kuti, int gyo, int suuzi)
        {
            bool hantei = false;
            int bunrui = 0;
            // gyo is the place; the lookup uses the digit the running total already holds there,
            // so totyu_kotae_bunkai must already be split for the current row. The result is true
            // when the category's must or Whichever flag is on.
            bunrui = kasan_bunrui[totyu_kotae_bunkai[gyo], suuzi];
            if (kasan_bunrui_must[bunrui])
            {
                hantei = true;
            }
            else if (kasan_bunrui_Whichever[bunrui])
            {
                hantei = true;
            }
            else
            {
                hantei = false;
            }
            return hantei;
        }

        //引き算分類から数字変更できるかどうかのチェック
        bool mainasuhantei(int kuti, int gyo, int suuzi)
        {
            int bunrui = 0;
            // Same test, but against the subtraction table and flags. Example: total digit 7 minus
            // 3 gives category 32, whose subtraction flags stay off, so that digit is refused.
            bunrui = genzan_bunrui[totyu_kotae_bunkai[gyo], suuzi];

            bool hantei = false;
            if (genzan_bunrui_must[bunrui])
            {
                hantei = true;
            }
            else if (genzan_bunrui_Whichever[bunrui])
            {
                hantei = true;
            }
            else
            {
                hantei = false;
            }
            return hantei;
        }

        //繰り上がりの発生チェック用
        bool kuriagari_check(int kuti, int gyo, int suuzi)
        {
            // Tests whether placing digit suuzi at place gyo of row kuti changes the five part of
            // a higher place. It totals the rows before kuti plus the places of this row already
            // chosen above gyo, splits that total into digits, applies the candidate, and compares
            // the two digit lists place by place.
            int[] bunkai1 = new int[21];
            string string_kuriagari = "";
            int[] bunkai2 = new int[21];
            int[] bunkai3 = new int[21];
            int[,] bunkai2_high_low = new int[21, 2];
            int[,] bunkai3_high_low = new int[21, 2];
            int kariYaku = 0;
            for (int i = 1; i <= 20; i++)
            {
                bunkai2[i] = 0;
                bunkai3[i] = 0;
            }
            //桁数把握
            kariYaku = 0;
            for (int i = 1; i <= kuti - 1; i++)//行まで足す
            {
                for (int j = 1; j <= ketasu[i]; j++) //桁数まで足す
                {
                    if (!genzan[i])
                    {
                        kariYaku += sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                    }
                    else if (genzan[i])
                    {
                        kariYaku -= sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                    }
                }
            }
            // A negative total returns false, which also keeps a '-' sign out of the strings
            // parsed below.
            if (kariYaku < 0) return false;

            //繰り上がりの発生チェック
            for (int j = ketasu[kuti]; gyo + 1 <= j; j--)
            {
                if (!genzan[kuti])
                {
                    kariYaku += sakusei_suuzi[kuti, j] * (int)Math.Pow(10, (j - 1));
                }
                else if (genzan[kuti])
                {
                    kariYaku -= sakusei_suuzi[kuti, j] * (int)Math.Pow(10, (j - 1));
                }
            }
            if (kariYaku < 0) return false;
            string_kuriagari = kariYaku.ToString();
            for (int i = 1; i <= string_kuriagari.Length; i++)
            {
                bunkai1[string_kuriagari.Length + 1 - i] = int.Parse(string_kuriagari.Substring(i - 1, 1));
            }
            if (kariYaku < 0) return false;
            if (!genzan[kuti])
            {
                // Example: a total of 49 with digit 1 added at place 1 becomes 50.
                kariYaku += suuzi * (int)Math.Pow(10, (gyo - 1));
            }
            else if (genzan[kuti])
            {
                kariYaku -= suuzi * (int)Math.Pow(10, (gyo - 1));
            }
            if (kariYaku < 0) return false;
            string_kuriagari = kariYaku.ToString();
            for (int i = 1; i <= string_kuriagari.Length; i++)
            {
                bunkai2[string_kuriagari.Length + 1 - i] = int.Parse(string_kuriagari.Substring(i - 1, 1));
            }

            //計算順の行の上か下か
            int kuriagarisu = 0;

            // Splits each digit into a five part (5 or 0) and a remainder from 0 to 4. Example: 9
            // gives (5, 4) and 4 gives (0, 4).
            for (int i = 1; i <= 20; i++)
            {
                if (bunkai1[i] > 4)
                {
                    bunkai2_high_low[i, 1] = 5;
                    bunkai2_high_low[i, 0] = bunkai1[i] - 5;
                }
                else
                {
                    bunkai2_high_low[i, 1] = 0;
                    bunkai2_high_low[i, 0] = bunkai1[i];
                }
                if (bunkai2[i] > 4)
                {
                    bunkai3_high_low[i, 1] = 5;
                    bunkai3_high_low[i, 0] = bunkai2[i] - 5;
                }
                else
                {
                    bunkai3_high_low[i, 1] = 0;
                    bunkai3_high_low[i, 0] = bunkai2[i];
                }
            }

            // A place counts when its five part or its remainder changes while the five part one
            // place up also changes. Example: 49 + 1 = 50 turns the ones from (5,4) to (0,0) and
            // the tens from (0,4) to (5,0), so the result is true. For 4 + 7 = 11 the tens' five
            // part stays 0, so the result is false.
            for (int i = 1; i <= 20; i++)
            {
                if (bunkai2_high_low[i, 1] != bunkai3_high_low[i, 1] && bunkai2_high_low[i + 1, 1] != bunkai3_high_low[i + 1, 1])
                {
                    kuriagarisu += 1;
                }

                if (bunkai2_high_low[i, 0] != bunkai3_high_low[i, 0] && bunkai2_high_low[i + 1, 1] != bunkai3_high_low[i + 1, 1])
                {
                    kuriagarisu += 1;
                }
            }

            if (kuriagarisu <= 0) return false;

            return true;
        }
        //分類設定の取り込み
        void ReadSetting()
        {
            //komoji = u
            kasan_bunrui_Whichever[11] = true;
            // Categories 11 and 21 to 23 are open for both addition and subtraction, while 31 to
            // 33 and 41 to 46 start closed. Settei_Reset reopens only the addition ones, per
            // Level, and no must flag is set here.
            genzan_bunrui_Whichever[11] = true;
            kasan_bunrui_must[11] = false;
            genzan_bunrui_must[11] = false;

            //komoji = a
            for (int i = 21; i <= 23; i++)
            {
                kasan_bunrui_Whichever[i] = true;
                genzan_bunrui_Whichever[i] = true;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }

            //komoji = r
            for (int i = 31; i <= 33; i++)
            {
                kasan_bunrui_Whichever[i] = false;
                genzan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }

            //komoji = s
            for (int i = 41; i <= 46; i++)
            {
                kasan_bunrui_Whichever[i] = false;
                genzan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
                genzan_bunrui_must[i] = false;
            }
        }

        //Level変更を受けて変数を作り直すメソッド
        void Settei_Reset()
        {

            //リセットして再度問題を作成するときのための記述
            totyu_kotae = 0;
            // Clears all digits, values and the running total so that every attempt starts empty.
            for (int i = 1; i <= 30; i++)
            {
                totyu_kotae_bunkai[i] = 0;
                mondai[i] = 0;
                for (int j = 1; j <= 20; j++)
                {
                    sakusei_suuzi[i, j] = 0;
                }
            }

            kuriagari_count = 0;
            // Refills the whole digit pool, 0 included.
            for (int i = 0; i <= 9; i++) suuzi[i] = true;
            // Addition categories 31 to 46 are closed first, so only the Level branch below
            // decides which of them open.
            for (int i = 31; i <= 46; i++)//初期化
            {
                kasan_bunrui_Whichever[i] = false;
                kasan_bunrui_must[i] = false;
            }

            System.Random rnd = new Random();
            int BUNRUI = 0;

            // Levels 11 and 12 require one category: with even odds either 31 or 32, or one of 41
            // to 45 (Next excludes its upper bound). It is set only as must, so hantei accepts it
            // and must_check requires it, while the rest of 31 to 46 stay closed.
            if (Level == 12 || Level == 11)
            {
                BUNRUI = rnd.Next(0, 2);
                if (BUNRUI == 0)
                {
                    BUNRUI = rnd.Next(1, 3);	// 繰り上がり
                    BUNRUI += 30;	    // 加算と分類ナンバーを合わせる。（Level30～32が繰り上がり加算の範囲を制御しているのでそれを利用）
                    kasan_bunrui_must[BUNRUI] = true;
                }
                else if (BUNRUI == 1)
                {
                    BUNRUI = rnd.Next(1, 6);	// 繰り下がり
                    BUNRUI += 40;	    // 加算と分類ナンバーを合わせる。（Level40～46が繰り下がり加算の範囲を制御しているのでそれを利用）
                    kasan_bunrui_must[BUNRUI] = true;
                }
                return;

            }
            else if (Level == 10 || Level == 9 || Level == 8)//46, 47, 48のチェック
            {

                // Levels 8 to 10 open 31 to 45; category 46 is allowed only in problems marked in
                // bunrui46_7_10, where it is also required.
                if (bunrui46_7_10[mondai_bangou])
                {
                    kasan_bunrui_must[46] = true;
                }
                else
                {
                    kasan_bunrui_must[46] = false;
                }

                for (int i = 31; i <= 45; i++)
                {
                    kasan_bunrui_Whichever[i] = true;
                }
                return;
            }
            else if (Level < 8)   //38あざの分類をすべて含む
            {
                // Levels below 8 and above 20 open every addition category from 31 to 46; Levels
                // 13 to 20 match no branch and keep them all closed.
                for (int i = 31; i <= 46; i++)
                {
                    kasan_bunrui_Whichever[i] = true;
                }
                return;
            }
            else if (Level > 20)   //28あざの分類をすべて含む
            {
                for (int i = 31; i <= 46; i++)
                {
                    kasan_bunrui_Whichever[i] = true;
                }
                return;
            }

        }

        //数字がtrueにフラグが立っているかどうか無いかどうかチェック
        void suuzi_reset_check()
        {
            bool suu = false;
            for (int i = 1; i <= 9; i++)
            {
                if (suuzi[i]) suu = true;
                if (!suu)
                {
                    for (int j = 0; j <= 9; j++) suuzi[j] = true;
                }
            }
        }

        //問題文生成
        void Not_Limit()
        {
            // Builds one problem into sakusei_suuzi and genzan and repeats whole attempts until
            // check3 stays true. Rows are made in order and places from highest to lowest, each
            // digit drawn from the pool and tested against category, carry and neighbour rules.
            // The finished problem then goes through Level-specific edits and checks.
            bool suu = true;
            do
            {
                /*
                 *ここから3の分類を加味しない設定で問題を作成
                 */

                Settei_Reset();//リセットして再度問題を作成するときのための記述

                //問題文生成
                check3 = true;

                // Counts places that gave up, summed over all rows of this attempt.
                int row_failures = 0;
                int sakasa = 0;
                System.Random rnd = new Random();
                for (int i = 1; i <= kutisu; i++)//一つの問題を、kutisu分ループして、十種類の分類を作る。
                {
                    genzan[i] = false;
                    bool row_ok = true;
                    do
                    {
                        row_ok = true;
                        if (!Calculation_Type)
                        {//数字変える（sa）
                            if (i != 1)
                            {//ふたつめ以降は減算の可能性あり
                                // Rows from 2 onward are subtracted with even odds; row 1 is
                                // always added.
                                sakasa = rnd.Next(0, 2);
                                if (sakasa == 0)
                                {
                                    genzan[i] = true;
                                }
                                else
                                {
                                    genzan[i] = false;
                                }
                            }
                        }

                        // Only this row's digits are cleared, so a retried row starts fresh while
                        // the earlier rows stay as they are.
                        for (int j = 1; j <= 20; j++)//totyu_kotae_bunkaiとsakusei_suuzi変数を初期化。
                        {
                            totyu_kotae_bunkai[j] = 0;
                            sakusei_suuzi[i, j] = 0;
                        }

                        //途中答えを桁ごとに分解する
                        string totyu_kotae_string = totyu_kotae.ToString();

                        // The total of the earlier rows is split by place here for hantei and
                        // mainasuhantei.
                        for (int j = 1; j <= totyu_kotae_string.Length; j++)
                        {
                            totyu_kotae_bunkai[totyu_kotae_string.Length + 1 - j] = int.Parse(totyu_kotae_string.Substring(j - 1, 1));
                        }


                        // Filling from the top place means kuriagari_check can include the places
                        // already chosen above the one being drawn.
                        for (int j = ketasu[i]; j >= 1; j--)//一つの口に対して、大きい桁から小さい桁にむかって作りながらチェックしていく。
                        {
                            int draw_count = 0;
                            bool digit_ok = true;
                            do
                            {
                                digit_ok = true;
                                draw_count++;
                                // A place that fails 50 draws gives up on the whole row.
                                // row_failures counts these failures, and after 30 of them check3
                                // turns false and the whole problem is rebuilt from Settei_Reset.
                                if (draw_count > 50)
                                {
                                    digit_ok = false;
                                    row_ok = false;
                                    row_failures++;
                                    break;
                                }

                                do
                                {
                                    /*数字の生成及びチェック*/

                                    //数字リセットチェック
                                    suu = true;
                                    // The pool is refilled when no digit from 1 to 9 is left;
                                    // checking only 1 to 9 means a draw limited to 1 to 9 below
                                    // can always succeed.
                                    for (int k = 1; k < 10; k++)
                                    {
                                        if (suuzi[k])
                                        {
                                            suu = false;
                                            break;
                                        }
                                    }
                                    if (suu)
                                    {
                                        for (int k = 0; k < 10; k++) suuzi[k] = true;
                                    }

                                    // Levels 5 to 7 never draw 0, so any 0 in those problems comes
                                    // from the trick step after the rows are built.
                                    if (j == ketasu[i] || Level == 7 || Level == 6 || Level == 5)
                                    { // 口末端のときだけ0を禁止しておく(いちまんなどと出させない)
                                        sakasa = rnd.Next(1, 10);
                                    }
                                    else
                                    {
                                        sakasa = rnd.Next(0, 10);
                                    }

                                } while (!suuzi[sakasa]);


                                /*計算分類チェック*/
                                if (!genzan[i])
                                {//加算のとき
                                    digit_ok = hantei(i, j, sakasa);
                                }
                                else if (genzan[i])
                                {//減算のとき
                                    digit_ok = mainasuhantei(i, j, sakasa);
                                }

                                /*繰り上がりチェック*/
                                if (digit_ok && kuriagari == 0)
                                {
                                    // With kuriagari 0, a digit that changes a higher five part is
                                    // refused right away.
                                    if (kuriagari_check(i, j, sakasa))
                                    {
                                        digit_ok = false;
                                    }
                                }



                                // A digit may not equal the digit at the same place in the row
                                // above, the next higher place in its own row, or, at the ones
                                // place, the row's top digit.
                                if (i > 1)
                                {                   //１つ上と下の口が同じだったらやり直し

                                    if (sakusei_suuzi[i - 1, j] == sakasa) digit_ok = false;
                                }
                                if (j != ketasu[i])
                                {                      //一つ右隣と同じだったらやり直し
                                    if (sakusei_suuzi[i, j + 1] == sakasa) digit_ok = false;

                                }
                                // For a one-digit row this compares the digit with its own cleared
                                // value of 0, which never matches because such rows draw from 1 to
                                // 9.
                                if (j == 1)
                                {                         //右端と左が同じだったらやり直し
                                    if (sakusei_suuzi[i, ketasu[i]] == sakasa) digit_ok = false;

                                }
                                if (digit_ok)
                                {
                                    // Only an accepted digit leaves the pool.
                                    suuzi[sakasa] = false;
                                }

                            } while (!digit_ok);
                            // Also reached after a place gives up: the last drawn digit is stored
                            // and the remaining places are still filled, but row_ok is false, so
                            // the whole row is drawn again.
                            sakusei_suuzi[i, j] = sakasa;
                            suuzi[sakasa] = false;
                        }
                        // The row is refused if it would take the total below zero; this refusal
                        // does not add to row_failures.
                        int next_totyu_kotae = totyu_kotae;
                        for (int j = 1; j <= ketasu[i]; j++)
                        {
                            if (!genzan[i])
                            {
                                next_totyu_kotae += sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                            }
                            else if (genzan[i])
                            {
                                next_totyu_kotae -= sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                            }
                        }
                        if (next_totyu_kotae < 0) row_ok = false;

                        if (row_failures >= 30)
                        {
                            check3 = false;
                            break;
                        }


                    } while (!row_ok);
                    // The running total totyu_kotae moves forward only after a row is accepted.
                    // The split into totyu_kotae_bunkai at the start of each draw must always come
                    // from the total of the earlier rows only.
                    if (check3)
                    {
                        for (int j = 1; j <= ketasu[i]; j++)
                        {
                            if (!genzan[i])
                            {
                                totyu_kotae += sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                            }
                            else if (genzan[i])
                            {
                                totyu_kotae -= sakusei_suuzi[i, j] * (int)Math.Pow(10, (j - 1));
                            }
                        }
                    }
                    else if (!check3)
                    {
                        break;
                    }
                }

                //ひっかけ問題
                if (check3)
                {
                    // Levels 5 to 7 then zero the ones digit of chosen rows: Level 7 zeroes two of
                    // rows 1 to 3, Level 6 one of rows 1 to 3, and Level 5 one of rows 1 to 4.
                    // These edits come after the running total was built, so Bunrui_Count below
                    // recounts from the edited digits.
                    if (Level == 7)//4-1-1がない
                    {
                        int attack = new Random().Next(1, 4);
                        for (int i = 1; i <= 3; i++)
                        {
                            if (i != attack) sakusei_suuzi[i, 1] = 0;
                        }
                    }
                    else if (Level == 6)//ぜんまいは1口である
                    {
                        int attack = new Random().Next(1, 4);
                        sakusei_suuzi[attack, 1] = 0;
                    }
                    else if (Level == 5)//あんざんぼうは2口である
                    {
                        int attack = new Random().Next(1, 5);
                        sakusei_suuzi[attack, 1] = 0;
                    }
                }

                //計算分類、途中答え、内訳のカウントを数える&Check処理
                if (check3)
                {
                    // Counting has to come first because must_check reads the counts.
                    Bunrui_Count();
                    must_check();
                }

                //8で8の分類が２つ以上ある場合除外
                if (check3)
                {
                    // Levels 11 to 19 refuse any category from 31 to 46 used twice or more; Levels
                    // 9 and 10 need exactly one 46 in a marked problem, and Level 8 needs one or
                    // two.
                    if (Level > 10 && Level < 20)//繰り下がり少なくとも1
                    {
                        for (int i = 31; i <= 46; i++)//2つ以上のものを除外
                        {
                            if (kasan_bunrui_count[i] > 1)
                            {
                                check3 = false;
                            }
                        }
                    }
                    else if (Level == 10 || Level == 9)
                    {
                        if (bunrui46_7_10[mondai_bangou] && kasan_bunrui_count[46] != 1)
                        {
                            check3 = false;
                        }
                    }
                    else if (Level == 8)
                    {
                        if (bunrui46_7_10[mondai_bangou])
                        {
                            if (kasan_bunrui_count[46] > 2 || kasan_bunrui_count[46] == 0)
                            {
                                check3 = false;
                            }
                        }
                    }
                }

                //0が一つも含まれていない場合
                if (check3)
                {
                    // Counts each digit over every row and place; Levels below 4 and above 20 then
                    // refuse a problem that contains no 0.
                    for (int j = 0; j <= 9; j++)
                    {
                        count_suuzi[j] = 0;
                    }
                    for (int i = 1; i <= 15; i++)
                    {
                        for (int j = 1; j <= 20; j++)
                        {
                            count_suuzi[sakusei_suuzi[i, j]] = 0;
                        }
                    }
                    for (int i = 0; i <= 9; i++)
                    {
                        change_suuzi_check[i] = true;
                    }
                    for (int i = 1; i <= kutisu; i++)
                    {
                        for (int j = 1; j <= ketasu[i]; j++)
                        {
                            count_suuzi[sakusei_suuzi[i, j]] = count_suuzi[sakusei_suuzi[i, j]] + 1;
                        }
                    }
                    if (check3)
                    {
                        if (Level < 4 || Level > 20)
                        {
                            if (count_suuzi[0] == 0)
                            {
                                check3 = false;
                            }
                        }
                    }
                }

                if (check3)
                {
                    //2つ、3つあるやつの制限
                    for (int i = 0; i <= 9; i++)
                    {
                        // A digit already used more than twice (Level 1) or more than three times
                        // (Level 27) may not be written in by the replacement step below.
                        if (Level == 1 && count_suuzi[i] > 2)
                        {
                            change_suuzi_check[i] = false;
                        }
                        if (Level == 27 && count_suuzi[i] > 3)
                        {
                            change_suuzi_check[i] = false;
                        }
                    }
                    //数字を二つ以上含んでいる場合
                    if (Level == 1)
                    {
                        // Level 1 rewrites the ones digit of 1 or 2 random rows from 2 to kutisu -
                        // 1. The new digit must differ from the current one and from its
                        // neighbours above, below and to the left, and must still be allowed; the
                        // current digit must not be 0. A digit written in once is not used again
                        // in this step.
                        int change_kazu = rnd.Next(1, 3);
                        //adjpntnum 調整の数
                        for (int i = 1; i <= change_kazu; i++)//change_kazu 変化の数
                        {
                            sakasa = 0;
                            int ugokasu_gyo = 0;
                            int ugokasu_ketu = 1;
                            do
                            {
                                rnd = new Random();
                                sakasa = rnd.Next(0, 10);
                                ugokasu_gyo = rnd.Next(2, kutisu);
                            } while (
                                sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] == sakasa   //今の数字と一致
                                || !change_suuzi_check[sakasa]   //使用数保障OK
                                || sakusei_suuzi[ugokasu_gyo + 1, ugokasu_ketu] == sakasa  //直下の数字と一致
                                || sakusei_suuzi[ugokasu_gyo - 1, ugokasu_ketu] == sakasa  //直上の数字と一致
                                || sakusei_suuzi[ugokasu_gyo, ugokasu_ketu + 1] == sakasa  //左隣の数字と一致
                                || sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] == 0   //0チェック
                                );
                            change_suuzi_check[sakasa] = false;
                            sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] = sakasa;
                        }


                    }
                    else if (Level > 20)
                    {
                        // Levels above 20 do the same on the ones place, since Next(1, 2) always
                        // gives 1, and also refuse the digit at place 3 of that row. The rewritten
                        // digits are not recounted by Bunrui_Count; only the carry checks below
                        // see them.
                        int change_kazu = rnd.Next(1, 3);//3桁修行の数値置き換え
                        //adjpntnum 調整の数
                        for (int i = 1; i <= change_kazu; i++)//change_kazu 変化の数
                        {
                            sakasa = 0;
                            int ugokasu_gyo = 0;
                            int ugokasu_ketu = 0;
                            do
                            {
                                rnd = new Random();
                                sakasa = rnd.Next(0, 10);
                                ugokasu_gyo = rnd.Next(2, kutisu);
                                ugokasu_ketu = rnd.Next(1, 2);
                            } while (
                                sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] == sakasa   //今の数字と一致
                                || !change_suuzi_check[sakasa]   //使用数保障OK
                                || sakusei_suuzi[ugokasu_gyo + 1, ugokasu_ketu] == sakasa  //直下の数字と一致
                                || sakusei_suuzi[ugokasu_gyo - 1, ugokasu_ketu] == sakasa  //直上の数字と一致
                                || sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] == 0   //0チェック
                                || sakusei_suuzi[ugokasu_gyo, ugokasu_ketu + 1] == sakasa  //一つ左の数字と一致
                                || sakusei_suuzi[ugokasu_gyo, 3] == sakasa   //それ以上右にいかない
                                );
                            change_suuzi_check[sakasa] = false;
                            sakusei_suuzi[ugokasu_gyo, ugokasu_ketu] = sakasa;
                        }
                    }


                }
                if (check3)
                {
                    // With kuriagari 2, problems marked in kuriagarimondai must contain at least one
                    // carry and all others must contain none. The check starts from row 2 because row 1
                    // starts from zero.
                    if (kuriagari == 2 && kuriagarimondai[mondai_bangou] && check3)
                    {
                        bool kekkaa = false;

                        //必ずある場合
                        for (int gyo = 2; gyo <= kutisu; gyo++)
                        {
                            for (int ketu = ketasu[gyo]; 1 <= ketu; ketu--)
                            {
                                if (kuriagari_check(gyo, ketu, sakusei_suuzi[gyo, ketu]))
                                {
                                    kekkaa = true;
                                    break;
                                }
                            }
                            if (kekkaa) break;
                        }
                        if (!kekkaa)
                        {
                            check3 = false;
                        }

                    }
                    else if (kuriagari == 2 && !kuriagarimondai[mondai_bangou] && check3)
                    {//繰り上がり確定設定かつ繰り上がりなしの出題のとき
                        // kuriagarimondai holds marks only for Levels 5 and 6, so at other Levels
                        // with kuriagari 2 every problem takes this no-carry branch.
                        for (int gyo = 2; gyo <= kutisu; gyo++)
                        {
                            for (int ketu = ketasu[gyo]; 1 <= ketu; ketu--)
                            {
                                if (kuriagari_check(gyo, ketu, sakusei_suuzi[gyo, ketu]))
                                {
                                    check3 = false;
                                    break;
                                }
                            }
                            if (!check3) break;
                        }
                    }
                    else if (kuriagari == 0 && check3)
                    {//繰り上がりの取消設定の時

                        // Digits were already screened while drawing, but the trick and
                        // replacement steps change digits afterwards, so the whole problem is
                        // checked again.
                        for (int gyo = 2; gyo <= kutisu; gyo++)
                        {
                            for (int ketu = ketasu[gyo]; 1 <= ketu; ketu--)
                            {
                                if (kuriagari_check(gyo, ketu, sakusei_suuzi[gyo, ketu]))
                                {
                                    check3 = false;
                                    break;
                                }
                            }
                            if (!check3) break;
                        }
                    }
                }

            } while (!check3);
        }

        public bool WriteHistory()
        {
            try
            {
                // Appends to FA/FA_his2/ksswrite.txt under the Personal folder and returns false
                // on any exception, including a failure to create the folder.
                string dirPath = "FA/FA_his2";

                string fileName = "ksswrite.txt";
                string personalSystemPath = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal);
                string dirFullPath = personalSystemPath + "/" + dirPath;
                string filePath = dirFullPath + "/" + fileName;

                // フォルダがなければ作成
                System.IO.Directory.CreateDirectory(dirFullPath);

                List<string> logs = new List<string>();

                // Reading through Instance means the shared object's state is logged whatever
                // object this method is called on.
                var setting = Instance.Settings;
                var q = Instance.CurrentQuestion;

                var now = DateTime.Now.ToString();

                // 新しい行動のはじめだけに表示
                if (q != null && (setting.AnswerFormat == QuestionSetting.AnswerFormats.None || Instance.Count == 1))
                {
                    // The header needs a current question and either AnswerFormat None or Count 1,
                    // so in other formats it is written once per batch.
                    logs.Add("出題日時：" + now);
                    if (Instance.kentei_mode == 0)
                    {
                        // Practice reads the header from settings. An exam reads kentei_settei by
                        // Count, and those rows are filled only in exam mode.
                        logs.Add("桁数：" + DigitTypeToDigits(setting.DigitType)[0]);
                        logs.Add("口数：" + setting.Number);
                        logs.Add(string.Format("出題時間：{0}秒", setting.TimeString));
                    }
                    else
                    {
                        logs.Add("桁数：" + Instance.kentei_settei[Instance.Count, 2]);
                        logs.Add("口数：" + Instance.kentei_settei[Instance.Count, 3]);
                        logs.Add(string.Format("出題時間：{0}秒", Instance.kentei_settei[Instance.Count, 4]));
                    }
                }

                // Writes the signed answer, then every entry of Numbers one per line (20 lines for
                // problems from CreateQuestion, trailing zeros included), then a blank line.
                if (q != null)
                {
                    // 答えのログ
                    logs.Add(string.Format("{0}", q.Answer));
                    // 読まれた数字のログ
                    logs.Add(string.Format("{0}", string.Join("\n", q.Numbers)));
                    logs.Add("");
                }

                //ログ書き込み
                System.IO.File.AppendAllLines(filePath, logs);
                // With no current question the list is empty, so the append adds no lines.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            
        }
        //ログ書き込み
        public void WriteLog(List<string> logs)
        {
            try
            {
                // Appends the caller's lines to FA/FA_his/log.txt under the Personal folder; any
                // exception is swallowed, so the caller gets no sign of failure.
                string dirPath = "FA/FA_his";

                string fileName = "log.txt";
                string personalSystemPath = System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal);
                string dirFullPath = personalSystemPath + "/" + dirPath;
                string filePath = dirFullPath + "/" + fileName;

                // フォルダがなければ作成
                System.IO.Directory.CreateDirectory(dirFullPath);

                // ログ書き込み
                System.IO.File.AppendAllLines(filePath, logs);
            }
            catch (Exception)
            {
            }
        }
    }
}
