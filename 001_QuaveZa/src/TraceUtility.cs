/*
 * Writes the time elapsed since a caller-held timestamp to debug output, and appends a timestamped
 * line to a trace file named after the process.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using QuaveZa.IO;

namespace QuaveZa
{
    public static class TraceUtility
    {
        public static void TraceTimeSpan(string title, ref DateTime before)
        {
            DateTime now = DateTime.Now;
            TimeSpan time = now - before;
            Debug.WriteLine(string.Format("{0}:{1}", title, time));
            // Updating before makes consecutive calls report successive intervals: calls at 0.0s,
            // 0.4s and 1.0s log 0.4s, then 0.6s.
            before = now;
        }

        public static void FileTrace(string name)
        {
            // The lock stops threads in this process from writing the file at once; each call
            // reopens it in append mode as UTF-16.
            lock (typeof(TraceUtility))
            {
                string path = FileTracePath;

                string dirName = Path.GetDirectoryName(path);
                IOUtility.SetExistDirectory(dirName);

                using (StreamWriter sw = new StreamWriter(path, true, Encoding.Unicode))
                {
                    sw.WriteLine(string.Format("{0}:{1}", DateTime.Now, name));
                }
            }
        }

        public static string FileTracePath
        {
            get
            {
                // The process id picks the file under the trace entry of PathOp.UserDirectory.
                return (string)PathOp.UserDirectory["trace"][Process.GetCurrentProcess().Id.ToString()];
            }
        }
    }
}
