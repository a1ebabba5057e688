using Rekisa.Config;

namespace Rekisa.Forms
{
	/// <summary>
	/// Colours and sizes, in pixels, of the outline view beside the main view.
	/// </summary>
	public class OutlineViewConfig
	{
		public ColorInfo Color_Background = new ColorInfo( 128, 128, 128 );
		public ColorInfo Color_View = new ColorInfo( 255, 255, 255 );
		public ColorInfo Color_DiffHalf1 = new ColorInfo( 255, 219, 166 );
		public ColorInfo Color_DiffHalf2 = new ColorInfo( 211, 255, 147 );
		public ColorInfo Color_DiffBoth = new ColorInfo( 255, 255, 187 );
		public ColorInfo Color_DiffRelation1 = new ColorInfo( 221, 143, 0 );
		public ColorInfo Color_DiffRelation2 = new ColorInfo( 33, 187, 0 );
		public PenInfo Pen_TextBound = new PenInfo( new ColorInfo( 0, 0, 0 ), 1.0f );
		public PenInfo Pen_TextViewBound = new PenInfo( new ColorInfo( 0, 0, 255 ), 1.0f );
		public int LeftPaddingWidth = 4;
		public int RightPaddingWidth = 4;
		public int TextViewWidth = 16;
		public int DiffViewWidth = 12;
		public bool Visible = true;

		/// <summary>
		/// Every field is a value type, so the shallow copy is fully independent.
		/// </summary>
		public OutlineViewConfig Clone()
		{
			return (OutlineViewConfig)MemberwiseClone();
		}
	}
}
