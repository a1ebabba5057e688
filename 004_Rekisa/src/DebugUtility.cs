/*
 * Appends the command-line arguments as one line to CmdLine.txt in the user directory, each
 * wrapped in double quotes and followed by a space.
 */
using RekisaLib.Utility;
using System.IO;
using System.Text;

namespace Rekisa
{
	/// <summary>
	/// Debug utilities.
	/// </summary>
	public class DebugUtility
	{
		public static void SaveCmdLine( string[] args )
		{
			string path = Path.Combine( AppUtility.GetUserDirPath(), "CmdLine.txt" );
			// Passing true opens the file for appending, so each call adds a line and keeps the
			// earlier ones.
			using( StreamWriter sw = new StreamWriter(path, true) )
			{
				StringBuilder buf = new StringBuilder();
				for( int i=0; i<args.Length; i++ )
				{
					buf.Append("\"");
					buf.Append(args[i]);
					buf.Append("\" ");
				}
				sw.WriteLine( buf.ToString() );
			}
		}
	}
}
