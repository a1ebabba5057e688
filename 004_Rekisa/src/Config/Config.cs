/*
 * Holds the application's settings and its text search. AppConfig gathers the settings sections,
 * fills their defaults in its constructor, and is written to and read from one XML file through
 * XmlSerializer, with a named mutex held around each access. FindConfig keeps the find options
 * that FindForm edits. As a Finder, it scans a TextItem line by line forwards or backwards,
 * optionally only inside the line groups that the left and right TextDiff mark as differing, and
 * returns a hit as a one-line CaretState selection.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;

namespace Rekisa.Config
{
	using Forms;

	/// <summary>
	/// The public fields are the options saved with AppConfig and copied from FindForm's controls;
	/// regex is rebuilt from them at the start of each search.
	/// </summary>
	public class FindConfig : RekisaLib.ViewManager.Finder
	{
		/// <summary>
		/// When true, matching is case-sensitive; when false, both the regex search and the plain
		/// search ignore case.
		/// </summary>
		public bool		NoIgnoreCase;
		public bool		InDiffRange;
		/// <summary>
		/// Only chooses which not-found result FindNext and FindPrev return: FindEnded when set,
		/// BeginToEOF otherwise.
		/// </summary>
		public bool		OverFile;
		public bool		UseRegex;
		public string	Text = "";

		/// <summary>
		/// Null selects plain substring search; ReadyRegex sets it before each scan.
		/// </summary>
		private System.Text.RegularExpressions.Regex	regex;

		public FindConfig()
		{
		}

		/// <summary>
		/// Starts at the file head, or at the end of the current selection so that a match already
		/// selected is not found again. Returns NotReady while the item or either diff is not
		/// ready.
		/// </summary>
		public RekisaLib.ViewManager.FindResult FindNext( RekisaLib.Text.TextItem item, RekisaLib.Diff.TextDiff left, RekisaLib.Diff.TextDiff right, bool fromHead, out RekisaLib.Text.CaretState caret )
		{
			caret = RekisaLib.Text.CaretState.Empty;
			if( item.IsReady == false )
			{
				return RekisaLib.ViewManager.FindResult.NotReady;
			}

			// Built with no direction option, so Match returns the leftmost hit at or after the
			// start column.
			ReadyRegex( System.Text.RegularExpressions.RegexOptions.None );

			RekisaLib.Text.TextPosEx	beginPos;
			if( fromHead )
			{
				beginPos = new RekisaLib.Text.TextPosEx( 0, 0, 0 );
			}
			else
			{
				beginPos = item.CaretState.Range.End;
			}

			// Diff-range mode walks the differing regions of both diffs in order of their start
			// line; the item's lines are looked up through left's RightInfo and right's LeftInfo.
			if( InDiffRange )
			{
				// A missing diff is replaced by CreateDummyDiff for the same item, so both sides
				// go through the same loop.
				if( left == null )
				{
					left = RekisaLib.Diff.TextDiff.CreateDummyDiff( item );
				}
				if( right == null )
				{
					right = RekisaLib.Diff.TextDiff.CreateDummyDiff( item );
				}

				if( left.IsReady == false || right.IsReady == false )
				{
					return RekisaLib.ViewManager.FindResult.NotReady;
				}

				int		lgIndex = left.RightInfo.ToGroup( beginPos.Line );
				int		rgIndex = right.LeftInfo.ToGroup( beginPos.Line );

				while( beginPos.Line < item.Text.Length )
				{
					int		lGroupLine = left.line[lgIndex].rightPos + left.line[lgIndex].sameCount;
					int		rGroupLine = right.line[rgIndex].leftPos + right.line[rgIndex].sameCount;
					// The side whose region starts earlier is searched first; Max keeps a start
					// already inside the region at its own column.
					if( lGroupLine < rGroupLine )
					{
						beginPos = RekisaLib.Text.TextPosEx.Max( beginPos,
							new RekisaLib.Text.TextPosEx( lGroupLine, 0, 0 ) );

						++lgIndex;
						if( Impl_FindNext( item, beginPos, left.line[lgIndex].rightPos, out caret ) )
						{
							return RekisaLib.ViewManager.FindResult.Found;
						}
						// After a miss, scanning resumes at column 0 of the line that ended the
						// searched region.
						beginPos = new RekisaLib.Text.TextPosEx( left.line[lgIndex].rightPos, 0, 0 );
					}
					else
					{
						beginPos = RekisaLib.Text.TextPosEx.Max( beginPos,
							new RekisaLib.Text.TextPosEx( rGroupLine, 0, 0 ) );

						++rgIndex;
						if( Impl_FindNext( item, beginPos, right.line[rgIndex].leftPos, out caret ) )
						{
							return RekisaLib.ViewManager.FindResult.Found;
						}
						beginPos = new RekisaLib.Text.TextPosEx( right.line[rgIndex].leftPos, 0, 0 );
					}
				}
			}
			else
			{
				// Without the diff limit, the rest of the file up to its last line is scanned.
				if( Impl_FindNext( item, beginPos, item.Text.Length, out caret ) )
				{
					return RekisaLib.ViewManager.FindResult.Found;
				}
			}

			if( OverFile )
			{
				return RekisaLib.ViewManager.FindResult.FindEnded;
			}
			else
			{
				return RekisaLib.ViewManager.FindResult.BeginToEOF;
			}
		}

		/// <summary>
		/// Mirrors FindNext, moving backwards from the file's last position or from the start of
		/// the current selection, so the selected match itself is skipped.
		/// </summary>
		public RekisaLib.ViewManager.FindResult FindPrev( RekisaLib.Text.TextItem item, RekisaLib.Diff.TextDiff left, RekisaLib.Diff.TextDiff right, bool fromFoot, out RekisaLib.Text.CaretState caret )
		{
			caret = RekisaLib.Text.CaretState.Empty;
			if( item.IsReady == false )
			{
				return RekisaLib.ViewManager.FindResult.NotReady;
			}

			// RightToLeft makes Match return the rightmost hit, which is the one nearest the start
			// when moving backwards.
			ReadyRegex( System.Text.RegularExpressions.RegexOptions.RightToLeft );

			RekisaLib.Text.TextPosEx	beginPos;
			if( fromFoot )
			{
				beginPos = item.LastTextPos;
			}
			else
			{
				beginPos = item.CaretState.Range.Begin;
			}

			if( InDiffRange )
			{
				if( left == null )
				{
					left = RekisaLib.Diff.TextDiff.CreateDummyDiff( item );
				}
				if( right == null )
				{
					right = RekisaLib.Diff.TextDiff.CreateDummyDiff( item );
				}

				if( left.IsReady == false || right.IsReady == false )
				{
					return RekisaLib.ViewManager.FindResult.NotReady;
				}

				int		lgIndex = left.RightInfo.ToGroup( beginPos.Line );
				int		rgIndex = right.LeftInfo.ToGroup( beginPos.Line );
				// When the start line is not past the first differing line of its group, that
				// group holds nothing before the start, so the search begins with the previous
				// group.
				if( beginPos.Line <= left.line[lgIndex].rightPos + left.line[lgIndex].sameCount )
				{
					--lgIndex;
				}
				if( beginPos.Line <= right.line[rgIndex].leftPos + right.line[rgIndex].sameCount )
				{
					--rgIndex;
				}
				while( lgIndex >= 0 || rgIndex >= 0 )
				{
					// The next group's start line is the exclusive end of this group's differing
					// lines.
					int		lGroupLine = left.line[lgIndex + 1].rightPos;
					int		rGroupLine = right.line[rgIndex + 1].leftPos;

					// より行番号の高い（遅い）方が、処理の起点となる
					int		minPos;
					if( lGroupLine > rGroupLine )
					{
						beginPos = RekisaLib.Text.TextPosEx.Min( beginPos,
							new RekisaLib.Text.TextPosEx( lGroupLine, 0, 0 ) );
						// minPos is where the chosen region's differing lines begin; passing
						// minPos - 1 as the exclusive lower bound lets Impl_FindPrev still examine
						// line minPos.
						minPos = left.line[lgIndex].rightPos + left.line[lgIndex].sameCount;
						--lgIndex;
					}
					else
					{
						beginPos = RekisaLib.Text.TextPosEx.Min( beginPos,
							new RekisaLib.Text.TextPosEx( rGroupLine, 0, 0 ) );
						minPos = right.line[rgIndex].leftPos + right.line[rgIndex].sameCount;
						--rgIndex;
					}

					if( Impl_FindPrev( item, beginPos, minPos - 1, out caret ) )
					{
						return RekisaLib.ViewManager.FindResult.Found;
					}
					beginPos = new RekisaLib.Text.TextPosEx( minPos, 0, 0 );
				}
			}
			else
			{
				if( Impl_FindPrev( item, beginPos, -1, out caret ) )
				{
					return RekisaLib.ViewManager.FindResult.Found;
				}
			}

			if( OverFile )
			{
				return RekisaLib.ViewManager.FindResult.FindEnded;
			}
			else
			{
				return RekisaLib.ViewManager.FindResult.BeginToEOF;
			}
		}

		/// <summary>
		/// Recompiles on every search, so edits to Text or the flags always take effect; an invalid
		/// pattern makes the Regex constructor throw ArgumentException, which is not caught here.
		/// </summary>
		private void ReadyRegex( System.Text.RegularExpressions.RegexOptions opt )
		{
			if( UseRegex )
			{
				System.Text.RegularExpressions.RegexOptions	ropt = ( NoIgnoreCase ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase ) | opt;
				regex = new System.Text.RegularExpressions.Regex( Text, ropt );
			}
			else
			{
				regex = null;
			}
		}

		/// <summary>
		/// Scans from beginPos.Line up to but not including endLine. Only the first line starts at
		/// beginPos's column; later lines start at column 0. Example: line "abcabc", text "bc" and
		/// start column 2 find column 4 and select columns 4 to 6.
		/// </summary>
		private bool Impl_FindNext( RekisaLib.Text.TextItem item, RekisaLib.Text.TextPosEx beginPos, int endLine, out RekisaLib.Text.CaretState caret )
		{
			caret = RekisaLib.Text.CaretState.Empty;

			if( regex != null )
			{
				while( beginPos.Pos.Line < endLine )
				{
					System.Text.RegularExpressions.Match	match = regex.Match( item.Text[beginPos.Pos.Line], beginPos.Pos.Column );
					if( match.Success )
					{
						caret = MakeCaretState( beginPos.Pos.Line, match.Groups[0].Index, match.Groups[0].Length );
						return true;
					}

					beginPos.Pos.Column = 0;
					++beginPos.Pos.Line;
				}
			}
			else
			{
				if( NoIgnoreCase )
				{
					while( beginPos.Pos.Line < endLine )
					{
						int		column = item.Text[beginPos.Pos.Line].IndexOf( Text, beginPos.Pos.Column );
						if( column != -1 )
						{
							caret = MakeCaretState( beginPos.Pos.Line, column, Text.Length );
							return true;
						}

						beginPos.Pos.Column = 0;
						++beginPos.Pos.Line;
					}
				}
				else
				{
					// Case-insensitive plain search lowercases both the pattern and each line
					// before comparing them.
					string	tmp = Text.ToLower();
					while( beginPos.Pos.Line < endLine )
					{
						int		column = item.Text[beginPos.Pos.Line].ToLower().IndexOf( tmp, beginPos.Pos.Column );
						if( column != -1 )
						{
							caret = MakeCaretState( beginPos.Pos.Line, column, tmp.Length );
							return true;
						}

						beginPos.Pos.Column = 0;
						++beginPos.Pos.Line;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// On the start line only text before beginPos's column is searched. Earlier lines are
		/// searched whole, moving up until the line reaches endLine, which is excluded. Returns
		/// true with caret set at the first hit.
		/// </summary>
		private bool Impl_FindPrev( RekisaLib.Text.TextItem item, RekisaLib.Text.TextPosEx beginPos, int endLine, out RekisaLib.Text.CaretState caret )
		{
			caret = RekisaLib.Text.CaretState.Empty;

			if( regex != null )
			{
				// Match(input, 0, column) limits the regex to the first column characters of the
				// line.
				System.Text.RegularExpressions.Match	match = regex.Match( item.Text[beginPos.Pos.Line], 0, beginPos.Pos.Column );
				while( match.Success == false )
				{
					--beginPos.Pos.Line;
					if( beginPos.Pos.Line <= endLine )
					{
						return false;
					}
					match = regex.Match( item.Text[beginPos.Pos.Line] );
				}
				System.Text.RegularExpressions.Group	group = match.Groups[0];
				caret = MakeCaretState( beginPos.Pos.Line, group.Index, group.Length );
			}
			else
			{
				if( NoIgnoreCase )
				{
					int		column = -1;
					// Column 0 has nothing before it, so the loop moves straight to the previous
					// line. LastIndexOf from column - 1 accepts only matches that end before the
					// caret: in "abcabc" with column 4, "bc" is found at 1, not at 4.
					if( beginPos.Pos.Column > 0 )
					{
						column = item.Text[beginPos.Pos.Line].LastIndexOf( Text, beginPos.Pos.Column - 1 );
					}
					while( column == -1 )
					{
						--beginPos.Pos.Line;
						if( beginPos.Pos.Line <= endLine )
						{
							return false;
						}
						column = item.Text[beginPos.Pos.Line].LastIndexOf( Text );
					}
					caret = MakeCaretState( beginPos.Pos.Line, column, Text.Length );
				}
				else
				{
					string	tmp = Text.ToLower();
					int		column = -1;
					if( beginPos.Pos.Column > 0 )
					{
						column = item.Text[beginPos.Pos.Line].ToLower().LastIndexOf( tmp, beginPos.Pos.Column - 1 );
					}
					while( column == -1 )
					{
						--beginPos.Pos.Line;
						if( beginPos.Pos.Line <= endLine )
						{
							return false;
						}
						column = item.Text[beginPos.Pos.Line].ToLower().LastIndexOf( tmp );
					}
					caret = MakeCaretState( beginPos.Pos.Line, column, Text.Length );
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a single-line selection of length characters starting at column, with the caret
		/// flagged at its beginning.
		/// </summary>
		private static RekisaLib.Text.CaretState MakeCaretState( int line, int column, int length )
		{
			RekisaLib.Text.CaretState	retval = new RekisaLib.Text.CaretState();
			retval.CaretIsBegin = true;
			retval.Range.Begin = new RekisaLib.Text.TextPosEx( line, column, 0 );
			retval.Range.End   = new RekisaLib.Text.TextPosEx( line, column + length, 0 );
			return retval;
		}
	}

	/// <summary>
	/// Stores a color as plain R, G and B ints. Alpha is not kept, so ToColor returns an opaque
	/// color, and FromArgb throws ArgumentException if a component is outside 0 to 255.
	/// </summary>
	public struct ColorInfo
	{
		public int	R;
		public int	G;
		public int	B;

		public ColorInfo( int r, int g, int b )
		{
			R = r;
			G = g;
			B = b;
		}

		public ColorInfo( Color color )
			: this( (int)color.R, (int)color.G, (int)color.B )
		{
		}

		public Color ToColor()
		{
			return Color.FromArgb( R, G, B );
		}
	}

	public class WindowState
	{
		public Size		Size = new Size( 640, 480 );
		public Point	Position =  new Point( int.MinValue + 2, 0 );
		public bool		IsMaximize;		// ステート管理に影響させないために，推奨しない
		public bool		RestorePosition;
		public int		AllFileViewHeight = 8;
		public bool		AllFileViewHeight_Locked;

		public WindowState()
		{
		}

		/// <summary>
		/// MemberwiseClone gives a fully independent copy because every field here is a value type.
		/// </summary>
		public WindowState Clone()
		{
			return (WindowState)MemberwiseClone();
		}
	}

	public class MainFormConfig
	{
		public CaretTextTypes	CaretTextType;

		public MainFormConfig()
		{
		}

		public enum CaretTextTypes
		{
			ByCharCount,
			ByWidth,
		}
	}

	public class CmdLineInputFormConfig
	{
		public string[]		LastCommandLine;
		public Size			WindowSize;

		public CmdLineInputFormConfig()
		{
			// Starts as an empty array rather than null.
			LastCommandLine = new string[0];
			WindowSize.Width = -1;
			WindowSize.Height = -1;
		}
	}

	public struct DataManagerConfig
	{
		public int			ReadyRange;
		public int			CacheRange;
		public string		OpenEncoding;
		public bool			AutoUpdate;
	}

	public struct DebugConfig
	{
		public bool			SaveCmdLine;
	}

	public struct ViewManagerConfig
	{
		public int		ViewCountMax_Default;
	}

	/// <summary>
	/// Root object of the XML config file. XmlSerializer runs the parameterless constructor before
	/// filling the elements found in the file, so any section missing from the file keeps the
	/// defaults set here.
	/// </summary>
	public class AppConfig
	{
		public MainFormConfig MainFormConfig;
		public WindowState MainWindowState;
		public MainView.MainViewConfig MainViewConfig;
		public DataManagerConfig	DataManagerConfig;
		public ViewManagerConfig	ViewManagerConfig;
		public ViewDrawConfig	ViewDrawConfig;
		public OutlineViewConfig OutlineViewConfig;
		public LineCompViewConfig LineCompViewConfig;
		public ExternalToolConfig	ExternalToolConfig;
		public Size					ErrorWindowSize;
		public DebugConfig			DebugConfig;
		public MenuShortcutConfig MenuShortcutConfig;
		public FindConfig FindConfig;
		public InputFilterConfig	InputFilterConfig;
		public CmdLineInputFormConfig CmdLineInputFormConfig;
		public string				ManualPath;

		public AppConfig()
		{
			MainFormConfig = new MainFormConfig();

			MainWindowState = new WindowState();

			ErrorWindowSize = new Size( 450, 270 );

			MainViewConfig = new MainView.MainViewConfig();
			MainViewConfig.SetDefault();

			OutlineViewConfig = new OutlineViewConfig();

			LineCompViewConfig = new LineCompViewConfig();

			// The struct sections are fields, so their members are set in place; OpenEncoding
			// stays null.
			DataManagerConfig.CacheRange = 10;
			DataManagerConfig.ReadyRange = 5;
			DataManagerConfig.AutoUpdate = false;

			ViewManagerConfig.ViewCountMax_Default = 3;

			ViewDrawConfig = new ViewDrawConfig();

			ExternalToolConfig = new ExternalToolConfig();

			DebugConfig.SaveCmdLine = false;

			MenuShortcutConfig = new MenuShortcutConfig();

			FindConfig = new FindConfig();

			InputFilterConfig = new InputFilterConfig();

			CmdLineInputFormConfig = new CmdLineInputFormConfig();

			ManualPath = "Rekisa.chm";
		}

		/// <summary>
		/// Starts from a default instance and copies sections, calling Clone or DeepClone where the
		/// section has one and copying the struct sections by value. MainFormConfig,
		/// ErrorWindowSize, FindConfig, CmdLineInputFormConfig and ManualPath are not assigned, so
		/// the copy gets their defaults. InputFilterConfig is assigned without a Clone call.
		/// </summary>
		public AppConfig Clone()
		{
			AppConfig	config = new AppConfig();
			config.MainWindowState = MainWindowState.Clone();
			config.MainViewConfig = MainViewConfig.DeepClone();
			config.OutlineViewConfig = OutlineViewConfig.Clone();
			config.LineCompViewConfig = LineCompViewConfig.Clone();
			config.DataManagerConfig = DataManagerConfig;
			config.ViewManagerConfig = ViewManagerConfig;
			config.ViewDrawConfig = ViewDrawConfig.Clone();
			config.ExternalToolConfig = ExternalToolConfig.Clone();
			config.DebugConfig = DebugConfig;
			config.MenuShortcutConfig = MenuShortcutConfig.Clone();
			config.InputFilterConfig = InputFilterConfig;
			return config;
		}

	#region File Access

		/// <summary>
		/// Named mutex, so every process that opens this name shares it, and Save and Load in
		/// separate app instances do not use the file at the same time.
		/// </summary>
		private static Mutex fileLockValue;

		private static Mutex fileLock
		{
			get
			{
				// Locking on the type makes concurrent first calls create only one Mutex.
				lock( typeof(AppConfig) )
				{
					if( fileLockValue == null )
					{
						fileLockValue = new Mutex(false, "Rekisa_ConfigFileLock");
					}
					return fileLockValue;
				}
			}
		}

		public void Save()
		{
			try
			{
				// WaitOne blocks until no other thread or process holds the mutex; the finally
				// block releases it even if writing throws.
				fileLock.WaitOne();
				string dir = RekisaLib.Utility.AppUtility.GetUserDirPath();
				if( Directory.Exists(dir) == false )
				{
					Directory.CreateDirectory( dir );
				}
				// XmlTextWriter creates the config file or overwrites an existing one.
				XmlTextWriter writer = new XmlTextWriter( RekisaLib.Utility.AppUtility.GetConfigFilePath(), Encoding.UTF8 );
				XmlSerializer s = new XmlSerializer( typeof( AppConfig ) );
				s.Serialize( writer, this );
				writer.Close();
			}
			finally
			{
				fileLock.ReleaseMutex();
			}
		}

		public static Config.AppConfig Load()
		{
			try
			{
				fileLock.WaitOne();
				string path = RekisaLib.Utility.AppUtility.GetConfigFilePath();
				// With no file yet, the defaults are returned.
				if (File.Exists(path) == false)
				{
					return new AppConfig();
				}
				XmlTextReader reader = new XmlTextReader(new StreamReader(path, Encoding.UTF8));
				// DTDs are rejected and no resolver is set, so the reader fetches no external
				// entities. Malformed XML makes Deserialize throw InvalidOperationException, and
				// the finally block still releases the mutex.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;
				XmlSerializer s = new XmlSerializer(typeof(AppConfig));
				AppConfig retval = s.Deserialize(reader) as AppConfig;
				reader.Close();
				return retval;
			}
			finally
			{
				fileLock.ReleaseMutex();
			}
		}

	#endregion
	}
}
