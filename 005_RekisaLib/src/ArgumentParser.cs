/*
 * Turns a command line into an OpenInfo that lists the files to open and how to open them, and
 * also sets the window placement. Arguments are read left to right, and options set state that
 * applies to the file arguments after them. The encoding list, the filter names and a one-shot
 * title are captured into each ItemGroup when it is created. A -Sort option closes the pending
 * items into a SortGroup with the sort type in force until then. The constructor closes the last
 * pending items, so OpenInfo is complete once construction returns, and any unknown option or bad
 * value throws an Exception with a message for the user.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using RekisaLib.Text;
using RekisaLib.Utility;
using QuaveZa.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QuaveZa;

namespace RekisaLib
{
    public class ArgumentParser
    {
        #region 値

        /// <summary>
        /// These are sentinels for window position and size. They sit at the bottom of the int
        /// range, which parsed coordinates can never reach because ParsePoint accepts digits only.
        /// Only X carries the sentinel, and Y is then 0.
        /// </summary>
        public const int Value_NoConfig = Int32.MinValue;
        public const int Value_LastExit = Int32.MinValue + 1;
        public const int Value_Auto = Int32.MinValue + 2;

        /// <summary>
        /// Holds the files collected since the last -Sort. They move into sortGroups as one
        /// SortGroup when the next -Sort appears or when the constructor finishes.
        /// </summary>
        private List<OpenInfo.SortGroup> sortGroups = new List<OpenInfo.SortGroup>();
        private List<OpenInfo.ItemGroup> itemGroups = new List<OpenInfo.ItemGroup>();
        private OpenInfo.SortType sortType;
        /// <summary>
        /// Encoding names handed to each file argument that follows. -Encoding replaces them for
        /// later files only.
        /// </summary>
        private String[] encodingList;
        private int viewCount;
        private string activeFileId;
        private TextPos caretPos;
        private string inputFilterName;
        private string compareFilterName;
        /// <summary>
        /// Applies to the next file argument only and is cleared once that file is added.
        /// </summary>
        private string nextTitle;
        private InputFilter[] filterList;
        public Point windowPosition;
        public Size windowSize;

        #endregion

        public ArgumentParser(String[] args, String encodingList, String inputFilterName, String compareFilterName, InputFilter[] filterList)
        {
            viewCount = 0;
            this.inputFilterName = inputFilterName;
            this.compareFilterName = compareFilterName;
            this.filterList = filterList;

            this.encodingList = AppUtility.String_to_EncodingNameList(encodingList);
            this.sortType = OpenInfo.SortType.None;
            this.activeFileId = "";
            this.caretPos = new TextPos(0, 0);
            // Both fields keep Value_NoConfig unless -WindowPosition or -WindowSize appears.
            // Callers read these public fields directly, since OpenInfo does not carry them.
            this.windowPosition = new Point(Value_NoConfig, 0);
            this.windowSize = new Size(Value_NoConfig, 0);


            for (int i = 0; i < args.Length; i++)
            {
                ParseArg(args[i]);
            }
            // Closes the files given after the last -Sort, or all files if there was no -Sort,
            // into a final SortGroup. With no file arguments, no group is added.
            AddSortGroup();
        }

        public OpenInfo OpenInfo
        {
            get
            {
                // Each read builds a new OpenInfo from the current fields, and Groups is a fresh
                // array copied from the list.
                return new OpenInfo
                {
                    ActiveFileId = activeFileId,
                    Groups = this.sortGroups.ToArray(),
                    ViewCount = viewCount,
                    CaretPos = this.caretPos,
                };
            }
        }

        private void ParseArg(String arg)
        {
            ParseArg(arg, false);
        }

        /// <summary>
        /// inClipboard is true for lines read from the clipboard, so a nested -IncludeClipboard is
        /// refused instead of recursing.
        /// </summary>
        private void ParseArg(String arg, bool inClipboard)
        {
            if (arg == "-IncludeClipboard")
            {
                if (inClipboard)
                {
                    throw new Exception("クリップボード内引数で-IncludeClipboardを指定することはできません。");
                }
                // Line endings are turned into \n before splitting, so CRLF, CR and LF text all
                // give one entry per line. If the clipboard holds no text or reading fails, the
                // exception is swallowed, text stays null and the option has no effect.
                var text = default(String[]);
                try
                {
                    IDataObject dataObject = Clipboard.GetDataObject();
                    String str = (String)dataObject.GetData(typeof(String));
                    str = str.Replace("\r\n", "\n");
                    str = str.Replace("\r", "\n");
                    text = str.Split('\n');
                }
                catch
                {
                }
                if (text != null)
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        // Empty lines, including one left by a trailing newline, are skipped.
                        // Every other line is parsed as one whole argument, so a line with spaces
                        // becomes a single file name.
                        if (text[i].Length != 0)
                        {
                            ParseArg(text[i], true);
                        }
                    }
                    return;
                }
            }
            else
            {
                if (arg.StartsWith("-Sort="))
                {
                    SetSortType(arg.Substring(6));
                    return;
                }
                if (arg.StartsWith("-Encoding="))
                {
                    this.encodingList = AppUtility.String_to_EncodingNameList(arg.Substring(10));
                    return;
                }

                if (arg.StartsWith("-ActiveFile="))
                {
                    this.activeFileId = FullPath(arg.Substring(12));
                    return;
                }
                // -X and -Y take zero-based values, while -X+1 and -Y+1 take one-based values and
                // subtract one, so -Y+1=10 sets Line to 9. The -X= test cannot catch -X+1= because
                // their third characters differ. A non-numeric value lets Convert's exception pass
                // out unchanged.
                if (arg.StartsWith("-X="))
                {
                    caretPos.Column = Convert.ToInt32(arg.Substring(3));
                    return;
                }
                if (arg.StartsWith("-Y="))
                {
                    caretPos.Line = Convert.ToInt32(arg.Substring(3));
                    return;
                }
                if (arg.StartsWith("-X+1="))
                {
                    caretPos.Column = Convert.ToInt32(arg.Substring(5)) - 1;
                    return;
                }
                if (arg.StartsWith("-Y+1="))
                {
                    caretPos.Line = Convert.ToInt32(arg.Substring(5)) - 1;
                    return;
                }
                if (arg.StartsWith("-WindowPosition="))
                {
                    this.windowPosition = ParsePoint("WindowPosition", arg.Substring("-WindowPosition=".Length));
                    return;
                }
                if (arg.StartsWith("-WindowSize="))
                {
                    this.windowSize = new Size(ParsePoint("WindowSize", arg.Substring("-WindowSize=".Length)));
                    return;
                }
                if (arg.StartsWith("-ViewCount="))
                {
                    SetViewCount(arg.Substring(11));
                    return;
                }
                if (arg.StartsWith("-InputFilter="))
                {
                    this.inputFilterName = FindInputFilter(arg.Substring(13));
                    return;
                }
                if (arg.StartsWith("-CompareFilter="))
                {
                    this.compareFilterName = FindInputFilter(arg.Substring("-CompareFilter=".Length));
                    return;
                }
                if (arg.StartsWith("-Title="))
                {
                    this.nextTitle = arg.Substring(7);
                    return;
                }

                // This test runs after every known option, so any other argument starting with -
                // is rejected rather than taken as a file name.
                if (arg.StartsWith("-"))
                {
                    throw new Exception("未知のオプション \"" + arg + "\" が指定されました。");
                }

                // Any other argument is a file. It captures the encoding list, filters and title
                // in force at this point, which is why options only affect files given after them.
                itemGroups.Add(new OpenInfo.ItemGroup(FullPath(arg), encodingList, inputFilterName, compareFilterName, nextTitle));
                nextTitle = null;

            }
        }

        /// <summary>
        /// A file is taken relative to the current folder, which is the folder of this command line;
        /// a Subversion item stays as it is.
        /// </summary>
        private static String FullPath(String arg)
        {
            // Path.Combine returns arg unchanged when it is already rooted, so absolute paths pass
            // through as given.
            return arg.StartsWith("Subversion:") ? arg : System.IO.Path.Combine(Environment.CurrentDirectory, arg);
        }

        private String FindInputFilter(String filterName)
        {
            if (InputFilter.FindFilter(filterList, filterName) == null)
            {
                throw new Exception("入力フィルタ \"" + filterName + "\" は存在しません。");
            }
            return filterName;
        }

        private void SetSortType(String str)
        {
            // Files already collected are closed into a group with the previous sort type before
            // the new type is stored. So -Sort=A f1 -Sort=B f2 puts f1 under A and f2 under B.
            OpenInfo.SortType newSortType = String_to_SortType(str);

            if (itemGroups.Count != 0)
            {
                AddSortGroup();
            }

            if (newSortType == OpenInfo.SortType.Unknown)
            {
                throw new Exception("未知のソート方法 \"" + str + "\" が指定されました。");
            }

            this.sortType = newSortType;
        }

        private void AddSortGroup()
        {
            if (itemGroups.Count != 0)
            {
                sortGroups.Add(new OpenInfo.SortGroup(itemGroups.ToArray(), sortType));
                itemGroups.Clear();
            }
        }

        private void SetViewCount(String str)
        {
            int num;
            try
            {
                num = Convert.ToInt32(str);
            }
            catch (Exception)
            {
                throw new Exception("-ViewCountに指定された値が不正です。");
            }
            // Accepts 1 to 64. Without -ViewCount the field stays 0.
            if ((num <= 0) || (64 < num))
            {
                throw new Exception("-ViewCountには1～64までの値を設定する必要があります。");
            }
            this.viewCount = num;
        }

        private static OpenInfo.SortType String_to_SortType(String type)
        {
            // Compares the name of each enum value from First to Last using exact, case-sensitive
            // equality. No match gives Unknown.
            for (var sortType = OpenInfo.SortType.First; sortType <= OpenInfo.SortType.Last; sortType++)
            {
                if (type == sortType.ToString())
                {
                    return sortType;
                }
            }
            return OpenInfo.SortType.Unknown;
        }

        /// <summary>
        /// Accepts Auto, LastExit, or "(x,y)" with digits only and no spaces; for example
        /// "(100,200)" gives Point(100, 200). A number too large for int makes Convert throw, which
        /// is caught so the same error as a malformed value is raised.
        /// </summary>
        private static Point ParsePoint(String name, String str)
        {
            if (str == "Auto")
            {
                return new Point(Value_Auto, 0);
            }
            if (str == "LastExit")
            {
                return new Point(Value_LastExit, 0);
            }
            Regex regex = new Regex(@"^\(([0-9]+),([0-9]+)\)$");
            Match match = regex.Match(str);
            if (match.Success)
            {
                Point result = new Point(0, 0);
                try
                {
                    result.X = Convert.ToInt32(match.Groups[1].ToString());
                    result.Y = Convert.ToInt32(match.Groups[2].ToString());
                    return result;
                }
                catch (Exception) { }
            }
            throw new Exception(name + " に指定された値が不正です。");
        }
    }
}
