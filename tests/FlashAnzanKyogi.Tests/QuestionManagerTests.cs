/*
 * Checks the shared QuestionManager instance: practice and exam question sets, the answer cursor
 * after removing the last answer, and the history file. Each test gets a fresh temporary documents
 * folder through XDG_DOCUMENTS_DIR, deleted in Dispose. PrepareLevel and PrepareExam reset the
 * manager and set its fields, then MakeCurrentQuestion runs once per question and AssertRows
 * checks each result.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// QuestionManager はシングルトンなので、テストを並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlashAnzanKyogi.Tests
{
    public class QuestionManagerTests : IDisposable
    {
        private readonly string documents;

        public QuestionManagerTests()
        {
            // ドキュメントフォルダを一時フォルダにする（履歴ファイルの書き込み先）
            documents = Directory.CreateTempSubdirectory().FullName;
            // ReadHistory looks for FA/FA_his2/ksswrite.txt inside this folder, so each test's
            // history starts empty.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", documents);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            Directory.Delete(documents, true);
        }

        /// <summary>
        /// SettingWindow.DoQuestion と同じ準備（表示形式、10問）
        /// </summary>
        private static QuestionManager PrepareLevel(int lvlNum, string lvl, QuestionSetting.DigitTypes digit, int num, int tm)
        {
            var qm = QuestionManager.Instance;
            qm.kentei_mode = 0;
            qm.SetIsExamine(false);
            qm.ResetQuestion();
            qm.ResetInput();
            qm.ResetAnswers();
            qm.ResetResult();
            qm.Questions.Clear();
            qm.Level = lvlNum;
            qm.mainasusyutudai = 0;
            // Only levels 13 to 20 get false: 16 gives false, while 12 and 30 give true.
            qm.Calculation_Type = !(13 <= lvlNum && lvlNum <= 20);
            qm.Number_Balance = true;
            // Levels 7 to 20 give 0, 5 and 6 give 2, and 1 to 4 and 30 fall through to 1.
            if (7 <= lvlNum && lvlNum <= 20)
            { qm.kuriagari = 0; }
            else if (5 <= lvlNum && lvlNum <= 6)
            { qm.kuriagari = 2; }
            else
            { qm.kuriagari = 1; }
            qm.kutisu = num;
            for (int i = 1; i <= 20; i++)
            {
                // The digit count comes from the enum name: _2 becomes "2" and then 2, stored
                // alike in slots 1 to 20.
                qm.ketasu[i] = int.Parse(digit.ToString().Replace("_", ""));
            }
            qm.Settings = new QuestionSetting { level = lvl, DigitType = digit, Number = num, Time = tm, NumberOfQuestions = 10 };
            qm.mondaisu = 10;
            qm.ResetCount();
            qm.ResetAnswers();
            qm.IncrementNumberOfQuestions();
            return qm;
        }

        /// <summary>
        /// 検定ボタン（kentei_mode 1～3）から SettingWindow.DoQuestion2 までと同じ準備
        /// </summary>
        private static QuestionManager PrepareExam(int kenteiMode)
        {
            var qm = QuestionManager.Instance;
            qm.SetIsExamine(true);
            qm.kentei_mode = kenteiMode;
            qm.ResetExamineCount();
            qm.ResetQuestion();
            qm.ResetInput();
            qm.ResetAnswers();
            qm.ResetResult();
            qm.Questions.Clear();
            qm.Level = 1;
            qm.mainasusyutudai = 0;
            qm.Calculation_Type = true;
            qm.Number_Balance = true;
            qm.kuriagari = 1;
            // Rows and digits are zeroed here; ExamSetFollowsKenteiSettei expects each exam
            // question to follow kentei_settei instead.
            qm.kutisu = 0;
            for (int i = 1; i <= 20; i++)
            {
                qm.ketasu[i] = 0;
            }
            // Mode 3 gives 30 questions, and modes 1 and 2 give 15, the counts the exam test
            // expects.
            var count = kenteiMode == 3 ? 30 : 15;
            qm.Settings = new QuestionSetting { level = "1級", Number = 10, Time = 8, NumberOfQuestions = count };
            qm.mondaisu = count;
            qm.ResetCount();
            qm.ResetAnswers();
            qm.IncrementNumberOfQuestions();
            return qm;
        }

        /// <summary>
        /// Passes only if Numbers has 20 entries, the first rows have exactly digits digits, the
        /// rest are 0, Answer is the sum and no running total drops below 0.
        /// </summary>
        private static void AssertRows(Question q, int rows, int digits)
        {
            Assert.Equal(20, q.Numbers.Count);
            // Abs keeps the minus sign out of the count, so -37 counts as two digits.
            Assert.All(q.Numbers.Take(rows), n => Assert.Equal(digits, Math.Abs(n).ToString().Length));
            Assert.All(q.Numbers.Skip(rows), n => Assert.Equal(0, n));
            Assert.Equal(q.Numbers.Sum(), q.Answer);
            var total = 0;
            foreach (var n in q.Numbers)
            {
                total += n;
                // For example 5, -3, -4 fails here at the third number, where the total reaches
                // -2.
                Assert.True(total >= 0);
            }
        }

        [Theory]
        [InlineData(20, "20級", QuestionSetting.DigitTypes._1, 1, 2)]
        [InlineData(16, "16級", QuestionSetting.DigitTypes._1, 5, 5)]
        [InlineData(12, "12級", QuestionSetting.DigitTypes._1, 3, 4)]
        [InlineData(9, "9級", QuestionSetting.DigitTypes._1, 5, 5)]
        [InlineData(6, "6級", QuestionSetting.DigitTypes._2, 3, 3)]
        [InlineData(1, "1級", QuestionSetting.DigitTypes._2, 10, 8)]
        [InlineData(30, "十段", QuestionSetting.DigitTypes._3, 15, 3)]
        public void PracticeSetHasTheLevelsRowsAndDigits(int lvlNum, string lvl, QuestionSetting.DigitTypes digit, int num, int tm)
        {
            var qm = PrepareLevel(lvlNum, lvl, digit, num, tm);

            for (int i = 1; i <= 10; i++)
            {
                // LevelDisplayView が問題ごとに呼ぶ
                qm.MakeCurrentQuestion();
                // The expected digit count is the enum's integer value while PrepareLevel parses
                // the name, so the two must agree.
                AssertRows(qm.CurrentQuestion, num, (int)digit);
            }
        }

        [Theory]
        [InlineData(1, 15)]
        [InlineData(2, 15)]
        [InlineData(3, 30)]
        public void ExamSetFollowsKenteiSettei(int kenteiMode, int questions)
        {
            var qm = PrepareExam(kenteiMode);

            // Counting from 1 matches kentei_settei's row index; column 3 gives rows and column 2
            // digits for question i.
            for (int i = 1; i <= questions; i++)
            {
                qm.MakeCurrentQuestion();
                AssertRows(qm.CurrentQuestion, qm.kentei_settei[i, 3], qm.kentei_settei[i, 2]);
            }
            // Questions was cleared in PrepareExam, so each call is expected to add exactly one
            // question and leave mondaisu unchanged.
            Assert.Equal(questions, qm.Questions.Count);
            Assert.Equal(questions, qm.mondaisu);
        }

        [Fact]
        public void RemovingTheLastAnswerKeepsTheCursorInsideTheList()
        {
            var qm = QuestionManager.Instance;
            qm.ResetAnswers();
            qm.AddAnswer(10);
            qm.AddAnswer(20);
            qm.AddAnswer(30);

            // カーソルが最初の答えにあるときは、そのまま残る
            qm.FirstAnswer();
            // Removing 30 leaves 10 and 20, with the cursor still on 10.
            qm.RemoveLastAnswer();
            Assert.Equal(10, qm.CurrentAnswer);

            // カーソルが最後の答えにあるときは、一つ前に戻る
            qm.LastAnswer();
            // Here the cursor is on 20, which is removed, so it moves back to 10.
            qm.RemoveLastAnswer();
            Assert.Equal(10, qm.CurrentAnswer);
            Assert.Equal(new[] { 10 }, qm.Answers);
        }

        private string[] ReadHistory()
        {
            return File.ReadAllLines(Path.Combine(documents, "FA", "FA_his2", "ksswrite.txt"));
        }

        [Fact]
        public void HistoryRecordsTheQuestionsOwnHeader()
        {
            // 起動時の空の履歴：記録は書かない
            QuestionManager.Instance.ResetCurrentQuestion();
            // ReadAllLines throws when the file is missing, so this also expects WriteHistory to
            // create the file while writing no lines.
            Assert.True(QuestionManager.Instance.WriteHistory());
            Assert.Empty(ReadHistory());

            // 練習（6級：2桁 3口 3秒）
            var qm = PrepareLevel(6, "6級", QuestionSetting.DigitTypes._2, 3, 3);
            qm.MakeCurrentQuestion();
            Assert.True(qm.WriteHistory());
            var practice = ReadHistory();
            Assert.StartsWith("出題日時：", practice[0]);
            // Each record is a timestamp line, three header lines, the answer, then the 20 numbers
            // including trailing zeros.
            Assert.Equal(new[] { "桁数：2", "口数：3", "出題時間：3秒", qm.CurrentQuestion.Answer.ToString() }, practice.Skip(1).Take(4));
            Assert.Equal(qm.CurrentQuestion.Numbers.Select(n => n.ToString()), practice.Skip(5).Take(20));

            // 検定 1-15 の9問目（3桁 4口 4秒）
            qm = PrepareExam(1);
            for (int i = 1; i <= 9; i++)
            {
                qm.MakeCurrentQuestion();
            }
            Assert.True(qm.WriteHistory());
            // Records are appended, so the exam record starts right after the practice lines.
            var exam = ReadHistory().Skip(practice.Length).ToArray();
            Assert.StartsWith("出題日時：", exam[0]);
            // The header gives 3 digits, 4 rows and 4 seconds, not Settings' 10 rows and 8
            // seconds, so it follows the current question.
            Assert.Equal(new[] { "桁数：3", "口数：4", "出題時間：4秒", qm.CurrentQuestion.Answer.ToString() }, exam.Skip(1).Take(4));
        }

        [Fact]
        public void HistoryReportsFailureWhenItsFolderCannotBeMade()
        {
            // フォルダ FA の代わりに同名のファイルがある
            File.WriteAllText(Path.Combine(documents, "FA"), "");
            QuestionManager.Instance.ResetCurrentQuestion();
            Assert.False(QuestionManager.Instance.WriteHistory());
        }
    }
}
