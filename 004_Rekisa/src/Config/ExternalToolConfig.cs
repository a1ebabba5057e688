/*
 * Holds the list of external tools with their launch arguments and an encoding setting for
 * Subversion logs. Clone gives a copy with its own tool array, and SvnPath finds the path of the
 * entry named "Subversion".
 */
using System.Windows.Forms;
using RekisaLib.Utility;
using Rekisa.Forms;
namespace Rekisa.Config
{
	public class ExternalToolConfig
	{
		public struct ToolItem
		{
			public string Name;
			public string Path;
			public bool Visible;
			public string Args;

			public ToolItem(string name, string path, string args, bool visible)
			{
				this.Name = name;
				this.Path = path;
				this.Args = args;
				this.Visible = visible;
			}
		}
		public ToolItem[] ToolList;
		public string SvnLogEncoding;
		public ExternalToolConfig()
		{
			ToolList = new ToolItem[]{
				new ToolItem("エディタで開く(&E)", @"%SystemRoot%\system32\notepad.exe", @"""$(PATH)""", true),
				new ToolItem("Subversion", "svn", "", false),
				};
			SvnLogEncoding = "";
		}
		public ExternalToolConfig Clone()
		{
			ExternalToolConfig newObj = new ExternalToolConfig();
			newObj.ToolList = (ToolItem[])ToolList.Clone();
			newObj.SvnLogEncoding = SvnLogEncoding;
			return newObj;
		}

		public string SvnPath
		{
			get
			{
				// Returns the path of the first entry whose Name is exactly "Subversion", or null
				// when there is none.
				foreach(ToolItem t in ToolList)
				{
					if(t.Name == "Subversion")
						return t.Path;
				}
				return null;
			}
		}
	}

}
