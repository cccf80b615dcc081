using Autodesk.AutoCAD.DatabaseServices;


namespace Telrarex.Styles
{
	//________________________________________________________________________
	//
	// Типы стилей base-уровня, под них подбираются соответствующие
	// стили AutoCAD'а.
	//________________________________________________________________________
	internal enum DWGStyleType
	{
		/// <summary>
		/// Each member names the kind of AutoCAD table record that is matched to a base-level
		/// style.
		/// </summary>
		TextStyle,
		DimensionStyle,
		LinetypeStyle,
		MLeaderStyle,
		TableStyle,
		LayerTableRecord
	}

}
