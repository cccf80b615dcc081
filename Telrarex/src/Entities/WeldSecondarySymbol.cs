namespace Telrarex.Entities
{
	using System.Xml.Serialization;
	using System.ComponentModel;

	using Telrarex.UI;

	/// <summary>
	/// Choices for the extra mark on a weld annotation, shown in lists through SibEnum2Converter.
	/// None is zero, so an unset value means no extra mark.
	/// </summary>
	[TypeConverter(typeof(SibEnum2Converter))]
	public enum WeldSecondarySymbol
	{
		// Без дополнительных знаков.
		None = 0,
		// Выпуклость Шва Снять.
		CutEnforcement,
		// Без Замыкания Контура (Рамка).
		NoClosedContour,
		// Гладкий Переход.
		SmoothTransition,
	}
}
