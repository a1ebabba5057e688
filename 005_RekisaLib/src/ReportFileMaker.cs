/*
 * Writes a plain-text report of the differences across a run of consecutive texts held by a
 * DataManager. Each differing group between two neighbouring texts becomes one line range per
 * text: the group's ranges are carried through the other pairwise diffs and widened by the padding
 * line count. Blocks whose ranges overlap in any text are merged. Each remaining block is written
 * as a header followed by the lines of every text. ItemRange selects the texts, and every index
 * below is relative to its start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuaveZa;

namespace RekisaLib
{
    public class ReportFileMaker
    {
        private DataManager DataManager;
        private IntRange ItemRange;

        public ReportFileMaker(DataManager dataManager, IntRange itemRange)
        {
            this.DataManager = dataManager;
            this.ItemRange = itemRange;
        }

        public void SaveFCTypeReport(TextWriter writer, FCTypeReportConfig config)
        {
            // Stops before anything is written if the selected texts and diffs could not be made
            // ready.
            if (!DataManager.TemporaryReady(ItemRange.Index, ItemRange.Length))
            {
                throw new Exception("データの読み込み中にエラーが発生した為、データの保存を中止しました。");
            }

            List<IntRange[]> list = new List<IntRange[]>();

            // Diff item compIndex compares text compIndex on the left with text compIndex + 1 on
            // the right, so n texts give n - 1 comparisons.
            for (int compIndex = 0; compIndex < ItemRange.Length - 1; compIndex++)
            {
                Diff.TextDiff diffItem = GetDiffItem(compIndex);
                Diff.TextDiff.IGetHalfInfo left = diffItem.LeftInfo;
                for (int diffIndex = 0; diffIndex < diffItem.line.Count; diffIndex++)
                {
                    // A group's range runs from its first differing line up to the start of the
                    // next group.
                    IntRange linesLeft = IntRange.FromBeginEnd(left.ToDiffLine(diffIndex), left.ToLine(diffIndex + 1));
                    if (diffItem.line.IsNonDiffGroup(diffIndex))
                    {
                        continue;
                    }

                    IntRange linesRight = IntRange.FromBeginEnd(diffItem.RightInfo.ToDiffLine(diffIndex), diffItem.RightInfo.ToLine(diffIndex + 1));
                    list.Add(ExpandRanges(MakeRanges(compIndex, linesLeft, linesRight), config.PaddingLineCount));
                }
            }

            // Merging is repeated with each text as the sort key. Joining two blocks that overlap
            // in one text can make the result overlap another block in a different text.
            for (int sortIndex = 0; sortIndex < ItemRange.Length; sortIndex++)
            {
                MergeRangesList(list, sortIndex);
            }

            IntRange[][] array = list.ToArray();

            for (int i = 0; i < array.Length; i++)
            {
                Write(writer, config, array[i]);
            }
        }

        private void Write(TextWriter writer, FCTypeReportConfig config, IntRange[] ranges)
        {
            for (int textIndex = 0; textIndex < ranges.Length; textIndex++)
            {
                Text.TextItem info = GetTextItem(textIndex);
                // The header gives the title and the zero-based first line of the range. An empty
                // range writes only its header.
                writer.WriteLine("**** " + info.Title + ":" + ranges[textIndex].Index.ToString());
                for (int i = ranges[textIndex].Index; i < ranges[textIndex].End; i++)
                {
                    writer.WriteLine(info.Text[i]);
                }
            }
            writer.WriteLine("****");
            writer.WriteLine("");
        }

        /// <summary>
        /// Starting from the ranges of the diff group in texts index and index + 1, carries them
        /// to the texts further left and right through each pairwise diff.
        /// </summary>
        private IntRange[] MakeRanges(int index, IntRange lineRange, IntRange rightLineRange)
        {
            IntRange[] array = new IntRange[ItemRange.Length];

            array[index] = lineRange;
            array[index + 1] = rightLineRange;

            // Walks left from the pair, mapping both bounds of each range through the diff between
            // that text and its left neighbour. The second loop does the same towards the right.
            for (int compIndex = index; compIndex > 0; compIndex--)
            {
                array[compIndex - 1] = IntRange.FromBeginEnd(
                    GetDiffItem(compIndex - 1).RightToLeft(array[compIndex].Index),
                    GetDiffItem(compIndex - 1).RightToLeft(array[compIndex].End));
            }
            for (int compIndex = index + 2; compIndex < ItemRange.Length; compIndex++)
            {
                array[compIndex] = IntRange.FromBeginEnd(
                    GetDiffItem(compIndex - 1).LeftToRight(array[compIndex - 1].Index),
                    GetDiffItem(compIndex - 1).LeftToRight(array[compIndex - 1].End));
            }

            return array;
        }

        private IntRange[] ExpandRanges(IntRange[] array, int expand)
        {
            for (int textIndex = 0; textIndex < ItemRange.Length; textIndex++)
            {
                Text.TextItem item = GetTextItem(textIndex);
                // Widens each range by expand on both sides and clamps it to 0..LineCount. With
                // expand 3 in a 100-line text, 5..8 becomes 2..11 and 1..2 becomes 0..5.
                array[textIndex] = IntRange.FromBeginEnd(Math.Max(array[textIndex].Index - expand, 0), Math.Min(array[textIndex].End + expand, item.LineCount));
            }

            return array;
        }
        
        /// <summary>
        /// Overwrites each entry of array1 with the smallest range covering both inputs for that
        /// text, then returns array1.
        /// </summary>
        private static IntRange[] MergeRanges(IntRange[] array1, IntRange[] array2)
        {
            for (int textIndex = 0; textIndex < array1.Length; textIndex++)
            {
                array1[textIndex] = IntRange.FromBeginEnd(Math.Min(array1[textIndex].Index, array2[textIndex].Index), Math.Max(array1[textIndex].End, array2[textIndex].End));
            }

            return array1;
        }

        private static void MergeRangesList(List<IntRange[]> list, int sortIndex)
        {
            if (list.Count == 0)
            {
                return;
            }
            list.Sort(new CompRanges(sortIndex));
            IntRange[][] array = list.ToArray();
            IntRange[] lastRange = array[0];
            list.Clear();

            for (int i = 1; i < array.Length; i++)
            {
                IntRange[] nextRange = array[i];
                // Ranges that only touch are not joined: 2..5 followed by 5..9 stay two blocks,
                // while 2..6 and 5..9 become 2..9. The list is sorted in place and then refilled
                // with the merged blocks.
                if (lastRange[sortIndex].End <= nextRange[sortIndex].Index)
                {
                    list.Add(lastRange);
                    lastRange = nextRange;
                }
                else
                {
                    lastRange = MergeRanges(lastRange, nextRange);
                }
            }
            list.Add(lastRange);
        }

        private Diff.TextDiff GetDiffItem(int index)
        {
            return DataManager.GetDiffItem(ItemRange.Index + index);
        }

        private Text.TextItem GetTextItem(int index)
        {
            return DataManager.GetTextItem(ItemRange.Index + index);
        }

        /// <summary>
        /// Of these settings, only PaddingLineCount is read in this class.
        /// </summary>
        public class FCTypeReportConfig
        {
            public bool RowLayout;
            public int PaddingLineCount;
            public int RowSeparator;
            public String GroupTitle;
            public String GroupEnd;
        }

        private class CompRanges : IComparer<IntRange[]>
        {
            private int index;

            public CompRanges(int index)
            {
                this.index = index;
            }

            #region IComparer<IntRange[]> メンバ

            /// <summary>
            /// Orders blocks by their range in one chosen text, using IntRange's own comparison.
            /// </summary>
            public int Compare(IntRange[] x, IntRange[] y)
            {
                return x[index].CompareTo(y[index]);
            }
            #endregion
        }
    }
}
