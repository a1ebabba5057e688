/*
 * Gives a name a lock shared by processes on this machine, through a byte-range lock on the first
 * byte of a file in the temp folder. TryLock is the single attempt. Lock and the timed TryLock
 * poll it every 10 ms. Unlock releases the byte and closes the file. A static set records the
 * names held in this process and is guarded by a lock on that set, so two instances with the same
 * name in one process exclude each other even though the operating system would not. IsLocked only
 * tells whether this instance holds the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace QuaveZa.Framework.AppServer
{
    /// <summary>
    /// A named lock across the processes of this machine that remembers whether it holds it.
    /// It is a lock on a file in the temp folder, so any thread may release it.
    /// </summary>
    public class MutexEx
    {
        /// <summary>Names held in this process; a second lock on the same file here would not conflict.</summary>
        static readonly HashSet<string> heldNames = new HashSet<string>();

        readonly string name;
        readonly string path;
        FileStream stream;

        public MutexEx(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.name = name;
            // Invalid file-name characters become underscores, so names such as "a:b" and "a_b"
            // map to the same lock file and the same lock.
            string fileName = name;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            this.path = Path.Combine(Path.GetTempPath(), fileName + ".lock");
        }

        public bool IsLocked
        {
            get { return this.stream != null; }
        }

        public void Lock()
        {
            while (!this.TryLock())
            {
                Thread.Sleep(10);
            }
        }

        public bool TryLock(TimeSpan timeout)
        {
            // A zero or negative timeout still makes one attempt before giving up.
            DateTime limit = DateTime.UtcNow + timeout;
            while (!this.TryLock())
            {
                if (limit <= DateTime.UtcNow)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        public bool TryLock()
        {
            lock (heldNames)
            {
                // Re-locking an instance that already holds the lock succeeds without counting, so
                // one Unlock releases it.
                if (this.stream != null)
                {
                    return true;
                }
                // Another instance in this process holds this name.
                if (heldNames.Contains(this.name))
                {
                    return false;
                }

                FileStream file = null;
                try
                {
                    // The sharing flags let any number of holders open the file. Contention shows
                    // up only at Lock, which throws IOException when another process holds the
                    // byte.
                    file = new FileStream(this.path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
                    file.Lock(0, 1);
                }
                catch (IOException)
                {
                    if (file != null)
                    {
                        file.Dispose();
                    }
                    return false;
                }
                // The stream is stored and the name recorded only after the byte lock succeeds, so
                // a failed attempt leaves no state behind.
                this.stream = file;
                heldNames.Add(this.name);
                return true;
            }
        }

        public void Unlock()
        {
            lock (heldNames)
            {
                if (this.stream == null)
                {
                    // Calling Unlock on an instance that holds nothing throws
                    // InvalidOperationException.
                    throw new InvalidOperationException();
                }
                this.stream.Unlock(0, 1);
                this.stream.Dispose();
                this.stream = null;
                heldNames.Remove(this.name);
            }
        }
    }
}
