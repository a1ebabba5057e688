/*
 * Axis factory for values counted as days since 0001-01-01. It converts a value range into
 * DateTimes and emits marks on day, month and year boundaries for nine levels, from every day up
 * to every thousand years. Each level is walked separately from the coarsest down to the finest
 * level the base class asks for. A mark is labelled with its year, month or day depending on
 * whether it falls on January 1st, on another 1st, or on any other day.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveZa.Forms.Chart
{
    /// <summary>
    /// Date型設定クラス
    /// </summary>
    public class AxisLayoytFactory_Date : AxisLayoutFactoryBase
    {
        #region 定数
        /// <summary>
        /// 西暦の表示可能ラベル
        /// </summary>
        const int LevelType_Day = 0;
        /// <summary>
        /// 西暦の表示可能ラベル
        /// </summary>
        const int LevelType_Month = 1;
        /// <summary>
        /// 西暦の表示可能ラベル
        /// </summary>
        const int LevelType_Year = 2;
        /// <summary>
        /// 月の最小日数(2月)
        /// </summary>
        const int MinDayOfMonth = 28;
        /// <summary>
        /// 年の最小日数(平年)
        /// </summary>
        const int MinDayOfYear = 365;
        #endregion

        #region レベルのstatic構築
        /// <summary>
        /// Ordered from finest to coarsest, and a mark's Level is its index here. MinDistance is
        /// the shortest real spacing in days, using a 28-day month and a 365-day year.
        /// </summary>
        static readonly ScaleMarkLevel[] levels =
            new ScaleMarkLevel[]
            {
                Level_Day(1),
                Level_Day(9),

                Level_Month(1),
                Level_Month(3),
                Level_Month(6),

                Level_Year(1),
                Level_Year(10),
                Level_Year(100),
                Level_Year(1000)
            };
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 新しいインスタンスを構築します。
        /// </summary>
        public AxisLayoytFactory_Date()
        {
        }
        #endregion


        #region オーバーライドメソッド
        /// <summary>
        /// 軸の最大の座標の文字列を取得します。
        /// </summary>
        protected override string GetMaxText()
        {
            return "0000年";
        }


        /// <summary>
        /// 座標を計算します。
        /// </summary>
        protected override ScaleMarks[] GetMarks(FloatRange range, int minLevel)
        {
            if (minLevel < 0)
                throw new ArgumentOutOfRangeException("level");

            // Values below zero are clamped because value 0 is 0001-01-01, the earliest DateTime,
            // and ToDate cannot go before it.
            range = FloatRange.FromBeginEnd(Math.Max(range.Begin, 0), Math.Max(range.End, 0));

            List<ScaleMarks> results = new List<ScaleMarks>();
            // Each level from the coarsest down to minLevel lists its marks independently. A date
            // such as January 1st therefore appears once for every level it fits.
            for (int i = levels.Length - 1; i >= minLevel; --i)
            {
                this.GetMarksAs(range, minLevel, i, results);
            }

            return results.ToArray();
        }

        /// <summary>
        /// 座標を計算します。
        /// </summary>
        private void GetMarksAs(FloatRange range, int minLevel, int level, List<ScaleMarks> results)
        {
            DateTime begin = ToDate(range.Begin);
            DateTime end = ToDate(range.End);
            ScaleMarkLevel scaleMarksLevel = levels[level];
            int step;
            switch(scaleMarksLevel.StyleLevel)
            {
                case LevelType_Day:
                    // Steps other than 1 are widened by one, so Day(9) walks in 10-day steps.
                    // Traced through GetFristDateAs and GetNextDateAs, step 10 gives marks on the
                    // 1st, 10th and 20th of each month. A candidate within 9 days of the next 1st,
                    // or past it, is replaced by that 1st.
                    step = (int)scaleMarksLevel.MinDistance;
                    if (step != 1)
                    {
                        ++step;
                    }
                    begin = GetFristDateAs(begin, step);
                    while (begin < end)
                    {
                        results.Add(ToScaleMarks(begin, minLevel, level));
                        begin = GetNextDateAs(begin, step);
                    }
                    break;
                case LevelType_Month:
                    // step is 1, 3 or 6 months. The start moves to the next 1st, then its
                    // zero-based month rounds up to a multiple of step. May (4) with step 3
                    // becomes July, and November (10) with step 6 becomes month 13, which
                    // ToDateTime turns into January of the next year. Each step divides 12, so the
                    // month passed there stays at most 13.
                    step = (int)(scaleMarksLevel.MinDistance / MinDayOfMonth);
                    if (begin.Day != 1)
                    {
                        begin = ToDateTime(begin.Year, begin.Month + 1);
                    }
                    int value = (begin.Month - 1);
                    if (value % step != 0)
                    {
                        value = value + step - value % step;
                        begin = ToDateTime(begin.Year, value + 1);
                    }
                    while (begin < end)
                    {
                        results.Add(ToScaleMarks(begin, minLevel, level));
                        // Advances step months at a time.
                        begin = begin.AddMonths(step);
                    }
                    break;
                case LevelType_Year:
                    // step is 1, 10, 100 or 1000 years. The start moves to the next January 1st,
                    // then rounds up to a multiple of step: 1987-03-05 with step 10 becomes 1988
                    // and then 1990.
                    step = (int)(scaleMarksLevel.MinDistance / MinDayOfYear);
                    if (begin.Month != 1 || begin.Day != 1)
                    {
                        begin = new DateTime(begin.Year + 1, 1, 1);
                    }
                    if (begin.Year % step != 0)
                    {
                        begin = new DateTime(begin.Year + step - begin.Year % step, 1, 1);
                    }
                    while (begin < end)
                    {
                        results.Add(ToScaleMarks(begin, minLevel, level));
                        begin = new DateTime(begin.Year + step, 1, 1);
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 表示可能なラベルを取得します。
        /// </summary>
        protected override ScaleMarkLevel[] GetLevels()
        {
            return levels;
        }
        #endregion

        #region private メソッド
        /// <summary>
        /// value を含む現在の step 単位の最初の DateTime を返します。
        /// ただし要素直下以外必要はありません。
        /// </summary>
        static DateTime GetFristDateAs(DateTime value, int step)
        {
            // Day 1 and multiples of step are already aligned. Any other day moves forward to the
            // next multiple, but not past the 1st of the following month: the 25th with step 10
            // becomes the 30th.
            int day = value.Day;
            if (day == 1 || day % step == 0)
            {
                return value;
            }

            value += TimeSpan.FromDays(step - day % step);

            return Min(value, ToDateTime(value.Year, value.Month + 1));
        }

        /// <summary>
        /// value の次の step 単位の DateTime を返します。
        /// ただし要素直下以外必要はありません。
        /// </summary>
        static DateTime GetNextDateAs(DateTime value, int step)
        {
            // From the 1st, adding step minus 1 days reaches the first multiple of step (1 + 9 =
            // 10). Other days add the full step.
            DateTime next = ToDateTime(value.Year, value.Month + 1);
            if (value.Day == 1 && step != 1)
            {
                value += TimeSpan.FromDays((double)(step - 1));
            }else{
                value += TimeSpan.FromDays((double)(step));
            }
            // When the next 1st is closer than step minus 1 days, or already passed, the result
            // snaps to it. In a 31-day month, the 20th plus 10 gives the 30th, which is 2 days
            // before the 1st, so the 1st is returned.
            if (next - value < TimeSpan.FromDays(step - 1))
            {
                return next;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// 月から月の1日を取得する。
        /// 値が 12月を超えた場合は次の年になる。
        /// </summary>
        static DateTime ToDateTime(int year, int month)
        {
            // Only month 13 rolls over into the next year; every caller here passes a month of at
            // most 13.
            if (month == 13)
            {
                ++year;
                month = 1;
            }
            return new DateTime(year, month, 1);
        }

        static DateTime Min(DateTime l, DateTime r)
        {
            return l < r ? l : r;
        }

        /// <summary>
        /// ScaleMarks化する。
        /// </summary>
        static ScaleMarks ToScaleMarks(DateTime value, int minLevel, int level)
        {
            ScaleMarks scaleMarks = new ScaleMarks();
            scaleMarks.Value = ToValue(value);
            scaleMarks.Name = ToName(value);
            scaleMarks.Level = level;

            return scaleMarks;
        }

        /// <summary>
        /// DateTime から表示文字（X年Y月Z日）
        /// </summary>
        static string ToName(DateTime value)
        {
            // January 1st is checked before the 1st-of-month case. A month-level January mark is
            // therefore labelled with its year, and a day-level mark on any 1st with its month.
            if (value.Month == 1 && value.Day == 1)
            {
                return string.Format("{0:0000}年", value.Year);
            }
            else if (value.Day == 1)
            {
                return string.Format("{0:00}月", value.Month);
            }
            else
            {
                return string.Format("{0:00}日", value.Day);
            }
        }

        /// <summary>
        /// 座標から DateTime を生成する。
        /// </summary>
        static DateTime ToDate(double value)
        {
            // Values are days since midnight of 0001-01-01, fractions included: 1.5 is January 2nd
            // at noon. ToValue is the inverse.
            return new DateTime(1, 1, 1) + TimeSpan.FromDays(value);
        }

        /// <summary>
        /// 座標を設定
        /// </summary>
        static double ToValue(DateTime value)
        {
            return (value - new DateTime(1, 1, 1)).TotalDays;
        }

        /// <summary>
        /// Leve設定 日
        /// </summary>
        static ScaleMarkLevel Level_Day(int count)
        {
            return new ScaleMarkLevel(count, LevelType_Day);
        }

        /// <summary>
        /// Leve設定　月
        /// </summary>
        static ScaleMarkLevel Level_Month(int count)
        {
            // Month and year levels store a day count. Level_Month(3) gives 84, which GetMarksAs
            // divides by 28 back into a 3-month step.
            return new ScaleMarkLevel(MinDayOfMonth * count, LevelType_Month);
        }

        /// <summary>
        /// Leve設定　年
        /// </summary>
        static ScaleMarkLevel Level_Year(int count)
        {
            return new ScaleMarkLevel(MinDayOfYear * count, LevelType_Year);
        }
        #endregion
    }

}
