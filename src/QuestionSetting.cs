/*
 * Plain holder for one question configuration, kept in public fields with defaults from their
 * initializers, plus TimeString to format the time for display.
 */
using System;

namespace FlashAnzanKyogi
{
   public class QuestionSetting
    {
        public enum AnswerFormats { None=0, OneAtATime, Collect};
        /// <summary>
        /// Numbering starts at 1, so each member's value equals the number in its name (_3 is 3).
        /// </summary>
        public enum DigitTypes { _1 = 1, _2, _3 };
        public enum Fonts { Soroban = 1, Gothic };
        public enum TextAlgments { Center = 1, Left };

        public string level = "20級"; // 级别
        public QuestionSetting.AnswerFormats AnswerFormat; // 回答方式全部一起回答或者一题一题回答
        public DigitTypes DigitType = DigitTypes._1; // 位数
        public string DigitLabel = "";
        public int Number = 10;
        public decimal Time = 2; // 时间
        public int NumberOfQuestions = 1; // 数量
        public TextAlgments TextAlgnment = TextAlgments.Center; // 文字位置
        public Fonts Font = Fonts.Soroban; // 字体
           

        public string TimeString
        {
            // The 0.## format drops trailing zeros: Time 2 shows "2" and 1.50 shows "1.5".
            get { return String.Format("{0:0.##}", Time); }
        }
    }
}
