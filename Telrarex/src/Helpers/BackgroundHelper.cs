/*
 * Picks the colour to treat as the background: white when there is no draw context, when plotting
 * or when colour settings cannot be read, otherwise the model or layout colour, with a maximized
 * viewport counting as model.
 */
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Telrarex;

namespace Telrarex.Helpers
{
	public class BackgroundHelper
	{
		public static EntityColor GetBgColor(CommonDraw wd)
		{
			EntityColor entityColor = new EntityColor(0xff, 0xff, 0xff);
			if (wd == null || wd.Context.IsPlotGeneration)
			{
				return entityColor;
			}
			UpgradeHelper.AcColorSettings colors;
			if (!UpgradeHelper.ACAD.acedGetCurrentColors(out colors))
			{
				return entityColor;
			}
			bool tileMode = true;
			if (wd.Context.Database != null)
			{
				tileMode = wd.Context.Database.TileMode;
				short maximizedViewport = (short)Application.GetSystemVariable("VPMAXIMIZEDSTATE");
				if (maximizedViewport == 1)
					tileMode = true;
			}
			var color = tileMode ? colors.dwGfxModelBkColor : colors.dwGfxLayoutBkColor;
			// Low byte is red, then green, then blue; 0x00102030 gives red 0x30, green 0x20, blue
			// 0x10.
			entityColor = new EntityColor((byte)(color & 0xFF), (byte)((color >> 8) & 0xFF), (byte)((color >> 16) & 0xFF));
			return entityColor;
		}
	}
}
