/*
 * Collects string helpers for file system paths: validating, comparing, normalizing, converting
 * between absolute and relative forms and splitting into names, plus date-based names and assembly
 * and command lookups. Comparisons go through Normalize, which makes a path full and lowercases
 * it. It then hands the path to ExpandRelative, which turns separators into '/' and folds '.',
 * empty and '..' segments. ToAbsolete and ToRelative give their result the separator style of one
 * of their inputs through RevertPathSeparator.
 */
namespace QuaveZa.IO
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;
    using System.Text;

    public static class PathUtility
    {
        [SuppressMessage("Microsoft.Design", "CA1065")]
        [Obsolete("PathOp.MainModule")]
        public static string ExePath
        {
            get
            {
                return PathOp.MainModule;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1065")]
        [Obsolete("PathOp.ApplicationDirectory")]
        public static string AppDirPath
        {
            get
            {
                return PathOp.ApplicationDirectory;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1065")]
        [Obsolete("PathOp.UserDirectory")]
        public static string UserDirPath
        {
            get
            {
                return PathOp.UserDirectory;
            }
        }

        /// <summary>
        /// Returns false on any character from Path.GetInvalidPathChars, and otherwise true only
        /// for rooted paths, so a relative path such as "a\\b" is not valid here.
        /// </summary>
        public static bool IsValidPath(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            char[] chars = Path.GetInvalidPathChars();
            foreach (char chr in value)
            {
                if (Array.IndexOf(chars, chr) != -1)
                {
                    return false;
                }
            }

            return Path.IsPathRooted(value);
        }

        public static bool IsEqualPath(string l, string r)
        {
            // Ignores case, separator style and redundant segments through Normalize, so
            // "C:\\A\\.\\b" and "c:/a/b" compare equal.
            return Normalize(Path.GetFullPath(l)) == Normalize(Path.GetFullPath(r));
        }

        /// <summary>
        /// Also true when the two paths are the same. The check at parent.Length keeps "c:/ab" from
        /// counting as a child of "c:/a", because only a '/' there marks a folder boundary.
        /// </summary>
        public static bool IsChildParent(string child, string parent)
        {
            child = Normalize(child);
            parent = Normalize(parent);

            if (child.Length < parent.Length)
            {
                return false;
            }
            if (!child.StartsWith(parent))
            {
                return false;
            }
            if (child.Length == parent.Length)
            {
                return true;
            }
            return child[parent.Length] == '/';
        }

        public static string Normalize(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // A relative path is made full against the current folder.
            value = Path.GetFullPath(value);

            // Lowercasing makes the equality and prefix tests above case-insensitive, but it also
            // changes the case of the returned path.
            value = value.ToLower();

            return ExpandRelative(value);
        }

        public static string ExpandRelative(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            value = value.Replace('\\', '/');

            List<string> paths = new List<string>(value.Split('/'));
            // Segment 0 is kept even when empty, so a leading '/' or the drive part survives;
            // later empty and '.' segments are dropped, turning "a//./b" into a, b, and removing
            // any trailing '/'.
            for (int index = 1; index < paths.Count; )
            {
                if (paths[index] == "." || paths[index].Length == 0)
                {
                    paths.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            for (int index = 1; index < paths.Count; )
            {
                // A '..' cancels the segment before it unless that segment is also '..' or empty.
                // Index steps back so chains fold: a, b, .., .., c becomes c, while a leading '..'
                // is kept.
                if (index != 0 && paths[index] == ".." && paths[index - 1] != ".." && paths[index - 1].Length != 0)
                {
                    paths.RemoveRange(index - 1, 2);
                    index--;
                }
                else
                {
                    index++;
                }
            }

            StringBuilder sb = new StringBuilder();
            for (int index = 0; index < paths.Count; index++)
            {
                if (index != 0)
                {
                    sb.Append("/");
                }

                sb.Append(paths[index]);
            }

            return sb.ToString();
        }

        public static bool IsNet(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            if (value.StartsWith("http://"))
            {
                return true;
            }
            if (value.StartsWith("https://"))
            {
                return true;
            }
            if (value.StartsWith("ftp://"))
            {
                return true;
            }
            if (value.StartsWith("mailto://"))
            {
                return true;
            }

            return false;
        }

        public static string ToAbsolete(string baseDir, string relativePath)
        {
            // A rooted input comes back unchanged. Otherwise each leading "../" drops one folder
            // from baseDir: base "c:\\a\\b" with "..\\x" gives "c:\\a\\x", written with
            // backslashes because relativePath used them.
            if (Path.IsPathRooted(relativePath))
            {
                return relativePath;
            }

            string path = ExpandRelative(relativePath);
            if(path.StartsWith("../")){
                do
                {
                    path = path.Substring(3);
                    baseDir = Path.GetDirectoryName(baseDir);
                }while(path.StartsWith("../"));
            }else if(path.StartsWith("./")){
                path = path.Substring(2);
            }

            return RevertPathSeparator(Path.Combine(baseDir, path), relativePath);
        }

        public static string ToRelative(string baseDir, string absoletePath)
        {
            string baseDirSrc = baseDir;

            baseDir = ExpandRelative(baseDir);
            absoletePath = ExpandRelative(absoletePath);

            string[] basePaths = baseDir.Split('/');
            string[] absPaths = absoletePath.Split('/');

            // The shared prefix is compared case-insensitively and capped one short of absPaths'
            // length, so at least the last name of absoletePath is written.
            int calcedLength = Math.Min(basePaths.Length, absPaths.Length - 1);
            int calcedCount = 0;
            for (; calcedCount < calcedLength && basePaths[calcedCount].ToLower()==absPaths[calcedCount].ToLower(); calcedCount++)
            {
            }

            StringBuilder sb = new StringBuilder();
            // Base "c:/a/b" and path "c:/a/c/d" share two segments, so one "../" stands for b,
            // then "c/d" follows, giving "../c/d". When the whole base matches, "./" comes before
            // the rest instead.
            if(basePaths.Length == calcedCount){
                sb.Append("./");
            }else{
                for(int index = calcedCount;index<basePaths.Length;index++){
                    sb.Append("../");
                }
            }

            for (int index = calcedCount; index < absPaths.Length; index++)
            {
                if (index != calcedCount)
                {
                    sb.Append("/");
                }

                sb.Append(absPaths[index]);
            }

            return RevertPathSeparator(sb.ToString(), baseDirSrc);
        }

        public static string RevertPathSeparator(string value, string separatorType)
        {
            // A backslash anywhere in separatorType takes precedence over '/'; a sample with
            // neither leaves value untouched.
            if (separatorType.IndexOf('\\') != -1)
            {
                return value.Replace('/', '\\');
            }
            else if (separatorType.IndexOf('/') != -1)
            {
                return value.Replace('\\', '/');
            }
            else
            {
                return value;
            }
        }

        public static string GetCommonRoot(string path1, string path2)
        {
            if(path1 == null){
                throw new ArgumentNullException("path1");
            }
            if(path2 == null){
                throw new ArgumentNullException("path2");
            }

            // Shortens the longer path by one folder at a time until both name the same place:
            // "c:\\a\\b\\c" and "c:\\a\\d" meet at "c:\\a". The result is empty once either path
            // is emptied, as when GetDirectoryName gives null at a root.
            while (path1.Length != 0 && path2.Length != 0)
            {
                if (IsEqualPath(path1, path2))
                {
                    return path1;
                }
                if (path1.Length > path2.Length)
                {
                    path1 = Path.GetDirectoryName(path1) ?? string.Empty;
                }
                else
                {
                    path2 = Path.GetDirectoryName(path2) ?? string.Empty;
                }
            }

            return string.Empty;
        }

        public static string[] SplitToNames(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            List<string> names = new List<string>();
            while (input.Length != 0)
            {
                // Takes off the last name again and again; when GetDirectoryName returns null, the
                // remaining root is added whole. "c:\\a\\b" collects b, a, c:\\, and reversing
                // gives c:\\, a, b.
                string name = Path.GetFileName(input);
                string dir = Path.GetDirectoryName(input);

                if (dir == null)
                {
                    names.Add(input);
                    break;
                }

                names.Add(name);
                input = dir;
            }

            names.Reverse();
            // Removes trailing empty names, as from a path ending in a separator.
            while (names.Count != 0 && names[names.Count - 1].Length == 0)
            {
                names.RemoveAt(names.Count - 1);
            }

            return names.ToArray();
        }

        /// <summary>
        /// The date parts are joined by the separators in the format string rather than '/' and
        /// ':', which Windows file names do not allow; the millisecond follows as four digits, so
        /// 12 ms gives _0012.
        /// </summary>
        public static string ToFileName(DateTime value)
        {
            // NOTE ＸＰが全角文字を表示できないので外付け文字を使用
            return string.Format("{0:yyyy／MM／dd_HH：mm：ss}_{1:0000}", value, value.Millisecond);
        }

        public static string ToFilePathFromDate(DateTime value)
        {
            // Builds a three-level folder path of year, month and day, joined by backslashes.
            return string.Format(@"{0:yyyy}\{0:yyyy／MM}\{0:yyyy／MM／dd}", value);
        }

        public static string ToFileNameAscii(DateTime value)
        {
            return string.Format("{0:yyyy_MM_dd}", value);
        }

        public static string GetTypeDirPath(Type type)
        {
            return GetAssemblyDirPath(type.Assembly);
        }

        public static string GetAssemblyDirPath(Assembly asm)
        {
            string codeBase = asm.CodeBase;
            const string Prefix = "file:///";

            if (codeBase.StartsWith(Prefix))
            {
                return Path.GetDirectoryName(codeBase.Substring(Prefix.Length));
            }

            return PathOp.ApplicationDirectory;
        }

        public static string CmdToFullPath(string cmd)
        {
            if (cmd == null)
            {
                throw new ArgumentNullException("cmd");
            }

            // Tries each non-empty ';'-separated PATH entry in order and returns the first
            // existing file named cmd, or null; no extension is added, so cmd must include any
            // that is needed.
            string pathEnv = Environment.GetEnvironmentVariable("PATH");
            foreach (string pathDir in pathEnv.Split(';'))
            {
                if (pathDir == string.Empty)
                {
                    continue;
                }

                string cmdPath = Path.Combine(pathDir, cmd);
                if(File.Exists(cmdPath))
                {
                    return cmdPath;
                }
            }

            return null;
        }
    }
}
