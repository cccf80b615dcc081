namespace Telrarex.Entities
{
	using System.Xml.Serialization;
	using System.ComponentModel;

	using Telrarex.UI;

	/// <summary>
	/// Choices for the weld size mark. None is zero, so an unset value means no size mark is drawn.
	/// </summary>
	[TypeConverter(typeof(SibEnum2Converter))]
	public enum WeldSizeSymbol
	{
		// Без обозначения размера.
		None = 0,
		// Прерывистый Шов (Знак).
		Intermittent,
		// Шахматный(Зигзаг) Шов.
		Zigzag,
	}
}
