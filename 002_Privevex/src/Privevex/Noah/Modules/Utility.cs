/*
 * Checks whether one timestamp falls on the same calendar day as another, ignoring the time of
 * day.
 */
using System;

namespace Privevex.Noah.Modules
{
    internal static class Utility
    {
        /// <summary>
        /// 指定日付が特定の日の値であるかを判定する。ただし、時分秒は無視とする
        /// </summary>
        /// <param name="dt1">比較日付１</param>
        /// <param name="dt2">比較日付２</param>
        /// <returns>特定日付と等しい場合は True</returns>
        public static bool IfDate(DateTime dt1, DateTime dt2)
        {
            if (dt1 >= dt2.Date)
            {
                // The upper bound is exclusive, so midnight at the start of the next day counts as
                // a different day and returns false.
                return dt1 < dt2.Date.AddDays(1);
            }
            return false;
        }
    }
}
