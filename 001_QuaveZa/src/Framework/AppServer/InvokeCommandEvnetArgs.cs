/*
 * Serializable event data pairing a command's argument array with a working directory; the
 * arguments must be non-null, while the directory may be null.
 */
using System;

namespace QuaveZa.Framework.AppServer
{
    [Serializable]
    public class InvokeCommandEvnetArgs : EventArgs
    {
        public InvokeCommandEvnetArgs(string[] arguments, string currentDirectory)
        {
            if (arguments == null) throw new ArgumentNullException("arguments");

            this.arguments = arguments;
            this.currentDirectory = currentDirectory;
        }

        /// <summary>
        /// The directory is read when this object is built, so it is the current directory of the
        /// constructing process at that moment.
        /// </summary>
        public InvokeCommandEvnetArgs(string[] arguments)
            : this(arguments, Environment.CurrentDirectory)
        {
        }

        private readonly string[] arguments;
        private readonly string currentDirectory;

        public string[] Arguments
        {
            get { return arguments; }
        }

        public string CurrentDirectory
        {
            get { return currentDirectory; }
        }
    }
}
