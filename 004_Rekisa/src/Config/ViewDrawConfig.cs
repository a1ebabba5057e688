/*
 * Stores the display settings of the diff view: colors for text, line numbers and the backgrounds
 * of equal, one-sided and changed regions, underline pens for the changed regions, the font
 * choice, tab size, line-number visibility and caret width. The constructor supplies the defaults,
 * and Clone assigns each field into a new instance.
 */
using System.Drawing;
using RekisaLib.Utility;
using Rekisa.Forms;
namespace Rekisa.Config
{
	/// <summary>
	/// 見た目に関する設定の保存と適用、
	/// 管理などを行うクラス
	/// </summary>
	public class ViewDrawConfig
	{
		public ColorInfo TextColor;	// 文字列の色
		public ColorInfo Background_Out;	// パネル外の色
		public ColorInfo Background_Same; // 両方のパネルに文字列のある部分。
		public ColorInfo Background_DiffHalf1; // 1つのパネルにだけ、文字列がある部分。
		public ColorInfo Background_DiffHalf2; // 1つのパネルにだけ、文字列がある部分。2つめのパネル
		public ColorInfo Background_DiffBoth; // 両方のパネルで、異なる文字列がある部分。
		public PenInfo	UnderLine_DiffHalf1; // 1つのパネルにだけ、文字列がある部分。
		public PenInfo	UnderLine_DiffHalf2; // 1つのパネルにだけ、文字列がある部分。2つめのパネル
		public PenInfo	UnderLine_DiffBoth; // 両方のパネルで、異なる文字列がある部分。
		public ColorInfo LineNumber;	// 行番号
		public bool		UseCustomFont;
		public FontInfo	Font;
		public int		TabSize;
		public bool		ShowLineNumber;
		public int		CaretWidth;
		/// <summary>
		/// 初期化
		/// </summary>
		public ViewDrawConfig()
		{
			TextColor = new ColorInfo(0, 0, 0);
			Background_Out = new ColorInfo(128, 128, 128);
			Background_Same = new ColorInfo(Color.White);
			Background_DiffHalf1 = new ColorInfo(255, 219, 166);
			Background_DiffHalf2 = new ColorInfo(211, 255, 147);
			Background_DiffBoth = new ColorInfo(255, 255, 187);
			UnderLine_DiffHalf1 = new PenInfo(new ColorInfo(221, 143, 0), 1.0f);
			UnderLine_DiffHalf2 = new PenInfo(new ColorInfo(33, 187, 0), 1.0f);
			UnderLine_DiffBoth  = new PenInfo(new ColorInfo(170, 149, 0), 1.0f);
			LineNumber = new ColorInfo(0, 128, 128);
			UseCustomFont = false;
			// The default font comes from ViewDrawResource.DefaultFont, converted into a FontInfo.
			Font = FontInfo.Font_to_FontInfo(ViewDrawResource.DefaultFont);
			TabSize = 4;
			ShowLineNumber = true;
			CaretWidth = 2;
		}
		public ViewDrawConfig Clone()
		{
			// The new instance first receives constructor defaults, and each following line
			// overwrites one of them, so a field added to the class must also be assigned here or
			// the clone keeps its default.
			ViewDrawConfig newObj = new ViewDrawConfig();
			newObj.TextColor = this.TextColor;
			newObj.Background_Out = this.Background_Out;
			newObj.Background_Same = this.Background_Same;
			newObj.Background_DiffHalf1 = this.Background_DiffHalf1;
			newObj.Background_DiffHalf2 = this.Background_DiffHalf2;
			newObj.Background_DiffBoth = this.Background_DiffBoth;
			newObj.UnderLine_DiffHalf1 = this.UnderLine_DiffHalf1;
			newObj.UnderLine_DiffHalf2 = this.UnderLine_DiffHalf2;
			newObj.UnderLine_DiffBoth = this.UnderLine_DiffBoth;
			newObj.LineNumber = this.LineNumber;
			newObj.UseCustomFont = this.UseCustomFont;
			newObj.Font = this.Font;
			newObj.TabSize = this.TabSize;
			newObj.ShowLineNumber = this.ShowLineNumber;
			newObj.CaretWidth = this.CaretWidth;
			return newObj;
		}
	}
}
