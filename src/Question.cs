/*
 * Holds one question's numbers and its answer, with no logic of its own.
 */
using System.Collections.Generic;

namespace FlashAnzanKyogi
{
    public class Question
    {
        public List<int> Numbers = new List<int>(); // 読まれる数字（口数分、残りは0）
        public int Answer = 0; // 答え
    }
}
