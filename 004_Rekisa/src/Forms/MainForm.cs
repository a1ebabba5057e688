/*
 * Runs the main window of a multi-file text diff viewer. The constructor loads the application
 * config, parses the command line into an OpenInfo and places the window. It then builds the data
 * manager, the view manager and its extended wrapper, and the range, outline and main views, and
 * subscribes to their events before opening the first files. The last step is starting the data
 * manager. Menu and status-bar handlers turn user commands into calls on those managers and views,
 * and the Update* methods keep menu checks and enabled states in step with config and view state.
 * Closing records the loaded files as a history entry and saves window and view settings back into
 * the config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

using QuaveZa;
using QuaveZa.Drawing;
using QuaveZa.Text;

using RekisaLib;
using RekisaLib.Text;
using RekisaLib.Utility;

using Diff = RekisaLib.Diff;
using Rekisa.Forms.FormUtility;

using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Reflection;

using NativeUtility;

namespace Rekisa.Forms
{
    /// <summary>
    /// The form implements ISyncInvoke by forwarding to Control.Invoke, BeginInvoke and
    /// Application.DoEvents, and passes itself to the ViewManager constructor.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form, ISyncInvoke {
        /// <summary>
        /// Every numbered field of the form menuItemN is a separator whose Text is "-"; only the
        /// named menu items carry commands.
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItem_File;
        private System.Windows.Forms.MenuItem menuItem_File_Open;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.MenuItem menuItem_Config;
        private System.Windows.Forms.MenuItem menuItem_Config_ViewADD;
        private System.Windows.Forms.MenuItem menuItem_Config_ViewRemove;
        private System.Windows.Forms.MenuItem menuItem_File_CloseAll;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.MenuItem menuItem_View;
        private System.Windows.Forms.MenuItem menuItem_View_LeftRange;
        private System.Windows.Forms.MenuItem menuItem_View_RightRange;
        private System.Windows.Forms.MenuItem menuItem_Edit;
        private System.Windows.Forms.MenuItem menuItem_Edit_Copy;
        private System.Windows.Forms.MenuItem menuItem_Edit_SelectAll;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem_Config_Config;
        private System.Windows.Forms.MenuItem menuItem_File_InputOpen;
        private System.Windows.Forms.MenuItem menuItem_File_Close;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem_Edit_Next;
        private System.Windows.Forms.MenuItem menuItem_Edit_Prev;
        private System.Windows.Forms.MenuItem menuItem_File_History;
        private System.Windows.Forms.MenuItem menuItem_Config_SyncMode;
        private System.Windows.Forms.MenuItem menuItem_Config_SyncMode_Cursor;
        private System.Windows.Forms.MenuItem menuItem_Config_SyncMode_DiffGroup;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem_Edit_FindDiff_Left;
        private System.Windows.Forms.MenuItem menuItem_Edit_FindDiff_Right;
        private System.Windows.Forms.MenuItem menuItem_Edit_FindStop;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem_View_LeftPage;
        private System.Windows.Forms.MenuItem menuItem_View_RightPage;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.StatusBarPanel statusBarPanel_Title;
        private System.Windows.Forms.StatusBarPanel statusBarPanel_Encoding;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_ShiftJIS;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_JIS;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_EUC_JP;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_utf8;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_utf16;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_Auto;
        private System.Windows.Forms.MenuItem menuItem20;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_others;
        private System.Windows.Forms.MenuItem menuItem_Config_ShowLineNumber;
        private System.Windows.Forms.Panel panel_AllFileView;
        private System.Windows.Forms.ContextMenu contextMenu_AllFileView;
        private System.Windows.Forms.MenuItem menuItem_AllFileView_LockSize;
        private System.Windows.Forms.Splitter splitter_AllFileView;
        private System.Windows.Forms.Panel panel_Left;
        private System.Windows.Forms.Splitter splitter_Left;
        private System.Windows.Forms.MenuItem menuItem_Config_ShowOutlineView;
        private System.Windows.Forms.MenuItem menuItem_File_FileInfo;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem menuItem_Config_FixViewRangeView;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItem_File_Reload;
        private System.Windows.Forms.MenuItem menuItem16;
        private System.Windows.Forms.MenuItem menuItem_File_ReloadAll;
        private System.Windows.Forms.MenuItem menuItem_Edit_Find;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem menuItem_View_LeftAll;
        private System.Windows.Forms.MenuItem menuItem_View_RightAll;
        private System.Windows.Forms.MenuItem menuItem_Config_ShowTitle;
        private System.Windows.Forms.MenuItem menuItem_Config_SyncHorizontal;
        private System.Windows.Forms.MenuItem menuItem19;
        private System.Windows.Forms.MenuItem menuItem_Edit_NextDiffChars;
        private System.Windows.Forms.MenuItem menuItem_Edit_PrevDiffChars;
        private System.Windows.Forms.MenuItem menuItem_Config_InputFilter;
        private System.Windows.Forms.MenuItem menuItem_Help;
        private System.Windows.Forms.MenuItem menuItem_Help_Manual;
        private System.Windows.Forms.MenuItem menuItem_Help_Version;
        private System.Windows.Forms.MenuItem menuItem_Config_FindDiff;
        private System.Windows.Forms.MenuItem menuItem_Config_FindDiff_Both;
        private System.Windows.Forms.MenuItem menuItem_Config_FindDiff_Left;
        private System.Windows.Forms.MenuItem menuItem_Config_FindDiff_Right;
        private System.Windows.Forms.MenuItem menuItem17;
        private System.Windows.Forms.MenuItem menuItem_File_Output;
        private System.Windows.Forms.MenuItem menuItem_Config_CompareFilter;
        private System.Windows.Forms.MenuItem menuItem_Tool;
        private System.Windows.Forms.MenuItem menuItem_Config_Encoding_utf16be;
        private System.Windows.Forms.MenuItem menuItem_File_ReloadNew;
        private System.Windows.Forms.MenuItem menuItem_Config_EditFilter;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem_File_NewWindow;
        private System.Windows.Forms.MenuItem menuItem_File_ExitAll;
        private System.Windows.Forms.MenuItem menuItem_File_Exit;
        private System.Windows.Forms.Panel panel_Right;
        private System.Windows.Forms.Panel panel_Bottom;
        private System.Windows.Forms.Splitter splitter_Bottom;
        private System.Windows.Forms.Panel panel_Main;
        private System.Windows.Forms.MenuItem menuItem_File_ReloadNewAll;
        private System.Windows.Forms.MenuItem menuItem18;
        private System.Windows.Forms.MenuItem menuItem_View_ActiveLeft;
        private System.Windows.Forms.MenuItem menuItem_View_ActiveRight;
        private System.Windows.Forms.StatusBarPanel statusBarPanel_Cursel;
        private System.Windows.Forms.MenuItem menuItem21;
        private System.Windows.Forms.MenuItem menuItem_Config_CaretText;
        private System.Windows.Forms.MenuItem menuItem_Config_CaretText_ByCharCount;
        private System.Windows.Forms.MenuItem menuItem_Config_CaretText_ByWidth;
        private System.Windows.Forms.MenuItem menuItem_File_Paste;
        private System.Windows.Forms.StatusBarPanel statusBarPanel_CharCode;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The owning program, used to open a new window, to shut down every window, and to build
        /// the settings dialog.
        /// </summary>
        private Program program;
        /// <summary>
        /// Created on the first Find command and reused after that. The Closed handler calls
        /// SaveFormItem on it only if it was ever created.
        /// </summary>
        private FindForm findForm;	// 検索フォーム

        private AllFileView allFileView;
        private MainView mainView;
        private OutlineView outlineView;
        private ErrorForm errorWindow;
        private ViewManagerEx viewManagerEx;
        private ViewManager viewManager;	// ビューマネージャー
        private DataManager dataManager;	// データマネージャー
        /// <summary>
        /// Replaced as a whole when the settings dialog returns OK. Handlers read settings through
        /// this field on each call, so they pick up the new object.
        /// </summary>
        private Config.AppConfig config = null;
        History history;
        /// <summary>
        /// The active item whose ReadyTextEvent and CaretStateChanged handlers are attached. It is
        /// kept so the handlers can be detached when another view becomes active, and the
        /// status-bar panels read the caret from it.
        /// </summary>
        TextItem oldActiveTextItem = null;
        /// <summary>
        /// Set false after each Open and, on every insert or remove, true exactly when the data
        /// manager still holds items.
        /// </summary>
        bool Modify;	// 変更があったか

        /// <summary>
        /// Filled by UpdateEncodingCheck with either the Japanese auto-detect list or a one-element
        /// array for the chosen encoding. Each newly opened file source receives this array.
        /// </summary>
        private System.Text.Encoding[] openEncodings;
        /// <summary>
        /// Created on first use by the file-output command and then kept, so the dialog remembers
        /// the last folder and format choice.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog outputFileDialog;

        /// <summary>
        /// The order of steps matters here: config comes first, then window placement and Show,
        /// then managers, views, event hookup, opening files, menu state, and finally
        /// dataManager.Start.
        /// </summary>
        public MainForm(Program program, string[] args) {
            if (program == null) {
                throw new ArgumentNullException("proram");
            }
            this.program = program;

            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // Sets the shared default drawing font from the form font that InitializeComponent
            // established, before any view is created.
            ViewDrawResource.DefaultFont = Font;
            
            // 設定の読み込み
            try {
                // Any load failure falls back to a default AppConfig and tells the user why, so
                // config is never null for the rest of the constructor.
                config = Config.AppConfig.Load();
            }
            catch (Exception e){
                config = new Config.AppConfig();
                
                MessageBox.Show(
                    this, "設定ファイルの読み込みに失敗しました。\n" + 
                    "既定の設定を使用します。\n\n" +
                    "原因：\n" +
                    e.Message, "エラー");
            }
            // Restores the maximized state saved by the Closed handler.
            if (config.MainWindowState.IsMaximize) {
                WindowState = FormWindowState.Maximized;
            }
            else {
                WindowState = FormWindowState.Normal;
            }

            // A zero option counts as unset and becomes Both, so one of the three radio items is
            // checked later in UpdateFindDiffOptionCheck.
            if (config.MainViewConfig.FindDiffOption == 0) {
                config.MainViewConfig.FindDiffOption = TextView.FindDiffOption.Both;
            }

            // Builds the input-filter and compare-filter submenus from the filter list. The
            // subscription below rebuilds them whenever that list is edited.
            config.InputFilterConfig.SetMenu(menuItem_Config_InputFilter.MenuItems, menuItem_Config_CompareFilter.MenuItems);
			config.InputFilterConfig.FilterListModified += OnFilterListModified;

            // Pushes the configured svn path and log encoding into static defaults on the svn
            // wrapper. The settings dialog handler repeats this after a change.
            RekisaLib.Svn.SvnWrapper.DefaultSvnPath = config.ExternalToolConfig.SvnPath;
            RekisaLib.Svn.SvnWrapper.DefaultSvnLogEncoding = config.ExternalToolConfig.SvnLogEncoding;
                        
            // コマンドライン解析
            string startupError = null;
            // argParser stays null if parsing throws. In that case startupError is set and the
            // Open call further down is skipped.
            ArgumentParser argParser = null;
            // int.MinValue in X or Width marks a position or size that the command line did not
            // supply.
            Point winPos = new Point(int.MinValue, 0);
            Size winSize = new Size(int.MinValue, 0);
            try {
                // When the debug option is on, the raw arguments are saved exactly as received.
                if (config.DebugConfig.SaveCmdLine) {
                    DebugUtility.SaveCmdLine(args);
                }
                // Only a non-empty command line replaces the one remembered for the "open by name"
                // dialog, so a plain start keeps the last typed command.
                if (args.Length != 0) {
                    config.CmdLineInputFormConfig.LastCommandLine = args;
                }
                // The parser receives the configured encoding, the ids of the current input and
                // compare filters, and the full filter list as defaults for the arguments.
                argParser = new ArgumentParser(args, config.DataManagerConfig.OpenEncoding, config.InputFilterConfig.InputFilter.Id, config.InputFilterConfig.CompareFilter.Id, config.InputFilterConfig.FilterList);
                winPos = argParser.windowPosition;
                winSize = argParser.windowSize;
            }
            catch (Exception e) {
                // Only the message is kept. It is shown after the window is up and the managers
                // exist.
                startupError = e.Message;
            }

            ////////////////////////////////////////////

            // ウィンドウサイズ
            // 位置、指定無し
            if (winPos.X == int.MinValue) {
                // Placement uses two sentinels: -0x7fffffff means take the value saved in
                // MainWindowState, and -0x7ffffffe means let Windows choose. An unspecified
                // position becomes "saved" only when RestorePosition is on.
                if (config.MainWindowState.RestorePosition) {
                    winPos.X = -0x7fffffff;	// 左
                }
                else {
                    winPos.X = -0x7ffffffe;	// 既定
                }
            }

            // サイズ、指定無し
            if (winSize.Width == int.MinValue) {
                // An unspecified size always falls back to the saved size.
                winSize.Width = -0x7fffffff;
            }

            // サイズ、最近の履歴
            if (winSize.Width == -0x7fffffff) {
                // The saved size is applied before the saved position, because the clamping below
                // needs the final width and height.
                winSize = config.MainWindowState.Size;	
            }

            // 位置、最近の履歴
            if (winPos.X == -0x7fffffff) {
                // The saved position is pulled back onto the working area when the window's centre
                // would lie outside it.
                winPos = config.MainWindowState.Position;

                // 画面サイズの制限
                Rectangle workArea = Screen.GetWorkingArea(this);
                if (workArea.Right < winPos.X + winSize.Width / 2) {
                    // Example: work area 0..1920, saved X 1800, width 400. The centre
                    // 1800+200=2000 is past 1920, so X becomes max(0, 1920-400)=1520.
                    winPos.X = Math.Max(workArea.Left, workArea.Right - winSize.Width);
                }
                if (workArea.Left > winPos.X + winSize.Width / 2) {
                    // The centre lies left of the work area, so the window snaps to its left edge.
                    // The two checks below do the same vertically.
                    winPos.X = workArea.Left;
                }
                if (workArea.Bottom < winPos.Y + winSize.Height / 2) {
                    winPos.Y = Math.Max(workArea.Top, workArea.Bottom - winSize.Height);
                }
                if (workArea.Top > winPos.Y + winSize.Height / 2) {
                    winPos.Y = workArea.Top;
                }
            }

            // ウィンドウ位置の決定
            if (winPos.X != -0x7ffffffe) {
                // An explicit or restored position is applied; the default sentinel leaves
                // placement to StartPosition.
                Location = winPos;
            }

            // ウィンドウサイズの決定
            if (winSize.Width == -0x7ffffffe) {
                // Three cases: a default size lets Windows pick both bounds; a default position
                // with a known size lets Windows place it but uses the size as ClientSize;
                // otherwise both are applied manually as outer Size.
                StartPosition = FormStartPosition.WindowsDefaultBounds;
            }
            else if (winPos.X == -0x7ffffffe) {
                StartPosition = FormStartPosition.WindowsDefaultLocation;
                ClientSize = winSize;
            }
            else {
                // The Manual case applies Size, while the default-location case applies
                // ClientSize. SaveWindowSize stores the matching kind depending on
                // RestorePosition.
                StartPosition = FormStartPosition.Manual;
                Size = winSize;
            }
                        
            // The form is shown before the managers exist. Handlers that can fire during Show,
            // such as Activated, must therefore tolerate a null dataManager.
            Show();
            // Mono scales a form by its font when it is first shown (AutoScaleBaseSize), so the
            // saved size is set again, or the window would grow on every start.
            if (winSize.Width != -0x7ffffffe) {
                if (winPos.X == -0x7ffffffe) { ClientSize = winSize; } else { Size = winSize; }
            }

            ////////////////////////////////////////////

            NativeMethod.ControlFP(
                FPUState.EM_INEXACT |
                FPUState.EM_UNDERFLOW |
                FPUState.EM_OVERFLOW |
                FPUState.EM_ZERODIVIDE |
                FPUState.EM_INVALID |
                FPUState.EM_DENORMAL, 
                FPUState.EM_INVALID);

            // マネージャ作成
            dataManager = new DataManager();
            // Ready and cache ranges come from config. The settings dialog handler applies them
            // again when they change.
            dataManager.SetReadyRange(
                config.DataManagerConfig.ReadyRange, 
                config.DataManagerConfig.CacheRange);
            
            // The view manager works on top of the data manager and receives this form, which
            // implements ISyncInvoke.
            viewManager = new ViewManager(dataManager, this);
            viewManager.ViewCountMax = config.ViewManagerConfig.ViewCountMax_Default;
            viewManager.ColorIndexEnd = 2;

            // Wraps the view manager. Dispose releases it before the data manager.
            viewManagerEx = new ViewManagerEx(viewManager);

            // ビュー作成(allFileView)
            allFileView = new AllFileView();
            allFileView.Parent = panel_AllFileView;
            allFileView.Dock = DockStyle.Fill;
            // The range view shares the context menu with its splitter, so the size-lock item is
            // reachable from both.
            allFileView.ContextMenu = this.contextMenu_AllFileView;
            allFileView.Init(viewManager);

            // The splitter's Enabled flag is the only place the lock state lives. Both menu items
            // show its inverse, and the Closed handler saves it back as AllFileViewHeight_Locked.
            splitter_AllFileView.Enabled = !config.MainWindowState.AllFileViewHeight_Locked;
            menuItem_AllFileView_LockSize.Checked = !splitter_AllFileView.Enabled;
            menuItem_Config_FixViewRangeView.Checked = !splitter_AllFileView.Enabled;

            // ビュー作成(outlineView)
            outlineView = new OutlineView();
            outlineView.Parent = panel_Left;
            outlineView.Dock = DockStyle.Fill;

            // ビュー作成(mainView)
            mainView = new MainView();
            mainView.Parent = panel_Main;
            mainView.Dock = DockStyle.Fill;   
            // mainView is initialized before the outline view, because the outline view takes
            // mainView in its own Init.
            mainView.Init(viewManagerEx, config.ViewDrawConfig);
            mainView.ViewConfig = config.MainViewConfig;
            mainView.InputFilterConfig = config.InputFilterConfig;
            
            //
            outlineView.Init(viewManagerEx, config.OutlineViewConfig, mainView);
            // Visibility is taken from config here and kept in step with it by the outline-view
            // toggle command.
            outlineView.Visible = config.OutlineViewConfig.Visible;

            // Restores the range-view height saved by the Closed handler.
            panel_AllFileView.Height = config.MainWindowState.AllFileViewHeight;
            
            //
            allFileView.Show();
            mainView.Show();

            // ビュー作成($errorWindow)
            errorWindow = new ErrorForm(this, dataManager);
            // The error window's size is saved again in the Closed handler.
            errorWindow.Size = config.ErrorWindowSize;

            Update();   // Closeイベントが起こり、コアがダウするのを避ける．

            // 設定を反映
            // historyファイル読み込み
            history = new History();
            // The handler is called directly once to build the history submenu. Its subscription
            // to NotifyUpdate comes after the other event hookups.
            OnUpdateHistory(this, EventArgs.Empty);

            // イベントハンドラ設定
            dataManager.AfterInsert += OnItemModify;
            dataManager.AfterRemove += OnItemModify;
            dataManager.ErrorOccured += OnErrorOccured;
            

            // Handlers are attached before Open runs, so loading the first files already updates
            // the title, status bar and menu enablement.
            viewManager.ActiveViewChanged += OnActiveViewChanged;
            viewManager.SearchStateChanged += UpdateSearchMenu;
            viewManager.WorkFinished += OnWorkFinished;

            history.NotifyUpdate += OnUpdateHistory;

            // ファイルオープン
            try {
                // A parse error leaves argParser null, so files are opened only when startupError
                // is still null.
                if (startupError == null) {
                    Open(argParser.OpenInfo);
                }
            }
            catch (Exception e) {
                startupError = e.Message;
            }

            // One message box reports either a parse failure or an open failure.
            if (startupError != null) {
                MessageBox.Show(this, startupError,"エラー");
            }

            // メニュー制御の更新
            UpdateControlEnable();
            // These calls derive menu checks and enablement from config and view state.
            // UpdateEncodingCheck also fills openEncodings, which the open and paste commands pass
            // to new file sources.
            UpdateSyncModeCheck();
            UpdateSearchMenu();	// 検索メニューの制御
            UpdateEncodingCheck();
            UpdateCaretTextCheck();
            UpdateFindDiffOptionCheck();
            UpdateToolMenu();

            // ショートカットキーの反映
            config.MenuShortcutConfig.RemoveObsoleteItems(this.mainMenu);
            // The shortcut calls run once the main menu is complete, including the filter, history
            // and tool entries built above.
            config.MenuShortcutConfig.GetMenuShortcut(this.mainMenu);
            config.MenuShortcutConfig.SetMenuShortcut(this.mainMenu);

            menuItem_Config_ShowLineNumber.Checked = config.ViewDrawConfig.ShowLineNumber;
            menuItem_Config_ShowOutlineView.Checked = config.OutlineViewConfig.Visible;
            menuItem_Config_ShowTitle.Checked = config.MainViewConfig.ShowTitle;
            menuItem_Config_SyncHorizontal.Checked = config.MainViewConfig.SyncHScroll;

            // Starting the data manager is the last step, after every handler and menu is in
            // place.
            dataManager.Start();
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Detaches data, view and history handlers before the managers are disposed, so no
            // callback reaches a form that is being torn down.
            dataManager.AfterInsert -= OnItemModify;
            dataManager.AfterRemove -= OnItemModify;
            viewManager.ActiveViewChanged -= OnActiveViewChanged;
            viewManager.SearchStateChanged -= UpdateSearchMenu;
            viewManager.WorkFinished -= OnWorkFinished;
            history.NotifyUpdate -= OnUpdateHistory;

            // The wrapper is disposed before the data manager it sits on.
            viewManagerEx.Dispose();
            dataManager.Dispose();

            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem_File = new System.Windows.Forms.MenuItem();
            this.menuItem_File_NewWindow = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Open = new System.Windows.Forms.MenuItem();
            this.menuItem_File_InputOpen = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Paste = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Reload = new System.Windows.Forms.MenuItem();
            this.menuItem_File_ReloadNew = new System.Windows.Forms.MenuItem();
            this.menuItem_File_ReloadAll = new System.Windows.Forms.MenuItem();
            this.menuItem_File_ReloadNewAll = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Close = new System.Windows.Forms.MenuItem();
            this.menuItem_File_CloseAll = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Output = new System.Windows.Forms.MenuItem();
            this.menuItem_File_FileInfo = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_History = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem_File_Exit = new System.Windows.Forms.MenuItem();
            this.menuItem_File_ExitAll = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_Copy = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_SelectAll = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_Find = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_NextDiffChars = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_PrevDiffChars = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_Next = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_Prev = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_FindDiff_Left = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_FindDiff_Right = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem_Edit_FindStop = new System.Windows.Forms.MenuItem();
            this.menuItem_View = new System.Windows.Forms.MenuItem();
            this.menuItem_View_LeftRange = new System.Windows.Forms.MenuItem();
            this.menuItem_View_RightRange = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem_View_LeftPage = new System.Windows.Forms.MenuItem();
            this.menuItem_View_RightPage = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem_View_LeftAll = new System.Windows.Forms.MenuItem();
            this.menuItem_View_RightAll = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem_View_ActiveLeft = new System.Windows.Forms.MenuItem();
            this.menuItem_View_ActiveRight = new System.Windows.Forms.MenuItem();
            this.menuItem_Tool = new System.Windows.Forms.MenuItem();
            this.menuItem_Config = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_ViewADD = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_ViewRemove = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_FixViewRangeView = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_ShowOutlineView = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_ShowTitle = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_ShowLineNumber = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_SyncHorizontal = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_SyncMode = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_SyncMode_Cursor = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_SyncMode_DiffGroup = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_CaretText = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_CaretText_ByCharCount = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_CaretText_ByWidth = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_FindDiff = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_FindDiff_Both = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_FindDiff_Left = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_FindDiff_Right = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_InputFilter = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_CompareFilter = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_Auto = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_ShiftJIS = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_JIS = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_EUC_JP = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_utf8 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_utf16 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_utf16be = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Encoding_others = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_EditFilter = new System.Windows.Forms.MenuItem();
            this.menuItem_Config_Config = new System.Windows.Forms.MenuItem();
            this.menuItem_Help = new System.Windows.Forms.MenuItem();
            this.menuItem_Help_Manual = new System.Windows.Forms.MenuItem();
            this.menuItem_Help_Version = new System.Windows.Forms.MenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusBarPanel_Title = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel_Cursel = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel_CharCode = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel_Encoding = new System.Windows.Forms.StatusBarPanel();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.panel_AllFileView = new System.Windows.Forms.Panel();
            this.splitter_AllFileView = new System.Windows.Forms.Splitter();
            this.contextMenu_AllFileView = new System.Windows.Forms.ContextMenu();
            this.menuItem_AllFileView_LockSize = new System.Windows.Forms.MenuItem();
            this.panel_Left = new System.Windows.Forms.Panel();
            this.splitter_Left = new System.Windows.Forms.Splitter();
            this.panel_Right = new System.Windows.Forms.Panel();
            this.panel_Main = new System.Windows.Forms.Panel();
            this.splitter_Bottom = new System.Windows.Forms.Splitter();
            this.panel_Bottom = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Title)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Cursel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_CharCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Encoding)).BeginInit();
            this.panel_Right.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_File,
            this.menuItem_Edit,
            this.menuItem_View,
            this.menuItem_Tool,
            this.menuItem_Config,
            this.menuItem_Help});
            // 
            // menuItem_File
            // 
            this.menuItem_File.Index = 0;
            this.menuItem_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_File_NewWindow,
            this.menuItem10,
            this.menuItem_File_Open,
            this.menuItem_File_InputOpen,
            this.menuItem_File_Paste,
            this.menuItem3,
            this.menuItem_File_Reload,
            this.menuItem_File_ReloadNew,
            this.menuItem_File_ReloadAll,
            this.menuItem_File_ReloadNewAll,
            this.menuItem16,
            this.menuItem_File_Close,
            this.menuItem_File_CloseAll,
            this.menuItem12,
            this.menuItem_File_Output,
            this.menuItem_File_FileInfo,
            this.menuItem14,
            this.menuItem_File_History,
            this.menuItem6,
            this.menuItem_File_Exit,
            this.menuItem_File_ExitAll});
            this.menuItem_File.Text = "ファイル(&F)";
            // 
            // menuItem_File_NewWindow
            // 
            this.menuItem_File_NewWindow.Index = 0;
            this.menuItem_File_NewWindow.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.menuItem_File_NewWindow.Text = "新しいウィンドウ(&N)";
            this.menuItem_File_NewWindow.Click += new System.EventHandler(this.menuItem_File_NewWindow_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 1;
            this.menuItem10.Text = "-";
            // 
            // menuItem_File_Open
            // 
            this.menuItem_File_Open.Index = 2;
            this.menuItem_File_Open.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.menuItem_File_Open.Text = "開く(&O)...";
            this.menuItem_File_Open.Click += new System.EventHandler(this.menuItem_File_Open_Click);
            // 
            // menuItem_File_InputOpen
            // 
            this.menuItem_File_InputOpen.Index = 3;
            this.menuItem_File_InputOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftO;
            this.menuItem_File_InputOpen.Text = "名前を入力して開く(&I)...";
            this.menuItem_File_InputOpen.Click += new System.EventHandler(this.menuItem_File_InputOpen_Click);
            // 
            // menuItem_File_Paste
            // 
            this.menuItem_File_Paste.Index = 4;
            this.menuItem_File_Paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.menuItem_File_Paste.Text = "クリップボードから開く(&V)";
            this.menuItem_File_Paste.Click += new System.EventHandler(this.menuItem_File_Paste_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 5;
            this.menuItem3.Text = "-";
            // 
            // menuItem_File_Reload
            // 
            this.menuItem_File_Reload.Index = 6;
            this.menuItem_File_Reload.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.menuItem_File_Reload.Text = "再読込(&R)";
            this.menuItem_File_Reload.Click += new System.EventHandler(this.menuItem_File_Reload_Click);
            // 
            // menuItem_File_ReloadNew
            // 
            this.menuItem_File_ReloadNew.Index = 7;
            this.menuItem_File_ReloadNew.Shortcut = System.Windows.Forms.Shortcut.CtrlF5;
            this.menuItem_File_ReloadNew.Text = "現在の設定で再読込(&U)";
            this.menuItem_File_ReloadNew.Click += new System.EventHandler(this.menuItem_File_ReloadNew_Click);
            // 
            // menuItem_File_ReloadAll
            // 
            this.menuItem_File_ReloadAll.Index = 8;
            this.menuItem_File_ReloadAll.Shortcut = System.Windows.Forms.Shortcut.ShiftF5;
            this.menuItem_File_ReloadAll.Text = "全て再読込(&L)";
            this.menuItem_File_ReloadAll.Click += new System.EventHandler(this.menuItem_File_ReloadAll_Click);
            // 
            // menuItem_File_ReloadNewAll
            // 
            this.menuItem_File_ReloadNewAll.Index = 9;
            this.menuItem_File_ReloadNewAll.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftF5;
            this.menuItem_File_ReloadNewAll.Text = "現在の設定で全て再読込(&E)";
            this.menuItem_File_ReloadNewAll.Click += new System.EventHandler(this.menuItem_File_ReloadNewAll_Click);
            // 
            // menuItem16
            // 
            this.menuItem16.Index = 10;
            this.menuItem16.Text = "-";
            // 
            // menuItem_File_Close
            // 
            this.menuItem_File_Close.Index = 11;
            this.menuItem_File_Close.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
            this.menuItem_File_Close.Text = "閉じる(&C)";
            this.menuItem_File_Close.Click += new System.EventHandler(this.menuItem_File_Close_Click);
            // 
            // menuItem_File_CloseAll
            // 
            this.menuItem_File_CloseAll.Index = 12;
            this.menuItem_File_CloseAll.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftW;
            this.menuItem_File_CloseAll.Text = "全てのファイルを閉じる(&A)";
            this.menuItem_File_CloseAll.Click += new System.EventHandler(this.menuItem_File_CloseAll_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 13;
            this.menuItem12.Text = "-";
            // 
            // menuItem_File_Output
            // 
            this.menuItem_File_Output.Index = 14;
            this.menuItem_File_Output.Text = "ファイル出力(&S)...";
            this.menuItem_File_Output.Click += new System.EventHandler(this.menuItem_File_Output_Click);
            // 
            // menuItem_File_FileInfo
            // 
            this.menuItem_File_FileInfo.Index = 15;
            this.menuItem_File_FileInfo.Text = "ファイル情報(&P)...";
            this.menuItem_File_FileInfo.Click += new System.EventHandler(this.menuItem_File_FileInfo_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 16;
            this.menuItem14.Text = "-";
            // 
            // menuItem_File_History
            // 
            this.menuItem_File_History.Index = 17;
            this.menuItem_File_History.Text = "最近使用したファイル(&F)";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 18;
            this.menuItem6.Text = "-";
            // 
            // menuItem_File_Exit
            // 
            this.menuItem_File_Exit.Index = 19;
            this.menuItem_File_Exit.Text = "ウィンドウを閉じる(&W)";
            this.menuItem_File_Exit.Click += new System.EventHandler(this.menuItem_File_Exit_Click);
            // 
            // menuItem_File_ExitAll
            // 
            this.menuItem_File_ExitAll.Index = 20;
            this.menuItem_File_ExitAll.Text = "終了(&X)";
            this.menuItem_File_ExitAll.Click += new System.EventHandler(this.menuItem_File_ExitAll_Click);
            // 
            // menuItem_Edit
            // 
            this.menuItem_Edit.Index = 1;
            this.menuItem_Edit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Edit_Copy,
            this.menuItem_Edit_SelectAll,
            this.menuItem15,
            this.menuItem_Edit_Find,
            this.menuItem2,
            this.menuItem_Edit_NextDiffChars,
            this.menuItem_Edit_PrevDiffChars,
            this.menuItem19,
            this.menuItem_Edit_Next,
            this.menuItem_Edit_Prev,
            this.menuItem8,
            this.menuItem_Edit_FindDiff_Left,
            this.menuItem_Edit_FindDiff_Right,
            this.menuItem4,
            this.menuItem_Edit_FindStop});
            this.menuItem_Edit.Text = "編集(&E)";
            // 
            // menuItem_Edit_Copy
            // 
            this.menuItem_Edit_Copy.Index = 0;
            this.menuItem_Edit_Copy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.menuItem_Edit_Copy.Text = "コピー(&C)";
            this.menuItem_Edit_Copy.Click += new System.EventHandler(this.menuItem_Edit_Copy_Click);
            // 
            // menuItem_Edit_SelectAll
            // 
            this.menuItem_Edit_SelectAll.Index = 1;
            this.menuItem_Edit_SelectAll.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.menuItem_Edit_SelectAll.Text = "すべて選択(&A)";
            this.menuItem_Edit_SelectAll.Click += new System.EventHandler(this.menuItem_Edit_SelectAll_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.Index = 2;
            this.menuItem15.Text = "-";
            // 
            // menuItem_Edit_Find
            // 
            this.menuItem_Edit_Find.Index = 3;
            this.menuItem_Edit_Find.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.menuItem_Edit_Find.Text = "検索(&F)...";
            this.menuItem_Edit_Find.Click += new System.EventHandler(this.menuItem_Edit_Find_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // menuItem_Edit_NextDiffChars
            // 
            this.menuItem_Edit_NextDiffChars.Index = 5;
            this.menuItem_Edit_NextDiffChars.Shortcut = System.Windows.Forms.Shortcut.F4;
            this.menuItem_Edit_NextDiffChars.Text = "次の相違文字列に移動(&I)";
            this.menuItem_Edit_NextDiffChars.Click += new System.EventHandler(this.menuItem_Edit_NextDiffChars_Click);
            // 
            // menuItem_Edit_PrevDiffChars
            // 
            this.menuItem_Edit_PrevDiffChars.Index = 6;
            this.menuItem_Edit_PrevDiffChars.Shortcut = System.Windows.Forms.Shortcut.ShiftF4;
            this.menuItem_Edit_PrevDiffChars.Text = "前の相違文字列に移動(&U)";
            this.menuItem_Edit_PrevDiffChars.Click += new System.EventHandler(this.menuItem_Edit_PrevDiffChars_Click);
            // 
            // menuItem19
            // 
            this.menuItem19.Index = 7;
            this.menuItem19.Text = "-";
            // 
            // menuItem_Edit_Next
            // 
            this.menuItem_Edit_Next.Index = 8;
            this.menuItem_Edit_Next.Shortcut = System.Windows.Forms.Shortcut.F3;
            this.menuItem_Edit_Next.Text = "次の相違行に移動(&N)";
            this.menuItem_Edit_Next.Click += new System.EventHandler(this.menuItem_Edit_Next_Click);
            // 
            // menuItem_Edit_Prev
            // 
            this.menuItem_Edit_Prev.Index = 9;
            this.menuItem_Edit_Prev.Shortcut = System.Windows.Forms.Shortcut.ShiftF3;
            this.menuItem_Edit_Prev.Text = "前の相違行に移動(&P)";
            this.menuItem_Edit_Prev.Click += new System.EventHandler(this.menuItem_Edit_Prev_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 10;
            this.menuItem8.Text = "-";
            // 
            // menuItem_Edit_FindDiff_Left
            // 
            this.menuItem_Edit_FindDiff_Left.Index = 11;
            this.menuItem_Edit_FindDiff_Left.Text = "左の相違点に移動(&L)";
            this.menuItem_Edit_FindDiff_Left.Click += new System.EventHandler(this.menuItem_Edit_FindDiff_Left_Click);
            // 
            // menuItem_Edit_FindDiff_Right
            // 
            this.menuItem_Edit_FindDiff_Right.Index = 12;
            this.menuItem_Edit_FindDiff_Right.Text = "右の相違点に移動(&R)";
            this.menuItem_Edit_FindDiff_Right.Click += new System.EventHandler(this.menuItem_Edit_FindDiff_Right_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 13;
            this.menuItem4.Text = "-";
            // 
            // menuItem_Edit_FindStop
            // 
            this.menuItem_Edit_FindStop.Index = 14;
            this.menuItem_Edit_FindStop.Text = "検索の中断(&S)";
            this.menuItem_Edit_FindStop.Click += new System.EventHandler(this.menuItem_Edit_FindStop_Click);
            // 
            // menuItem_View
            // 
            this.menuItem_View.Index = 2;
            this.menuItem_View.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_View_LeftRange,
            this.menuItem_View_RightRange,
            this.menuItem9,
            this.menuItem_View_LeftPage,
            this.menuItem_View_RightPage,
            this.menuItem13,
            this.menuItem_View_LeftAll,
            this.menuItem_View_RightAll,
            this.menuItem18,
            this.menuItem_View_ActiveLeft,
            this.menuItem_View_ActiveRight});
            this.menuItem_View.Text = "表示範囲(&V)";
            // 
            // menuItem_View_LeftRange
            // 
            this.menuItem_View_LeftRange.Index = 0;
            this.menuItem_View_LeftRange.Text = "表示範囲を一つ左に移動(&L)";
            this.menuItem_View_LeftRange.Click += new System.EventHandler(this.menuItem_View_LeftRange_Click);
            // 
            // menuItem_View_RightRange
            // 
            this.menuItem_View_RightRange.Index = 1;
            this.menuItem_View_RightRange.Text = "表示範囲を一つ右に移動(&R)";
            this.menuItem_View_RightRange.Click += new System.EventHandler(this.menuItem_View_RightRange_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 2;
            this.menuItem9.Text = "-";
            // 
            // menuItem_View_LeftPage
            // 
            this.menuItem_View_LeftPage.Index = 3;
            this.menuItem_View_LeftPage.Text = "表示画面を一画面分左に移動(&U)";
            this.menuItem_View_LeftPage.Click += new System.EventHandler(this.menuItem_View_LeftPage_Click);
            // 
            // menuItem_View_RightPage
            // 
            this.menuItem_View_RightPage.Index = 4;
            this.menuItem_View_RightPage.Text = "表示範囲を一画面分右に移動(&D)";
            this.menuItem_View_RightPage.Click += new System.EventHandler(this.menuItem_View_RightPage_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 5;
            this.menuItem13.Text = "-";
            // 
            // menuItem_View_LeftAll
            // 
            this.menuItem_View_LeftAll.Index = 6;
            this.menuItem_View_LeftAll.Text = "表示範囲を一番左に移動(&H)";
            this.menuItem_View_LeftAll.Click += new System.EventHandler(this.menuItem_LeftAll_Click);
            // 
            // menuItem_View_RightAll
            // 
            this.menuItem_View_RightAll.Index = 7;
            this.menuItem_View_RightAll.Text = "表示範囲を一番右に移動(&E)";
            this.menuItem_View_RightAll.Click += new System.EventHandler(this.menuItem_RightAll_Click);
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 8;
            this.menuItem18.Text = "-";
            // 
            // menuItem_View_ActiveLeft
            // 
            this.menuItem_View_ActiveLeft.Index = 9;
            this.menuItem_View_ActiveLeft.Text = "一つ左のファイルを選択(&P)";
            this.menuItem_View_ActiveLeft.Click += new System.EventHandler(this.menuItem_View_ActiveLeft_Click);
            // 
            // menuItem_View_ActiveRight
            // 
            this.menuItem_View_ActiveRight.Index = 10;
            this.menuItem_View_ActiveRight.Text = "一つ右のファイルを選択(&N)";
            this.menuItem_View_ActiveRight.Click += new System.EventHandler(this.menuItem_View_ActiveRight_Click);
            // 
            // menuItem_Tool
            // 
            this.menuItem_Tool.Index = 3;
            this.menuItem_Tool.Text = "ツール(&T)";
            this.menuItem_Tool.Popup += new System.EventHandler(this.menuItem_Tool_Popup);
            // 
            // menuItem_Config
            // 
            this.menuItem_Config.Index = 4;
            this.menuItem_Config.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Config_ViewADD,
            this.menuItem_Config_ViewRemove,
            this.menuItem5,
            this.menuItem_Config_FixViewRangeView,
            this.menuItem11,
            this.menuItem_Config_ShowOutlineView,
            this.menuItem_Config_ShowTitle,
            this.menuItem_Config_ShowLineNumber,
            this.menuItem_Config_SyncHorizontal,
            this.menuItem_Config_SyncMode,
            this.menuItem21,
            this.menuItem_Config_CaretText,
            this.menuItem17,
            this.menuItem_Config_FindDiff,
            this.menuItem1,
            this.menuItem_Config_InputFilter,
            this.menuItem_Config_CompareFilter,
            this.menuItem_Config_Encoding,
            this.menuItem7,
            this.menuItem_Config_EditFilter,
            this.menuItem_Config_Config});
            this.menuItem_Config.Text = "設定(&C)";
            // 
            // menuItem_Config_ViewADD
            // 
            this.menuItem_Config_ViewADD.Index = 0;
            this.menuItem_Config_ViewADD.Text = "表示ファイル数を増やす(&A)";
            this.menuItem_Config_ViewADD.Click += new System.EventHandler(this.menuItem_Config_ViewADD_Click);
            // 
            // menuItem_Config_ViewRemove
            // 
            this.menuItem_Config_ViewRemove.Index = 1;
            this.menuItem_Config_ViewRemove.Text = "表示ファイル数を減らす(&D)";
            this.menuItem_Config_ViewRemove.Click += new System.EventHandler(this.menuItem_Config_ViewRemove_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 2;
            this.menuItem5.Text = "-";
            // 
            // menuItem_Config_FixViewRangeView
            // 
            this.menuItem_Config_FixViewRangeView.Index = 3;
            this.menuItem_Config_FixViewRangeView.Text = "表示範囲ビューを固定する(&R)";
            this.menuItem_Config_FixViewRangeView.Click += new System.EventHandler(this.menuItem_Config_FixViewRangeView_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 4;
            this.menuItem11.Text = "-";
            // 
            // menuItem_Config_ShowOutlineView
            // 
            this.menuItem_Config_ShowOutlineView.Index = 5;
            this.menuItem_Config_ShowOutlineView.Text = "差分概要を表示する(&O)";
            this.menuItem_Config_ShowOutlineView.Click += new System.EventHandler(this.menuItem_Config_ShowOutlineView_Click);
            // 
            // menuItem_Config_ShowTitle
            // 
            this.menuItem_Config_ShowTitle.Index = 6;
            this.menuItem_Config_ShowTitle.Text = "タイトルを表示する(&T)";
            this.menuItem_Config_ShowTitle.Click += new System.EventHandler(this.menuItem_Config_ShowTitle_Click);
            // 
            // menuItem_Config_ShowLineNumber
            // 
            this.menuItem_Config_ShowLineNumber.Index = 7;
            this.menuItem_Config_ShowLineNumber.Text = "行番号を表示する(&L)";
            this.menuItem_Config_ShowLineNumber.Click += new System.EventHandler(this.menuItem_Config_ShowLineNumber_Click);
            // 
            // menuItem_Config_SyncHorizontal
            // 
            this.menuItem_Config_SyncHorizontal.Index = 8;
            this.menuItem_Config_SyncHorizontal.Text = "横スクロール連動(&H)";
            this.menuItem_Config_SyncHorizontal.Click += new System.EventHandler(this.menuItem_Config_SyncHorizontal_Click);
            // 
            // menuItem_Config_SyncMode
            // 
            this.menuItem_Config_SyncMode.Index = 9;
            this.menuItem_Config_SyncMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Config_SyncMode_Cursor,
            this.menuItem_Config_SyncMode_DiffGroup});
            this.menuItem_Config_SyncMode.Text = "縦スクロール連動(&V)";
            // 
            // menuItem_Config_SyncMode_Cursor
            // 
            this.menuItem_Config_SyncMode_Cursor.Index = 0;
            this.menuItem_Config_SyncMode_Cursor.RadioCheck = true;
            this.menuItem_Config_SyncMode_Cursor.Text = "カーソル位置(&C)";
            this.menuItem_Config_SyncMode_Cursor.Click += new System.EventHandler(this.menuItem_Config_SyncMode_Cursor_Click);
            // 
            // menuItem_Config_SyncMode_DiffGroup
            // 
            this.menuItem_Config_SyncMode_DiffGroup.Index = 1;
            this.menuItem_Config_SyncMode_DiffGroup.RadioCheck = true;
            this.menuItem_Config_SyncMode_DiffGroup.Text = "差分の先頭(&D)";
            this.menuItem_Config_SyncMode_DiffGroup.Click += new System.EventHandler(this.menuItem_Config_SyncMode_DiffGroup_Click);
            // 
            // menuItem21
            // 
            this.menuItem21.Index = 10;
            this.menuItem21.Text = "-";
            // 
            // menuItem_Config_CaretText
            // 
            this.menuItem_Config_CaretText.Index = 11;
            this.menuItem_Config_CaretText.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Config_CaretText_ByCharCount,
            this.menuItem_Config_CaretText_ByWidth});
            this.menuItem_Config_CaretText.Text = "カーソル位置表示(&U)";
            // 
            // menuItem_Config_CaretText_ByCharCount
            // 
            this.menuItem_Config_CaretText_ByCharCount.Index = 0;
            this.menuItem_Config_CaretText_ByCharCount.Text = "文字数単位(&C)";
            this.menuItem_Config_CaretText_ByCharCount.Click += new System.EventHandler(this.menuItem_Config_CaretText_ByCharCount_Click);
            // 
            // menuItem_Config_CaretText_ByWidth
            // 
            this.menuItem_Config_CaretText_ByWidth.Index = 1;
            this.menuItem_Config_CaretText_ByWidth.Text = "半角文字の幅単位(&W)";
            this.menuItem_Config_CaretText_ByWidth.Click += new System.EventHandler(this.menuItem_Config_CaretText_ByWidth_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.Index = 12;
            this.menuItem17.Text = "-";
            // 
            // menuItem_Config_FindDiff
            // 
            this.menuItem_Config_FindDiff.Index = 13;
            this.menuItem_Config_FindDiff.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Config_FindDiff_Both,
            this.menuItem_Config_FindDiff_Left,
            this.menuItem_Config_FindDiff_Right});
            this.menuItem_Config_FindDiff.Text = "相違点検索設定(&S)";
            // 
            // menuItem_Config_FindDiff_Both
            // 
            this.menuItem_Config_FindDiff_Both.Checked = true;
            this.menuItem_Config_FindDiff_Both.Index = 0;
            this.menuItem_Config_FindDiff_Both.RadioCheck = true;
            this.menuItem_Config_FindDiff_Both.Text = "両方の相違点を検索(&B)";
            this.menuItem_Config_FindDiff_Both.Click += new System.EventHandler(this.menuItem_Config_FindDiff_Both_Click);
            // 
            // menuItem_Config_FindDiff_Left
            // 
            this.menuItem_Config_FindDiff_Left.Index = 1;
            this.menuItem_Config_FindDiff_Left.RadioCheck = true;
            this.menuItem_Config_FindDiff_Left.Text = "左の相違点を検索(&L)";
            this.menuItem_Config_FindDiff_Left.Click += new System.EventHandler(this.menuItem_Config_FindDiff_Left_Click);
            // 
            // menuItem_Config_FindDiff_Right
            // 
            this.menuItem_Config_FindDiff_Right.Index = 2;
            this.menuItem_Config_FindDiff_Right.RadioCheck = true;
            this.menuItem_Config_FindDiff_Right.Text = "右の相違点を検索(&R)";
            this.menuItem_Config_FindDiff_Right.Click += new System.EventHandler(this.menuItem_Config_FindDiff_Right_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 14;
            this.menuItem1.Text = "-";
            // 
            // menuItem_Config_InputFilter
            // 
            this.menuItem_Config_InputFilter.Index = 15;
            this.menuItem_Config_InputFilter.Text = "入力フィルタ(&I)";
            // 
            // menuItem_Config_CompareFilter
            // 
            this.menuItem_Config_CompareFilter.Index = 16;
            this.menuItem_Config_CompareFilter.Text = "比較フィルタ(&M)";
            // 
            // menuItem_Config_Encoding
            // 
            this.menuItem_Config_Encoding.Index = 17;
            this.menuItem_Config_Encoding.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Config_Encoding_Auto,
            this.menuItem20,
            this.menuItem_Config_Encoding_ShiftJIS,
            this.menuItem_Config_Encoding_JIS,
            this.menuItem_Config_Encoding_EUC_JP,
            this.menuItem_Config_Encoding_utf8,
            this.menuItem_Config_Encoding_utf16,
            this.menuItem_Config_Encoding_utf16be,
            this.menuItem_Config_Encoding_others});
            this.menuItem_Config_Encoding.Text = "開くファイルの文字コード(&E)";
            // 
            // menuItem_Config_Encoding_Auto
            // 
            this.menuItem_Config_Encoding_Auto.Checked = true;
            this.menuItem_Config_Encoding_Auto.Index = 0;
            this.menuItem_Config_Encoding_Auto.RadioCheck = true;
            this.menuItem_Config_Encoding_Auto.Text = "自動選択(&A)";
            this.menuItem_Config_Encoding_Auto.Click += new System.EventHandler(this.menuItem_Config_Encoding_Auto_Click);
            // 
            // menuItem20
            // 
            this.menuItem20.Index = 1;
            this.menuItem20.Text = "-";
            // 
            // menuItem_Config_Encoding_ShiftJIS
            // 
            this.menuItem_Config_Encoding_ShiftJIS.Index = 2;
            this.menuItem_Config_Encoding_ShiftJIS.RadioCheck = true;
            this.menuItem_Config_Encoding_ShiftJIS.Text = "&shift-jis";
            this.menuItem_Config_Encoding_ShiftJIS.Click += new System.EventHandler(this.menuItem_Config_Encoding_ShiftJIS_Click);
            // 
            // menuItem_Config_Encoding_JIS
            // 
            this.menuItem_Config_Encoding_JIS.Index = 3;
            this.menuItem_Config_Encoding_JIS.RadioCheck = true;
            this.menuItem_Config_Encoding_JIS.Text = "iso-2022-jp(&jis)";
            this.menuItem_Config_Encoding_JIS.Click += new System.EventHandler(this.menuItem_Config_Encoding_JIS_Click);
            // 
            // menuItem_Config_Encoding_EUC_JP
            // 
            this.menuItem_Config_Encoding_EUC_JP.Index = 4;
            this.menuItem_Config_Encoding_EUC_JP.RadioCheck = true;
            this.menuItem_Config_Encoding_EUC_JP.Text = "&euc-jp";
            this.menuItem_Config_Encoding_EUC_JP.Click += new System.EventHandler(this.menuItem_Config_Encoding_EUC_JP_Click);
            // 
            // menuItem_Config_Encoding_utf8
            // 
            this.menuItem_Config_Encoding_utf8.Index = 5;
            this.menuItem_Config_Encoding_utf8.RadioCheck = true;
            this.menuItem_Config_Encoding_utf8.Text = "&utf-8";
            this.menuItem_Config_Encoding_utf8.Click += new System.EventHandler(this.menuItem_Config_Encoding_utf8_Click);
            // 
            // menuItem_Config_Encoding_utf16
            // 
            this.menuItem_Config_Encoding_utf16.Index = 6;
            this.menuItem_Config_Encoding_utf16.RadioCheck = true;
            this.menuItem_Config_Encoding_utf16.Text = "u&tf-16";
            this.menuItem_Config_Encoding_utf16.Click += new System.EventHandler(this.menuItem_Config_Encoding_utf16_Click);
            // 
            // menuItem_Config_Encoding_utf16be
            // 
            this.menuItem_Config_Encoding_utf16be.Index = 7;
            this.menuItem_Config_Encoding_utf16be.RadioCheck = true;
            this.menuItem_Config_Encoding_utf16be.Text = "utf-16&be";
            this.menuItem_Config_Encoding_utf16be.Click += new System.EventHandler(this.menuItem_Config_Encoding_utf16be_Click);
            // 
            // menuItem_Config_Encoding_others
            // 
            this.menuItem_Config_Encoding_others.Index = 8;
            this.menuItem_Config_Encoding_others.RadioCheck = true;
            this.menuItem_Config_Encoding_others.Text = "その他(&O)...";
            this.menuItem_Config_Encoding_others.Click += new System.EventHandler(this.menuItem_Config_Encoding_others_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 18;
            this.menuItem7.Text = "-";
            // 
            // menuItem_Config_EditFilter
            // 
            this.menuItem_Config_EditFilter.Index = 19;
            this.menuItem_Config_EditFilter.Text = "フィルタの編集(&F)...";
            this.menuItem_Config_EditFilter.Click += new System.EventHandler(this.menuItem_Config_EditFilter_Click);
            // 
            // menuItem_Config_Config
            // 
            this.menuItem_Config_Config.Index = 20;
            this.menuItem_Config_Config.Text = "設定(&C)...";
            this.menuItem_Config_Config.Click += new System.EventHandler(this.menuItem_Config_Config_Click);
            // 
            // menuItem_Help
            // 
            this.menuItem_Help.Index = 5;
            this.menuItem_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_Help_Manual,
            this.menuItem_Help_Version});
            this.menuItem_Help.Text = "ヘルプ(&H)";
            // 
            // menuItem_Help_Manual
            // 
            this.menuItem_Help_Manual.Index = 0;
            this.menuItem_Help_Manual.Text = "取扱説明書(&M)...";
            this.menuItem_Help_Manual.Click += new System.EventHandler(this.menuItem_Help_Manual_Click);
            // 
            // menuItem_Help_Version
            // 
            this.menuItem_Help_Version.Index = 1;
            this.menuItem_Help_Version.Text = "バージョン情報(&A)...";
            this.menuItem_Help_Version.Click += new System.EventHandler(this.menuItem_Help_Version_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 371);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel_Title,
            this.statusBarPanel_Cursel,
            this.statusBarPanel_CharCode,
            this.statusBarPanel_Encoding});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(576, 22);
            this.statusBar.TabIndex = 0;
            this.statusBar.PanelClick += new System.Windows.Forms.StatusBarPanelClickEventHandler(this.statusBar_PanelClick);
            // 
            // statusBarPanel_Title
            // 
            this.statusBarPanel_Title.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel_Title.Name = "statusBarPanel_Title";
            this.statusBarPanel_Title.Width = 309;
            // 
            // statusBarPanel_Cursel
            // 
            this.statusBarPanel_Cursel.Name = "statusBarPanel_Cursel";
            // 
            // statusBarPanel_CharCode
            // 
            this.statusBarPanel_CharCode.MinWidth = 4;
            this.statusBarPanel_CharCode.Name = "statusBarPanel_CharCode";
            this.statusBarPanel_CharCode.Width = 50;
            // 
            // statusBarPanel_Encoding
            // 
            this.statusBarPanel_Encoding.Name = "statusBarPanel_Encoding";
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "全てのファイル|*.*";
            this.openFileDialog.Multiselect = true;
            // 
            // panel_AllFileView
            // 
            this.panel_AllFileView.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_AllFileView.Location = new System.Drawing.Point(0, 0);
            this.panel_AllFileView.Name = "panel_AllFileView";
            this.panel_AllFileView.Size = new System.Drawing.Size(576, 8);
            this.panel_AllFileView.TabIndex = 1;
            // 
            // splitter_AllFileView
            // 
            this.splitter_AllFileView.ContextMenu = this.contextMenu_AllFileView;
            this.splitter_AllFileView.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter_AllFileView.Location = new System.Drawing.Point(0, 8);
            this.splitter_AllFileView.MinSize = 0;
            this.splitter_AllFileView.Name = "splitter_AllFileView";
            this.splitter_AllFileView.Size = new System.Drawing.Size(576, 3);
            this.splitter_AllFileView.TabIndex = 2;
            this.splitter_AllFileView.TabStop = false;
            // 
            // contextMenu_AllFileView
            // 
            this.contextMenu_AllFileView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem_AllFileView_LockSize});
            // 
            // menuItem_AllFileView_LockSize
            // 
            this.menuItem_AllFileView_LockSize.Index = 0;
            this.menuItem_AllFileView_LockSize.Text = "サイズを固定する(&F)";
            this.menuItem_AllFileView_LockSize.Click += new System.EventHandler(this.menuItem_AllFileView_LockSize_Click);
            // 
            // panel_Left
            // 
            this.panel_Left.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel_Left.Location = new System.Drawing.Point(0, 11);
            this.panel_Left.Name = "panel_Left";
            this.panel_Left.Size = new System.Drawing.Size(0, 360);
            this.panel_Left.TabIndex = 4;
            // 
            // splitter_Left
            // 
            this.splitter_Left.Enabled = false;
            this.splitter_Left.Location = new System.Drawing.Point(0, 11);
            this.splitter_Left.MinExtra = 0;
            this.splitter_Left.MinSize = 0;
            this.splitter_Left.Name = "splitter_Left";
            this.splitter_Left.Size = new System.Drawing.Size(3, 360);
            this.splitter_Left.TabIndex = 5;
            this.splitter_Left.TabStop = false;
            // 
            // panel_Right
            // 
            this.panel_Right.Controls.Add(this.panel_Main);
            this.panel_Right.Controls.Add(this.splitter_Bottom);
            this.panel_Right.Controls.Add(this.panel_Bottom);
            this.panel_Right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Right.Location = new System.Drawing.Point(3, 11);
            this.panel_Right.Name = "panel_Right";
            this.panel_Right.Size = new System.Drawing.Size(573, 360);
            this.panel_Right.TabIndex = 6;
            // 
            // panel_Main
            // 
            this.panel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Main.Location = new System.Drawing.Point(0, 0);
            this.panel_Main.Name = "panel_Main";
            this.panel_Main.Size = new System.Drawing.Size(573, 357);
            this.panel_Main.TabIndex = 2;
            // 
            // splitter_Bottom
            // 
            this.splitter_Bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter_Bottom.Enabled = false;
            this.splitter_Bottom.Location = new System.Drawing.Point(0, 357);
            this.splitter_Bottom.MinExtra = 0;
            this.splitter_Bottom.MinSize = 0;
            this.splitter_Bottom.Name = "splitter_Bottom";
            this.splitter_Bottom.Size = new System.Drawing.Size(573, 3);
            this.splitter_Bottom.TabIndex = 1;
            this.splitter_Bottom.TabStop = false;
            // 
            // panel_Bottom
            // 
            this.panel_Bottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel_Bottom.Location = new System.Drawing.Point(0, 360);
            this.panel_Bottom.Name = "panel_Bottom";
            this.panel_Bottom.Size = new System.Drawing.Size(573, 0);
            this.panel_Bottom.TabIndex = 0;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(576, 393);
            this.Controls.Add(this.panel_Right);
            this.Controls.Add(this.splitter_Left);
            this.Controls.Add(this.panel_Left);
            this.Controls.Add(this.splitter_AllFileView);
            this.Controls.Add(this.panel_AllFileView);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(280, 200);
            this.Name = "MainForm";
            this.Text = "Rekisa 差分表示アプリケーション";
            this.Closed += new System.EventHandler(this.MainForm_Closed);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Move += new System.EventHandler(this.MainForm_Move);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Title)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Cursel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_CharCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel_Encoding)).EndInit();
            this.panel_Right.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region コマンド

        #region ファイル
        /// <summary>
        /// Opening another window is left to the program object, which owns all windows.
        /// </summary>
        private void menuItem_File_NewWindow_Click(object sender, EventArgs e) {
            program.NewWindow();
        }
        // 開く
        private void menuItem_File_Open_Click(object sender, System.EventArgs e) {
            if (openFileDialog.ShowDialog() != DialogResult.OK) {
                return;
            }

            // Each selected file becomes a TextItem with the current encoding list and the current
            // input and compare filters.
            TextItem[] list = 
                new TextItem[openFileDialog.FileNames.Length];

            for (int i = 0; i < list.Length; i++) {
                list[i] = new TextItem(
                    new TextSource_File(openFileDialog.FileNames[i], openEncodings),
                    config.InputFilterConfig.InputFilter,
                    config.InputFilterConfig.CompareFilter);
            }

            // New items go in at the active view's position. With no active view, ActiveViewIndex
            // is -1, and Math.Max turns it into 0, the front.
            viewManager.Insert(Math.Max(0, viewManager.ActiveViewIndex), list);
        }

        // 名前を入力して開く
        private void menuItem_File_InputOpen_Click(object sender, System.EventArgs e) {
            CmdLineInputForm form = new CmdLineInputForm();

            // A saved width of -1 means no size has been recorded yet, so the dialog keeps its
            // designed size.
            if (config.CmdLineInputFormConfig.WindowSize.Width != -1) {
                form.Size = config.CmdLineInputFormConfig.WindowSize;
                // Mono scales a form by its font when it is first shown (AutoScaleBaseSize), so
                // the saved size is set again.
                form.Load += delegate { form.Size = config.CmdLineInputFormConfig.WindowSize; };
            }
            // The last accepted command line is offered again for editing.
            form.CmdLine = config.CmdLineInputFormConfig.LastCommandLine;
            
            // An accepted command line goes through the same save-and-parse path as at startup,
            // and any parse or open error is shown instead of propagating.
            if (form.ShowDialog(this) == DialogResult.OK) {
                try {
                    string[] args = form.CmdLine;
                    if (config.DebugConfig.SaveCmdLine) {
                        DebugUtility.SaveCmdLine(args);
                    }
                    if (args.Length != 0) {
                        config.CmdLineInputFormConfig.LastCommandLine = args;
                    }

                    ArgumentParser argParser = new ArgumentParser(args, 
                        config.DataManagerConfig.OpenEncoding, 
                        config.InputFilterConfig.InputFilter.Id,
                        config.InputFilterConfig.CompareFilter.Id,
                        config.InputFilterConfig.FilterList);
                    Open(argParser.OpenInfo);
                }
                catch (Exception ex) {
                    MessageBox.Show(this, ex.Message, "エラー");
                }
            }
            // The dialog size is remembered whether the user accepted or cancelled.
            config.CmdLineInputFormConfig.WindowSize = form.Size;
        }

        // クリップボードから開く
        private void menuItem_File_Paste_Click(object sender, System.EventArgs e) {
            // File names on the clipboard take precedence over clipboard text. Every exception is
            // swallowed, so a failed paste does nothing.
            try {
                string[] fileNames = (string[])System.Windows.Forms.Clipboard.GetData(DataFormats.FileDrop);
            
                if (fileNames != null) {
                    List<TextItem> list = new List<TextItem>();
                    for (int i = 0; i < fileNames.Length; i++) {
                        // Paths that are not existing files are skipped, directories included, so
                        // the list may be shorter than the clipboard contents or even empty.
                        if (File.Exists(fileNames[i])) {
                            list.Add(
                                new TextItem(
                                    new TextSource_File(fileNames[i], openEncodings),
                                    config.InputFilterConfig.InputFilter,
                                    config.InputFilterConfig.CompareFilter));
                        }
                    }
                    viewManager.Insert(Math.Max(0, viewManager.ActiveViewIndex), list.ToArray());
                }
                else {
                    // With no file list, the clipboard text becomes an in-memory source whose name
                    // carries the current time, so repeated pastes get distinct titles.
                    string cbString = System.Windows.Forms.Clipboard.GetText();
                    if (cbString != null) {
                        string name = String.Format("クリップボード:{0}", DateTime.Now);
                        TextSource textSource = 
                            new TextSource_String(name, cbString);
                        TextItem textItem = 
                            new TextItem(textSource, config.InputFilterConfig.InputFilter, config.InputFilterConfig.CompareFilter);
                        
                        int viewIndex = Math.Max(0, viewManager.ActiveViewIndex);
                        viewManager.Insert(viewIndex, new TextItem[] { textItem });
                        // Only the text path makes the inserted view active; pasted files are
                        // inserted without changing the active view.
                        viewManager.SetActiveView(viewIndex);
                    }
                }
            }
            catch {
            }
        }

        // 再読込
        private void menuItem_File_Reload_Click(object sender, EventArgs e) {
            mainView.Reload();
        }
        // 全て再読込
        private void menuItem_File_ReloadAll_Click(object sender, EventArgs e) {
            mainView.ReloadAll();
        }
        // 現在の設定で再読込
        private void menuItem_File_ReloadNew_Click(object sender, EventArgs e) {
            // The active item first receives the current encoding setting and filters and is then
            // reloaded, so it is reread as if newly opened.
            RekisaLib.Text.TextItem item = mainView.ViewManager.ActiveTextItem;
            item.SetSourceEncoding(AppUtility.String_to_EncodingList(config.DataManagerConfig.OpenEncoding));
            item.InputFilter = this.config.InputFilterConfig.InputFilter;
			item.CompareFilter = this.config.InputFilterConfig.CompareFilter;
            mainView.Reload();
        }
        // 現在の設定で全て再読込
        private void menuItem_File_ReloadNewAll_Click(object sender, EventArgs e) {

            // Every item in the data manager is updated, not just the visible ones, before
            // ReloadAll.
            int count = dataManager.Count;
            for (int i = 0; i < count; i++) {
                RekisaLib.Text.TextItem item = dataManager.GetTextItem(i);
                item.SetSourceEncoding(AppUtility.String_to_EncodingList(config.DataManagerConfig.OpenEncoding));
                item.InputFilter = this.config.InputFilterConfig.InputFilter;
				item.CompareFilter = this.config.InputFilterConfig.CompareFilter;
            }
            mainView.ReloadAll();
        }

        // 閉じる
        private void menuItem_File_Close_Click(object sender, System.EventArgs e) {
            // ActiveViewIndex counts from the first visible view, so the item removed is ViewFirst
            // + vi. Example: ViewFirst 3 and vi 1 remove item 4.
            int vi = viewManager.ActiveViewIndex;
            if (vi == -1) {
                return;
            }

            dataManager.Remove(viewManager.ViewFirst + vi, 1);
        }

        // 全てのファイルを閉じる
        private void menuItem_File_CloseAll_Click(object sender, System.EventArgs e) {
            CloseAll();
        }

        // ファイル出力
        private void menuItem_File_Output_Click(object sender, System.EventArgs e) {
			// Any failure here, including in the dialog, report writing or painting, is shown with
			// the full exception text.
			try {
				if (outputFileDialog == null) {
					outputFileDialog = new SaveFileDialog();
					outputFileDialog.Filter = 
						"テキストファイル (*.txt)|*.txt|" + 
						"拡張 Windows メタファイル[EMFのみ] (*.emf)|*.emf|" +
						"拡張 Windows メタファイル[EMF,EMF+] (*.emf)|*.emf|" +
						"拡張 Windows メタファイル[EMF+のみ] (*.emf)|*.emf|" +
						"ビットマップ イメージ (*.bmp)|*.bmp|" +
						"Portable Network Graphics (*.png)|*.png|" +
						"全てのファイル (*.*)|*.*";
					// FilterIndex is 1-based, so 7 selects the last entry, "all files", as the
					// initial choice.
					outputFileDialog.FilterIndex = 7;
					outputFileDialog.Title = "ファイル出力";
				}

				if (outputFileDialog.ShowDialog() != DialogResult.OK) {
					return;
				}
				// With "all files" chosen, the extension picks the format. .emf maps to the dual
				// EMF/EMF+ entry (3), .bmp to 5 and .png to 6. Any other name gets the text
				// report (1).
				int filterIndex = outputFileDialog.FilterIndex;
				if (filterIndex == 7) {
					string fileName = outputFileDialog.FileName.ToLower();
					if (fileName.EndsWith("emf")) {
						filterIndex = 3;
					}
					else if (fileName.EndsWith("bmp")) {
						filterIndex = 5;
					}
					else if (fileName.EndsWith("png")) {
						filterIndex = 6;
					}
					else {
						filterIndex = 1;
					}
				}

				// Case 1 writes the text report; cases 2 to 4 paint the main view as EMF with the
				// chosen record type; 5 and 6 paint it as BMP or PNG.
				switch (filterIndex) {
					case 1 :
						// The report covers only the visible range of items, from ViewFirst for
						// ViewCount items.
						ReportFileMaker maker = new ReportFileMaker(
							dataManager, new IntRange(viewManager.ViewFirst, viewManager.ViewCount));
						using (TextWriter writer = new StreamWriter(outputFileDialog.FileName)) {
							// This local config is a report setting object that hides the form's
							// config field inside this case; it asks for one padding line.
							ReportFileMaker.FCTypeReportConfig config = new ReportFileMaker.FCTypeReportConfig();
							config.PaddingLineCount = 1;
							maker.SaveFCTypeReport(writer, config);
						}
						break;
					case 2:
						mainView.PaintToFile(outputFileDialog.FileName,
							System.Drawing.Imaging.ImageFormat.Emf,
							System.Drawing.Imaging.EmfType.EmfOnly);
						break;
					case 3:
						mainView.PaintToFile(outputFileDialog.FileName,
							System.Drawing.Imaging.ImageFormat.Emf,
							System.Drawing.Imaging.EmfType.EmfPlusDual);
						break;
					case 4:
						mainView.PaintToFile(outputFileDialog.FileName,
							System.Drawing.Imaging.ImageFormat.Emf,
							System.Drawing.Imaging.EmfType.EmfPlusOnly);
						break;
					case 5:
						mainView.PaintToFile(outputFileDialog.FileName,
							System.Drawing.Imaging.ImageFormat.Bmp,
							System.Drawing.Imaging.EmfType.EmfPlusOnly);
						break;
					case 6:
						mainView.PaintToFile(outputFileDialog.FileName,
							System.Drawing.Imaging.ImageFormat.Png,
							System.Drawing.Imaging.EmfType.EmfPlusOnly);
						break;
				}
			}
			catch (Exception ex) {
				MessageBox.Show(this, ex.ToString());
			}
        }

        // ファイル情報
        private void menuItem_File_FileInfo_Click(object sender, System.EventArgs e) {
            // With no active view there is no item to describe.
            int vi = viewManager.ActiveViewIndex;
            if (vi == -1) {
                return;
            }

            // The property form receives the active item together with the diff entries at vi-1
            // and vi, the two neighbours of the active view.
            FilePropertyForm form = new FilePropertyForm(viewManager.ActiveTextItem,
                viewManagerEx.GetDiffItemEx(vi - 1),
                viewManagerEx.GetDiffItemEx(vi));
            form.ShowDialog(this);
        }

        // 履歴
        private void menuItem_File_History_Click(object sender, System.EventArgs e) {
            // The clicked item's Index is its position in the history submenu, which
            // History.SetMenu builds in the same order as the history indexer.
            try {
                MenuItem item = (MenuItem)sender;
                // All loaded items are cleared before the history entry is opened, so it replaces
                // the current set rather than adding to it.
                dataManager.Clear();
                history[item.Index].Open(viewManager, config.InputFilterConfig.FilterList);
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "エラー");
            }
        }
        
        // 終了
        private void menuItem_File_Exit_Click(object sender, EventArgs e) {
            // Close raises Closing, which records the current files to history and saves settings
            // through the Closed handler.
            Close();
        }

        // 全て終了
        private void menuItem_File_ExitAll_Click(object sender, EventArgs e) {
            program.Shutdown();
        }
        #endregion

        #region 編集
        // コピー
        private void menuItem_Edit_Copy_Click(object sender, System.EventArgs e) {
            mainView.Cmd_Copy();
        }

        // すべて選択
        private void menuItem_Edit_SelectAll_Click(object sender, System.EventArgs e) {
            // SelectAll is only called when a view is active.
            if (viewManager.ActiveViewIndex != -1) {
                viewManager.ActiveTextItem.SelectAll();
            }
        }
        
        // 検索
        private void menuItem_Edit_Find_Click(object sender, System.EventArgs e) {
            // The find form is created and placed only once. Later calls just show and activate it
            // where it was left.
            if (findForm == null) {
                findForm = new FindForm(config.FindConfig, viewManager);
                findForm.Owner = this;
                Rectangle screen = Screen.GetBounds(this);
                // It starts centred on the main window and is then clamped so it stays on the
                // screen bounds.
                findForm.Left = (Left + Right - findForm.Width) / 2;
                findForm.Top = (Top + Bottom - findForm.Height) / 2;
                findForm.Left = Math.Min(screen.Right - findForm.Width, findForm.Left);
                findForm.Left = Math.Max(findForm.Left, 0);
                findForm.Top = Math.Min(screen.Bottom - findForm.Height, findForm.Top);
                findForm.Top = Math.Max(findForm.Top, 0);
                // Above the main window is preferred, then below, then left, then right. Example:
                // main Top 300 and find height 200 give 200 <= 300, so Top becomes 100.
                if (findForm.Height <= Top) {
                    findForm.Top = Top - findForm.Height;
                }
                else if (Bottom + findForm.Height <= screen.Bottom) {
                    findForm.Top = Bottom;
                }
                else if (findForm.Width <= Left) {
                    findForm.Left = Left - findForm.Width;
                }
                else if (Right + findForm.Width <= screen.Right) {
                    findForm.Left = Right;
                }
            }
            findForm.Show();
            findForm.Activate();
        }

        // 次の差分
        private void menuItem_Edit_Next_Click(object sender, System.EventArgs e) {
            mainView.Cmd_FindNext();
        }
        
        // 前の差分
        private void menuItem_Edit_Prev_Click(object sender, System.EventArgs e) {
            mainView.Cmd_FindPrev();
        }
        // 現在の行の次の差分を探す
        private void menuItem_Edit_NextDiffChars_Click(object sender, EventArgs e) {
            mainView.Cmd_JumpNextDiffChars();
        }
        // 現在の行の前の差分を探す
        private void menuItem_Edit_PrevDiffChars_Click(object sender, EventArgs e) {
            mainView.Cmd_JumpPrevDiffChars();
        }
        // 左の相違点
        private void menuItem_Edit_FindDiff_Left_Click(object sender, System.EventArgs e) {
            // false searches the selection difference toward the left neighbour and true toward
            // the right; enablement is handled in UpdateControlEnable.
            viewManager.FindSelectionDiff(false);
        }

        // 右の相違点
        private void menuItem_Edit_FindDiff_Right_Click(object sender, System.EventArgs e) {
            viewManager.FindSelectionDiff(true);
        }

        // 検索の中断
        private void menuItem_Edit_FindStop_Click(object sender, System.EventArgs e) {
            viewManager.FindStop();
        }

        #endregion

        #region 表示範囲
        // 表示範囲左
        private void menuItem_View_LeftRange_Click(object sender, System.EventArgs e) {
            viewManager.MoveViewRange(-1);
        }

        // 表示範囲右
        private void menuItem_View_RightRange_Click(object sender, System.EventArgs e) {
            viewManager.MoveViewRange(1);
        }

        // 表示範囲左ページ
        private void menuItem_View_LeftPage_Click(object sender, System.EventArgs e) {
            // One page is the current number of visible views, so the range moves by that many
            // items.
            viewManager.MoveViewRange(-viewManager.ViewCount);
        }

        // 表示範囲右ページ
        private void menuItem_View_RightPage_Click(object sender, System.EventArgs e) {
            viewManager.MoveViewRange(viewManager.ViewCount);
        }

        // 表示範囲左端
        private void menuItem_LeftAll_Click(object sender, System.EventArgs e) {
            // The extreme int values are used as the step for the far-left and far-right commands.
            viewManager.MoveViewRange(int.MinValue);
        }

        // 表示範囲右端
        private void menuItem_RightAll_Click(object sender, System.EventArgs e) {
            viewManager.MoveViewRange(int.MaxValue);
        }

        // アクティブビュー左 
        private void menuItem_View_ActiveLeft_Click(object sender, System.EventArgs e) {
            // Moves the active view one position left or right.
            viewManager.SetActiveView_ByMove(-1);
        }
        // アクティブビュー右
        private void menuItem_View_ActiveRight_Click(object sender, System.EventArgs e) {
            viewManager.SetActiveView_ByMove(1);
        }
        #endregion

        #region ツールメニュー
        private void menuItem_Tool_X_OnClick(object sender, EventArgs e) {
            // The Tool submenu item's Index selects the tool, since UpdateToolMenu adds one item
            // per tool in ToolList order, hidden ones included.
            Config.ExternalToolConfig.ToolItem toolItem = config.ExternalToolConfig.ToolList[((MenuItem)sender).Index];

            try {
                // Rekisa $(...) variables are expanded first and environment %...% variables
                // second, for both the path and the arguments.
                string path = ExpandVariables(toolItem.Path);
                string args = ExpandVariables(toolItem.Args);

                Process proc = new Process();
                proc.StartInfo.FileName = Environment.ExpandEnvironmentVariables(path);
                proc.StartInfo.Arguments = Environment.ExpandEnvironmentVariables(args);
                // With shell execution the path may be any document or program the shell can open.
                // Start failures are shown, not thrown.
                proc.StartInfo.UseShellExecute = true;
                proc.Start();
            }
            catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "エラー");
            }
        }
        private void menuItem_Tool_Popup(object sender, EventArgs e) {
            // Each time the menu opens, every tool's variables are tried against the current
            // views. Tools whose expansion fails are disabled and show the error in double
            // brackets after their name.
            for (int i = 0; i < config.ExternalToolConfig.ToolList.Length; i++) {
                Config.ExternalToolConfig.ToolItem toolItem = config.ExternalToolConfig.ToolList[i];

                try {
                    ExpandVariables(toolItem.Path);
                    ExpandVariables(toolItem.Args);

                    menuItem_Tool.MenuItems[i].Enabled = true;
                    menuItem_Tool.MenuItems[i].Text = toolItem.Name;
                }
                catch (Exception ex) {
                    menuItem_Tool.MenuItems[i].Enabled = false;
                    menuItem_Tool.MenuItems[i].Text = toolItem.Name + " [[" + ex.Message + "]]";
                }
            }
        }
        /// <summary>
        /// Replaces every $(...) in the value with text derived from a view's item and throws with
        /// a message for an unknown or out-of-range variable. The inner text may have a
        /// "line/count-" prefix before a name of letters, digits, dots or plus signs.
        /// </summary>
        private string ExpandVariables(string value) {

            Regex variableRegex = new Regex(@"\$\(([^)]+)\)");
            // The prefix numbers use only the digits 1 to 9, so any number containing 0 fails to
            // match and is reported as a missing variable.
            Regex lineRegex = new Regex(@"^(([1-9]+)/([1-9]+)-)?([A-Za-z0-9.+]+)$");

            MatchCollection matches = variableRegex.Matches(value);

            string result = "";
            int lastIndex = 0;

            for (int i = 0; i < matches.Count; i++) {
                // Literal text between matches is copied unchanged.
                result += value.Substring(lastIndex, matches[i].Index - lastIndex);

                Match valueMatch = lineRegex.Match(matches[i].Groups[1].Value);

                if (! valueMatch.Success) {
                    throw new Exception("変数 \"" + matches[i].Groups[1] + "\" は存在しません。");
                }

                // ビュー番号決定
                int viewIndex = viewManager.ActiveViewIndex;
                // Groups[1] is the whole optional prefix. When it is empty, the variable refers to
                // the active view.
                if (valueMatch.Groups[1].Value.Length != 0) {
                    int viewCount = Convert.ToInt32(valueMatch.Groups[3].Value, 0x0a);	// 表示ビュー数
                    int line = Convert.ToInt32(valueMatch.Groups[2].Value, 0x0a);		// 選択ビューの表示ビュー内インデックス
                    
                    // The requested count is capped at the real view count, and zero visible views
                    // is an error.
                    viewCount = Math.Min(viewCount, viewManager.ViewCount);
                    if (viewCount == 0) {
                        throw new Exception("変数 \"" + matches[i].Groups[1] + "\" でビュー数が0になっています。");
                    }
                    if (line > viewCount) {
                        throw new Exception("変数 \"" + matches[i].Groups[1] + "\" で選択項目インデックスが範囲外です。");
                    }

                    // Picks the line-th view in a centred window of count views. Example: 4
                    // visible views and "$(1/2-PATH)" give (4-2+1)/2+0=1, the second view; "2/2"
                    // gives view 2.
                    viewIndex = (viewManager.ViewCount - viewCount + 1) / 2 + (line - 1);
                }
                // Without a prefix and with no active view, there is no item to read from.
                if (viewIndex == -1) {
                    throw new Exception("変数 \"" + matches[i].Groups[1] + "\" で選択項目インデックスが範囲外です。");
                }

                // The index counts from the first visible view, like ActiveViewIndex.
                TextItem textItem =	viewManagerEx.GetTextItem(viewIndex);
                // Groups[4] is the bare variable name without the prefix.
                string var = VariableNameToValue(textItem, valueMatch.Groups[4].Value);
                
                if (var == null) {
                    throw new Exception("変数 \"" + matches[i].Groups[1] + "\" は存在しません。");
                }
                                
                result += var;

                // The next slice of literal text starts just after this match.
                lastIndex = matches[i].Index + matches[i].Length;
            }
            // The text after the last match, or the whole value when nothing matched, finishes the
            // result.
            result += value.Substring(lastIndex);
            return result;
        }
        /// <summary>
        /// Maps a variable name to text for one item. Null means an unknown name, which the caller
        /// reports. PATH exists only for items backed by a local file.
        /// </summary>
        private string VariableNameToValue(TextItem textItem, string name) {
            switch (name){
                case "PATH":
                    if (textItem.LocalFilePath == null) {
                        throw new Exception("変数 \"" + name + "\" は存在しません。（元データがファイル以外です。）");
                    }
                    return textItem.LocalFilePath;
                case "NAME":
                    return textItem.FileTitle;
            }

            int offsetY = 0;
            if (name.EndsWith("+1")) {
                name = name.Substring(0, name.Length - 2);
                offsetY = 1;
            }

            switch (name){
                case "X":
                    offsetY += textItem.OriginalCaretPos.Column;
                    break;
                case "Y":
                    offsetY += textItem.OriginalCaretPos.Line;
                    break;
                case "VIEW.X":
                    offsetY += textItem.CaretState.CaretPos.Column;
                    break;
                case "VIEW.X_SINGLE_BYTE":
                    // The single-byte column needs loaded text, so the value is absent while the
                    // item is not ready.
                    if (! textItem.IsReady) {
                        return null;
                    }
                    // Empty text leaves the offset alone, yielding "0", or "1" with +1.
                    if (textItem.Text.Length != 0) {
                        offsetY += textItem.ToSingleByteColumn(textItem.CaretState.CaretPos.Pos);
                    }
                    break;
                case "VIEW.Y":
                    offsetY += textItem.CaretState.CaretPos.Line;
                    break;
                default:
                    return null;
            }
            return offsetY.ToString();
        }

        #endregion

        #region config
        // 表示ビュー数を増やす
        private void menuItem_Config_ViewADD_Click(object sender, System.EventArgs e) {
            // This does not refresh menu enablement itself. UpdateControlEnable does that when the
            // active view changes or work finishes.
            viewManager.ViewCountMax++;
        }

        // 表示ビュー数を減らす
        private void menuItem_Config_ViewRemove_Click(object sender, System.EventArgs e) {
            viewManager.ViewCountMax--;
        }

        // 表示範囲ビューを固定する
        private void menuItem_Config_FixViewRangeView_Click(object sender, System.EventArgs e) {
            // Same toggle as the range view's context-menu command, so the two check marks always
            // agree with the splitter state.
            splitter_AllFileView.Enabled = !splitter_AllFileView.Enabled;
            menuItem_AllFileView_LockSize.Checked = !splitter_AllFileView.Enabled;
            menuItem_Config_FixViewRangeView.Checked = !splitter_AllFileView.Enabled;
        }

        // 横スクロール連動
        private void menuItem_Config_SyncHorizontal_Click(object sender, EventArgs e) {
            // The view holds the setting; the check mark is read back from it.
            mainView.SyncHScroll = !mainView.SyncHScroll;
            menuItem_Config_SyncHorizontal.Checked = mainView.SyncHScroll;
        }

        // 縦スクロール連動(カーソル位置)
        private void menuItem_Config_SyncMode_Cursor_Click(object sender, EventArgs e) {
            mainView.SyncVScrollMode = SyncVScrollMode.Cursor;
            // Both sync modes behave as radio items, so the checks are recomputed from the view
            // rather than toggled.
            UpdateSyncModeCheck();
        }
        // 縦スクロール連動(差分)
        private void menuItem_Config_SyncMode_DiffGroup_Click(object sender, EventArgs e) {
            mainView.SyncVScrollMode = SyncVScrollMode.DiffGroup;
            UpdateSyncModeCheck();
        }

        // 入力フィルタの編集
        private void menuItem_Config_EditFilter_Click(object sender, System.EventArgs e) {
            // Editing is left to the filter config. Changes return through FilterListModified,
            // which rebuilds the filter submenus.
            config.InputFilterConfig.ShowConfig_OnClick(sender, e);
        }

        // 設定
        private void menuItem_Config_Config_Click(object sender, EventArgs e) {
            ConfigForm configForm = new ConfigForm(program, this.mainView, this.outlineView, this.config, this.mainMenu);
            if (configForm.ShowDialog() == DialogResult.OK) {
                // The dialog's config replaces the field. The follow-up calls reapply the parts
                // this form pushes into other objects itself: ready range, tool menu, shortcuts
                // and svn defaults.
                this.config = configForm.AppConfig;

                dataManager.SetReadyRange(
                    config.DataManagerConfig.ReadyRange, 
                    config.DataManagerConfig.CacheRange);

                UpdateToolMenu();

                config.MenuShortcutConfig.SetMenuShortcut(mainMenu);
                RekisaLib.Svn.SvnWrapper.DefaultSvnPath = config.ExternalToolConfig.SvnPath;
                RekisaLib.Svn.SvnWrapper.DefaultSvnLogEncoding = config.ExternalToolConfig.SvnLogEncoding;

                // RestorePosition may have changed, and it decides whether Size or ClientSize is
                // stored, so the size is saved again.
                SaveWindowSize();
            }
        }

        // 差分概要を表示する
        private void menuItem_Config_ShowOutlineView_Click(object sender, System.EventArgs e) {
            // Config is flipped first, and both the view and the check mark follow it.
            config.OutlineViewConfig.Visible = !config.OutlineViewConfig.Visible;
            outlineView.Visible = config.OutlineViewConfig.Visible;
            menuItem_Config_ShowOutlineView.Checked = config.OutlineViewConfig.Visible;
        }

        // タイトルを表示する        
        private void menuItem_Config_ShowTitle_Click(object sender, System.EventArgs e) {
            config.MainViewConfig.ShowTitle = !config.MainViewConfig.ShowTitle;
            // The whole view config is assigned again so the main view picks up the changed flag.
            mainView.ViewConfig = config.MainViewConfig;
            menuItem_Config_ShowTitle.Checked = config.MainViewConfig.ShowTitle;
        }

        // 行番号を表示する
        private void menuItem_Config_ShowLineNumber_Click(object sender, System.EventArgs e) {
            config.ViewDrawConfig.ShowLineNumber = !config.ViewDrawConfig.ShowLineNumber;
            // The draw config is assigned again so the line-number change takes effect.
            mainView.DrawConfig = config.ViewDrawConfig;
            menuItem_Config_ShowLineNumber.Checked = config.ViewDrawConfig.ShowLineNumber;
        }

        // 文字数単位（カーソル位置表示）
        private void menuItem_Config_CaretText_ByCharCount_Click(object sender, EventArgs e) {
            config.MainFormConfig.CaretTextType = Config.MainFormConfig.CaretTextTypes.ByCharCount;
            UpdateCaretTextCheck();
            // The caret panel is rebuilt at once so the new unit shows without moving the caret.
            UpdateStatusBarPanel_Cursel();
        }
        // 列単位（カーソル位置表示）
        private void menuItem_Config_CaretText_ByWidth_Click(object sender, EventArgs e) {
            config.MainFormConfig.CaretTextType = Config.MainFormConfig.CaretTextTypes.ByWidth;
            UpdateCaretTextCheck();
            UpdateStatusBarPanel_Cursel();
        }

        // 相違点検索設定
        private void menuItem_Config_FindDiff_Both_Click(object sender, System.EventArgs e) {
            config.MainViewConfig.FindDiffOption = TextView.FindDiffOption.Both;
            // Each option handler assigns the view config again and then refreshes the three radio
            // checks.
            mainView.ViewConfig = config.MainViewConfig;
            UpdateFindDiffOptionCheck();
        }
        private void menuItem_Config_FindDiff_Left_Click(object sender, System.EventArgs e) {
            config.MainViewConfig.FindDiffOption = TextView.FindDiffOption.Left;
            mainView.ViewConfig = config.MainViewConfig;
            UpdateFindDiffOptionCheck();
        }
        private void menuItem_Config_FindDiff_Right_Click(object sender, System.EventArgs e) {
            config.MainViewConfig.FindDiffOption = TextView.FindDiffOption.Right;
            mainView.ViewConfig = config.MainViewConfig;
            UpdateFindDiffOptionCheck();
        }

        // 文字コード
        private void menuItem_Config_Encoding_Auto_Click(object sender, System.EventArgs e) {
            // Null means auto-detect. Every encoding handler stores a name and lets
            // UpdateEncodingCheck recompute both the checks and openEncodings.
            config.DataManagerConfig.OpenEncoding = null;
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_ShiftJIS_Click(object sender, System.EventArgs e) {
            // These strings must match the cases in UpdateEncodingCheck exactly; any other name
            // checks the "others" item.
            config.DataManagerConfig.OpenEncoding = "Shift-JIS";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_JIS_Click(object sender, System.EventArgs e) {
            config.DataManagerConfig.OpenEncoding = "ISO-2022-JP";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_EUC_JP_Click(object sender, System.EventArgs e) {
            config.DataManagerConfig.OpenEncoding = "EUC-JP";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_utf8_Click(object sender, System.EventArgs e) {
            config.DataManagerConfig.OpenEncoding = "UTF-8";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_utf16_Click(object sender, System.EventArgs e) {
            config.DataManagerConfig.OpenEncoding = "UTF-16";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_utf16be_Click(object sender, System.EventArgs e) {
            config.DataManagerConfig.OpenEncoding = "UTF-16BE";
            UpdateEncodingCheck();
        }
        private void menuItem_Config_Encoding_others_Click(object sender, System.EventArgs e) {
            // Pre-fills the dialog with the current name unless auto is selected. The accepted
            // text goes unchanged to Encoding.GetEncoding through UpdateEncodingCheck.
            using (SelectEncodingForm form = new SelectEncodingForm()) {
                if (config.DataManagerConfig.OpenEncoding != null) {
                    form.textBox_Encoding.Text = config.DataManagerConfig.OpenEncoding;
                }
                if (form.ShowDialog(this) == DialogResult.OK) {
                    config.DataManagerConfig.OpenEncoding = form.textBox_Encoding.Text;
                    UpdateEncodingCheck();
                }
            }
        }
        #endregion

        #region ヘルプ
        private void menuItem_Help_Manual_Click(object sender, System.EventArgs e) {
            // appPath lives outside the try block so the error message shows the path as far as it
            // was built.
            string appPath = "";
            try {
                appPath = Assembly.GetAssembly(typeof(MainForm)).Location;
                appPath = Path.GetDirectoryName(appPath);
                // The manual path from config is resolved against the directory of this assembly.
                appPath = Path.Combine(appPath, config.ManualPath);
            
                Process proc = new Process();
                proc.StartInfo.FileName = appPath;
                proc.StartInfo.UseShellExecute = true;
                proc.Start();
            }
            catch (Exception ex) {
                MessageBox.Show(this, 
                    "取扱説明書 \"" + appPath + "\" が開けませんでした。\n\n" +
                    "詳細情報：\n" + 
                    ex.Message, "エラー");
            }
        }

        private void menuItem_Help_Version_Click(object sender, EventArgs e) {
            AboutDialog form = new AboutDialog();
            form.ShowDialog(this);
        }
        #endregion

        #region 表示範囲ビュー
        private void menuItem_AllFileView_LockSize_Click(object sender, System.EventArgs e) {
            // Mirrors the Config menu's fix command; the splitter's Enabled flag stays the single
            // source of the lock state.
            splitter_AllFileView.Enabled = !splitter_AllFileView.Enabled;   

            menuItem_AllFileView_LockSize.Checked = !splitter_AllFileView.Enabled;
            menuItem_Config_FixViewRangeView.Checked = !splitter_AllFileView.Enabled;
        }
        #endregion

        #endregion

        #region Activeイベント
        private void MainForm_Activated(object sender, EventArgs e) {
            // dataManager can still be null here because Show runs in the constructor before the
            // managers are created.
            if (config.DataManagerConfig.AutoUpdate
                && dataManager != null
            ) {
                // With auto update on, every item is checked each time the window is activated.
                dataManager.UpdateAll();
            }
        }
        #endregion

        #region フォームイベント
        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The window is hidden first, then CloseAll records the loaded files in history and
            // clears them before the Closed handler saves settings.
            Hide();
            CloseAll();
        }

        private void MainForm_Closed(object sender, EventArgs e) {
            if (findForm != null) {
                findForm.SaveFormItem();
            }
			// Position and normal size are already kept current by the Move and Resize handlers.
			// The remaining state is copied into config here and then written out.
			config.MainWindowState.IsMaximize = (WindowState == FormWindowState.Maximized);
            config.MainWindowState.AllFileViewHeight = panel_AllFileView.Height;
            config.MainWindowState.AllFileViewHeight_Locked = !splitter_AllFileView.Enabled;
            config.ErrorWindowSize = errorWindow.Size;
            config.MainViewConfig = mainView.ViewConfig;
            config.Save();
        }

        private void MainForm_Move(object sender, EventArgs e) {
            // Only a normal window records its position, so a maximized or minimized position
            // never overwrites the saved one.
            if (WindowState == FormWindowState.Normal) {
                config.MainWindowState.Position = Location;
            }
        }

        private void MainForm_Resize(object sender, EventArgs e) {
            SaveWindowSize();
        }
        private void statusBar_PanelClick(object sender, StatusBarPanelClickEventArgs e) {
            // Clicking the encoding panel cycles the active item through its first and next
            // encoding lists combined.
            if (e.StatusBarPanel == statusBarPanel_Encoding) {
                TextItem item = viewManager.ActiveTextItem;
                if (item == null) {
                    return;
                }

                List<Encoding> encListRT = new List<Encoding>();
                if (item.FirstEncodingList != null) {
                    encListRT.AddRange(item.FirstEncodingList);
                }
                if (item.NextEncodingList != null) {
                    encListRT.AddRange(item.NextEncodingList);
                }

                if (encListRT.Count != 0) {
                    // IndexOf returns -1 for an encoding not in the list, which becomes 0 after
                    // the increment. Example: list [A,B,C] with C current gives 2, then 3, which
                    // wraps to 0, so A.
                    int i = encListRT.IndexOf(item.Encoding);
                    i++;
                    if (i == encListRT.Count) {
                        i = 0;
                    }
                    // The item is reloaded only when SetSourceEncoding reports true, at absolute
                    // index ViewFirst + ActiveViewIndex.
                    if (item.SetSourceEncoding(new Encoding[] { encListRT[i] })) {
                        dataManager.Reload(viewManager.ViewFirst + viewManager.ActiveViewIndex, 1);
                    }
                }
            }
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Keys configured by the user are checked before the standard handling. The first
            // matching item invokes its menu command, and the key counts as handled.
            Config.ShortcutKey key = new Config.ShortcutKey(keyData, Control.ModifierKeys);
            foreach (Config.ShortcutItem item in config.MenuShortcutConfig.ItemList) {
                if (item.Key == key) {
                    item.Invoke(mainMenu);
                    return true;
                }
            }
            return base.ProcessCmdKey (ref msg, keyData);
        }

        private void OnActiveViewChanged(int oldIndex, int newIndex) {
            // OldActiveItem更新
            if (oldActiveTextItem != null) {
                // Handlers move from the previous active item to the new one, so only one item
                // drives the status bar at a time.
                oldActiveTextItem.ReadyTextEvent -= OnReadyActiveText;
                oldActiveTextItem.CaretStateChanged -= ActiveItem_CaretStateChanged;
            }

            // An index of -1 means no active view, so the title and panels are reset and no item
            // is tracked.
            if (newIndex == -1) {
                this.Text = "Rekisa 差分表示アプリケーション";
                this.statusBarPanel_Title.Text = "";
                this.statusBarPanel_Encoding.Text = "";
                oldActiveTextItem = null;
            }
            else {
                TextItem newOldActiveTextItem = viewManager.ActiveTextItem;
                newOldActiveTextItem.ReadyTextEvent += OnReadyActiveText;
                newOldActiveTextItem.CaretStateChanged += ActiveItem_CaretStateChanged;

                string title = newOldActiveTextItem.Title;
                this.Text = title + " - Rekisa";
                this.statusBarPanel_Title.Text = title;
                this.statusBarPanel_Encoding.Text = newOldActiveTextItem.EncodingName;

                this.oldActiveTextItem = newOldActiveTextItem;
            }
            // The caret and character panels read oldActiveTextItem, so they are refreshed only
            // after it has been updated.
            UpdateStatusBarPanel_Cursel();
            UpdateStatusBarPanel_CharCode();
            UpdateControlEnable();
        }

        private void ActiveItem_CaretStateChanged(RekisaLib.Text.CaretState oldCaret, RekisaLib.Text.CaretState newCaret) {
            // Caret moves are shown only for loaded text, because the width and character lookups
            // need it.
            if (viewManager.ActiveTextItem.IsReady) {
                UpdateStatusBarPanel_Cursel();
                UpdateStatusBarPanel_CharCode();
            }
        }
        private void UpdateStatusBarPanel_Cursel() {
            string text;
            if (oldActiveTextItem == null) {
                text = string.Empty;
            }
            else {
                CaretState state = oldActiveTextItem.CaretState;
                TextPos pos = state.CaretPos.Pos;

                switch (config.MainFormConfig.CaretTextType) {
                    case Config.MainFormConfig.CaretTextTypes.ByCharCount:
                        text = string.Format("{0:###0} 行 {1:###0} 字", pos.Line + 1, pos.Column + 1);
                        break;
                    case Config.MainFormConfig.CaretTextTypes.ByWidth:
                        string columnWidthStr;
                        if (oldActiveTextItem.IsReady) {
                            // The width unit converts the character position to a single-byte
                            // column, and it stays blank while the text is not ready.
                            int columnWidth = oldActiveTextItem.ToSingleByteColumn(pos) + 1;
                            columnWidthStr = string.Format("{0:###0}", columnWidth);
                        }
                        else {
                            columnWidthStr = string.Empty;
                        }
                        text = string.Format("{0:###0} 行 {1} 桁", pos.Line + 1, columnWidthStr);
                        break;
                    default:
                        text = string.Empty;
                        break;
                }
            }
            statusBarPanel_Cursel.Text = text;
        }
        /// <summary>
        /// Shows the caret character as a hex code of at least four digits. Example: 0x41 becomes
        /// "41" and then "U+0041", and 0x3042 shows as "U+3042".
        /// </summary>
        private void UpdateStatusBarPanel_CharCode() {
            string result = string.Empty;
            TextItem item = oldActiveTextItem;
            if (item != null) {
                if (item.IsReady) {
                    char? chr = item.GetCaretPosChar();
                    if (chr.HasValue) {
                        result = string.Format("{0:X}", (int)chr.Value);
                        result = "U+" + new string('0',  Math.Max(0, 4 - result.Length)) + result;
                    }
                }
            }
            statusBarPanel_CharCode.Text = result;
        }

        /// <summary>
        /// Work completion can change counts and ranges, so menu enablement is recomputed.
        /// </summary>
        void OnWorkFinished() {
            UpdateControlEnable();
        }

        /// <summary>
        /// Rebuilds the history submenu and then reapplies shortcuts, since the history items are
        /// created anew.
        /// </summary>
        void OnUpdateHistory(object sender, EventArgs e) {
            try {
                history.SetMenu(menuItem_File_History.MenuItems, 
                    new EventHandler(menuItem_File_History_Click));
                config.MenuShortcutConfig.SetMenuShortcut(mainMenu);
            }
            catch (Exception ex) {
                // On failure the history is cleared, with any error from clearing ignored, and the
                // full exception is shown.
                try {
                    history.Clear();
                }
                catch {
                }
                MessageBox.Show(this, 
                    "履歴データの読み込み中にエラーが発生しました。\n\n" + 
                    ex.ToString(), "エラー");
            }
        }

        void OnReadyActiveText(object sender, EventArgs e) {
            // エンコーディングの変更を反映するため、
            // スレッド越し(TextItem)ではなくEventで更新する。
            BeginInvoke(new EventHandler(OnReadyActiveText_Impl));
        }
        /// <summary>
        /// The active item is fetched again when this runs, because it may have changed or become
        /// null since the event was queued.
        /// </summary>
        void OnReadyActiveText_Impl(object sender, EventArgs e) {
            TextItem textItem = viewManager.ActiveTextItem;
            if (textItem != null) {
                statusBarPanel_Encoding.Text = textItem.EncodingName;
            }
        
            UpdateStatusBarPanel_Cursel();
            UpdateStatusBarPanel_CharCode();
        }

        void OnItemModify(int index, int length) {
            // Any insert or remove leaves Modify true when items remain and false when the data
            // manager is empty.
            Modify = (dataManager.Count != 0);
        }

        void OnErrorOccured() {
            // The error is handled later through BeginInvoke, where FixError runs on the form's
            // thread.
            BeginInvoke(new NoParamMethod(OnErrorOccured_Impl));
        }
        void OnErrorOccured_Impl() {
            dataManager.FixError();
        }

        // フィルタが変更された
        void OnFilterListModified(object sender, EventArgs e) {
            // The filter submenus are rebuilt and shortcuts reapplied, since the menu items are
            // new.
            config.InputFilterConfig.SetMenu(menuItem_Config_InputFilter.MenuItems, menuItem_Config_CompareFilter.MenuItems);
            config.MenuShortcutConfig.SetMenuShortcut(mainMenu);
        }
        #endregion
        #region メニュー・ステータスバー制御
        /// <summary>
        /// Computes enablement from counts. The absolute active index is ActiveViewIndex +
        /// ViewFirst. Example: Count 5, ViewFirst 3 and ViewCount 2 disable the right-range
        /// commands because 3+2 equals 5.
        /// </summary>
        void UpdateControlEnable() {
            // 設定
            menuItem_Config_ViewRemove.Enabled = (viewManager.ViewCount > 1);
            // Adding views is offered only while more items exist than the current maximum shows.
            menuItem_Config_ViewADD.Enabled = (dataManager.Count > viewManager.ViewCountMax);

            // 表示範囲
            menuItem_View_LeftRange.Enabled = (viewManager.ViewFirst != 0);
            menuItem_View_RightRange.Enabled = (dataManager.Count != (viewManager.ViewFirst + viewManager.ViewCount));
            menuItem_View_LeftPage.Enabled = (viewManager.ViewFirst != 0);
            menuItem_View_RightPage.Enabled = (dataManager.Count != (viewManager.ViewFirst + viewManager.ViewCount));
            menuItem_View_LeftAll.Enabled = (viewManager.ViewFirst != 0);
            menuItem_View_RightAll.Enabled = (dataManager.Count != (viewManager.ViewFirst + viewManager.ViewCount));
            // Moving the active view or searching toward a side is disabled at the first or last
            // item overall, and whenever nothing is loaded.
            menuItem_View_ActiveLeft.Enabled = (dataManager.Count != 0 && (viewManager.ActiveViewIndex + viewManager.ViewFirst) != 0);
            menuItem_View_ActiveRight.Enabled = (dataManager.Count != 0 && (viewManager.ActiveViewIndex + viewManager.ViewFirst) != (dataManager.Count - 1));

            menuItem_Edit_FindDiff_Left.Enabled = (dataManager.Count != 0 && (viewManager.ActiveViewIndex + viewManager.ViewFirst) != 0);
            menuItem_Edit_FindDiff_Right.Enabled = (dataManager.Count != 0 && (viewManager.ActiveViewIndex + viewManager.ViewFirst) != (dataManager.Count - 1));


            // Edit and file commands need at least one visible view.
            bool isViewCountNot0 = (viewManager.ViewCount != 0);
            
            // 編集
            menuItem_Edit_Copy.Enabled = isViewCountNot0;
            menuItem_Edit_SelectAll.Enabled = isViewCountNot0;
            menuItem_Edit_Next.Enabled = isViewCountNot0;
            menuItem_Edit_Prev.Enabled = isViewCountNot0;
            menuItem_Edit_NextDiffChars.Enabled = isViewCountNot0;
            menuItem_Edit_PrevDiffChars.Enabled = isViewCountNot0;

            // ファイル
            menuItem_File_Output.Enabled = isViewCountNot0;
            menuItem_File_Reload.Enabled = isViewCountNot0;
            menuItem_File_ReloadNew.Enabled = isViewCountNot0;
            menuItem_File_ReloadAll.Enabled = isViewCountNot0;
            menuItem_File_ReloadNewAll.Enabled = isViewCountNot0;
            menuItem_File_Close.Enabled = isViewCountNot0;
            menuItem_File_CloseAll.Enabled = isViewCountNot0;
            menuItem_File_FileInfo.Enabled = isViewCountNot0;
        }

        /// <summary>
        /// All sync items are cleared and the one matching the view's mode is checked, giving radio
        /// behaviour.
        /// </summary>
        void UpdateSyncModeCheck() {
            menuItem_Config_SyncMode_Cursor.Checked = false;
            menuItem_Config_SyncMode_DiffGroup.Checked = false;

            switch (mainView.SyncVScrollMode) {
                case SyncVScrollMode.Cursor:
                    menuItem_Config_SyncMode_Cursor.Checked = true;
                    break;
                case SyncVScrollMode.DiffGroup:
                    menuItem_Config_SyncMode_DiffGroup.Checked = true;
                    break;
            }
        }

        void UpdateSearchMenu() {
            // Stop is enabled only while a search is running; SearchStateChanged calls this
            // method.
            menuItem_Edit_FindStop.Enabled = viewManager.IsSearchNow;
        }
        #endregion

        #region ファイルメニュー処理

        // ファイル開く
        void Open(OpenInfo info) {
            try {
                // Non-empty opens are added to history. A failed open removes its entry from
                // history, so a broken entry does not stay in the list.
                info.Open(viewManager, config.InputFilterConfig.FilterList);
                if (! info.IsEmpty) {
                    history.AddHistory(info);
                }
            }
            catch (Exception e) {
                history.RemoveHistory(info);
                MessageBox.Show(this, e.Message, "エラー");
            }
            Modify = false;
        }

        // 表示範囲のファイルをすべて閉じる
        void CloseAll() {
            // Collects the OpenInfo group of every loaded item, not just the visible ones, into a
            // single group in original order and records it in history before clearing.
            List<OpenInfo.ItemGroup> groups = new List<OpenInfo.ItemGroup>();
            for (int i = 0; i < dataManager.Count; i++) {
                OpenInfo.ItemGroup group = dataManager.GetTextItem(i).OpenInfo;
                if (group != null) {
                    groups.Add(group);
                }
            }

            if (groups.Count != 0) {
                OpenInfo info = new OpenInfo();
                info.Groups = new OpenInfo.SortGroup[]{ 
                    new OpenInfo.SortGroup(groups.ToArray(), OpenInfo.SortType.Original) };
                info.ActiveFileId = viewManager.ActiveTextItem.Id;
                // The caret position is stored only when the active item has a non-empty id to
                // restore it against.
                if (info.ActiveFileId.Length != 0) {
                    info.CaretPos = viewManager.ActiveTextItem.CaretState.CaretPos.Pos;
                }
                info.ViewCount = viewManager.ViewCount;

                try {
                    // Clearing comes before AddHistory, and the final Clear below runs in every
                    // case, including when no item had a group or recording failed.
                    dataManager.Clear();
                    this.Update();
                    history.AddHistory(info);
                }
                catch (Exception ex) {
                    history.RemoveHistory(info);
                    MessageBox.Show(this, ex.Message, "エラー");
                }
            }
            dataManager.Clear();
        }
        #endregion

        #region ISyncInvoke メンバ
        /// <summary>
        /// Lets the view manager pump pending window messages through ISyncInvoke.
        /// </summary>
        public void DoEvents() {
            Application.DoEvents();
        }
        #endregion

        void UpdateEncodingCheck() {
            menuItem_Config_Encoding_Auto.Checked = false;
            menuItem_Config_Encoding_ShiftJIS.Checked = false;
            menuItem_Config_Encoding_JIS.Checked = false;
            menuItem_Config_Encoding_EUC_JP.Checked = false;
            menuItem_Config_Encoding_utf8.Checked = false;
            menuItem_Config_Encoding_utf16.Checked = false;
            menuItem_Config_Encoding_utf16be.Checked = false;
            menuItem_Config_Encoding_others.Checked = false;

            // The switch matches names exactly and case-sensitively, so a name typed in another
            // spelling checks "others" even if it is the same encoding.
            switch (config.DataManagerConfig.OpenEncoding) {
                case null:
                    menuItem_Config_Encoding_Auto.Checked = true;
                    break;
                case "Shift-JIS":
                    menuItem_Config_Encoding_ShiftJIS.Checked = true;
                    break;
                case "EUC-JP":
                    menuItem_Config_Encoding_EUC_JP.Checked = true;
                    break;
                case "ISO-2022-JP":
                    menuItem_Config_Encoding_JIS.Checked = true;
                    break;
                case "UTF-8":
                    menuItem_Config_Encoding_utf8.Checked = true;
                    break;
                case "UTF-16":
                    menuItem_Config_Encoding_utf16.Checked = true;
                    break;
                case "UTF-16BE":
                    menuItem_Config_Encoding_utf16be.Checked = true;
                    break;
                default:
                    menuItem_Config_Encoding_others.Checked = true;
                    break;
            }

            if (config.DataManagerConfig.OpenEncoding == null) {
                // Auto uses the Japanese encoding list for detection; a fixed choice becomes a
                // one-element array from Encoding.GetEncoding.
                openEncodings = AppUtility.JapaneseEncodingList;
            }
            else {
                openEncodings = new Encoding[] { Encoding.GetEncoding(config.DataManagerConfig.OpenEncoding) };
            }
            // The main view receives the same array as the form's own open and paste commands.
            mainView.OpenEncodings = openEncodings;
        }

        // 相違点検索設定の反映
        private void UpdateFindDiffOptionCheck() {
            menuItem_Config_FindDiff_Both.Checked = false;
            menuItem_Config_FindDiff_Left.Checked = false;
            menuItem_Config_FindDiff_Right.Checked = false;

            // The three items act as radio buttons; a value other than the three cases leaves none
            // checked.
            switch (config.MainViewConfig.FindDiffOption) {
                case TextView.FindDiffOption.Both:
                    menuItem_Config_FindDiff_Both.Checked = true;
                    break;
                case TextView.FindDiffOption.Left:
                    menuItem_Config_FindDiff_Left.Checked = true;
                    break;
                case TextView.FindDiffOption.Right:
                    menuItem_Config_FindDiff_Right.Checked = true;
                    break;
            }
        }

        // カーソル位置表示の反映
        private void UpdateCaretTextCheck() {
            menuItem_Config_CaretText_ByCharCount.Checked = false;
            menuItem_Config_CaretText_ByWidth.Checked = false;

            // Only the two known caret units get a check; any other value leaves both unchecked
            // and the caret panel blank.
            switch (config.MainFormConfig.CaretTextType) {
                case Config.MainFormConfig.CaretTextTypes.ByCharCount:
                    menuItem_Config_CaretText_ByCharCount.Checked = true;
                    break;
                case Config.MainFormConfig.CaretTextTypes.ByWidth:
                    menuItem_Config_CaretText_ByWidth.Checked = true;
                    break;
            }
        }

        // ツールメニューの反映
        private void UpdateToolMenu() {
            Menu.MenuItemCollection list = menuItem_Tool.MenuItems;
            Config.ExternalToolConfig.ToolItem[] tools = config.ExternalToolConfig.ToolList;
            EventHandler onClick = new EventHandler(this.menuItem_Tool_X_OnClick);    
            
            // The Tool submenu is rebuilt from scratch with one item per tool in list order.
            // Hidden tools still get an item, so menu indexes stay equal to ToolList indexes.
            list.Clear();
            for (int i = 0; i < tools.Length; i++) {
                MenuItem item = new MenuItem(tools[i].Name, onClick);
                item.Visible = tools[i].Visible;
                list.Add(item);
            }
        }

        /// <summary>
        /// ウィンドウサイズを保存します。
        /// </summary>
        void SaveWindowSize() {
            // Only a normal window updates the saved size. Outer Size is stored when position is
            // restored and ClientSize otherwise, matching how the constructor applies each one.
            if (WindowState == FormWindowState.Normal) {
                if (config.MainWindowState.RestorePosition) {
                    config.MainWindowState.Size = Size;
                }
                else {
                    config.MainWindowState.Size = ClientSize;
                }
            }
        }
		#region ISyncInvoke メンバ

		/// <summary>
		/// Explicit ISyncInvoke members forward to the form's own Invoke and BeginInvoke.
		/// </summary>
		object ISyncInvoke.Invoke(Delegate method) {
			return Invoke(method);
		}

		IAsyncResult ISyncInvoke.BeginInvoke(Delegate method) {
			return BeginInvoke(method);
		}

		#endregion
	}
}
