/*
 * Chooses and maintains the layout used to draw a TextItem. A NonReturnLayout is always built from
 * the item. A ReturnLayout built from it exists only when the drawing resource has IsReturn, and
 * ActiveLayout prefers it while it exists. Repaint requests from the NonReturnLayout are forwarded
 * through UpdatePaint.
 */
using System.Drawing;

using RekisaLib.Utility;

namespace RekisaLib.TextLayout
{
	public class LayoutManager
	{
		event NoParamMethod updatePaint;
		
		NonReturnLayout nonReturnLayout;
		ReturnLayout returnLayout;
		/// <summary>
		/// Starts at -1, so the first UpdateWidth with a real width always proceeds.
		/// </summary>
		int width = -1;
		
		LayoutDrawResource resource;
		
		
		public LayoutManager(RekisaLib.Text.TextItem text)
		{
			nonReturnLayout = new NonReturnLayout(text);
			nonReturnLayout.UpdatePaint += SendEvent_UpdatePaint;
		}
		
		
		public Layout ActiveLayout
		{
			get
			{
				if (returnLayout == null) {
					return nonReturnLayout;
				} else {
					return returnLayout;
				}
			}
		}
		
		public NonReturnLayout NonReturnLayout
		{
			get {return nonReturnLayout;}
		}
		
		public bool IsReady
		{
			get {return this.resource != null;}
		}
		
		public void UpdateWidth(int width, Graphics g)
		{
			if (this.width == width) {
				return;
			}
			this.width = width;
			UpdateReturnLayout(g);
		}
		
		public void UpdateResource(LayoutDrawResource resource, Graphics g)
		{
			bool reset = false;
			bool updateReturnLayout = false;
			// While no ReturnLayout exists, every call counts as a reset and the NonReturnLayout
			// is given the resource again. Otherwise a tab size or font change resets it, while a
			// change in line number visibility or total padding only rebuilds the ReturnLayout.
			if (returnLayout == null) {
				reset = true;
			} else {
				reset = ((this.resource.TabSize != resource.TabSize) || (FontInfo.Font_to_FontInfo(this.resource.Font) != FontInfo.Font_to_FontInfo(resource.Font)));
				updateReturnLayout = ((this.resource.LineNumber_Visible != resource.LineNumber_Visible) || ((this.resource.LineNumber_PaddingLeft + this.resource.LineNumber_PaddingRight) != (resource.LineNumber_PaddingLeft + resource.LineNumber_PaddingRight)));
			}
			
			
			this.resource = resource;
			if (reset) {
				nonReturnLayout.SetResource(resource, g);
			}
			
			if (updateReturnLayout || reset) {
				UpdateReturnLayout(g);
			}
		}
		
		public event NoParamMethod UpdatePaint
		{
			add {updatePaint += value;}
			remove {updatePaint -= value;}
		}
		
		void UpdateReturnLayout(Graphics g)
		{
			// Nothing happens until a resource with IsReturn is set. An existing ReturnLayout
			// whose Width is at least the requested width is discarded, so ActiveLayout falls back
			// to the NonReturnLayout.
			if (resource == null || !resource.IsReturn) {
				return;
			}
			
			if (returnLayout != null && returnLayout.Width >= width) {
				returnLayout = null;
				return;
			}
			if (returnLayout == null) {
				returnLayout = new ReturnLayout(nonReturnLayout);
			}
			
			returnLayout.UpdateLayout(width, g);
		}
		
		void SendEvent_UpdatePaint()
		{
			if (updatePaint != null) {
				updatePaint();
			}
		}
	}
}
