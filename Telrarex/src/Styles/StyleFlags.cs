using System;

namespace Telrarex.Styles
{
	/// <summary>
	/// Флаги стилей в диалоге назначения стилей
	/// </summary>
	[Flags]
	public enum StyleFlags
	{
		/// <summary>
		/// Each member is a single bit, so the values can be combined; All and NonPredefined are
		/// combinations of them.
		/// </summary>
		Predefined			= 0x01,		// Стандартный стиль, предустановленный в программу
		UserProfile			= 0x02,		// Пользовательсткий стиль, загруженный в профайл
		Drawing				= 0x04,		// Стиль, используемый в текущем чертеже
		New					= 0x08,		// Новый, только что созданный стиль
		EditableCopy		= 0x10,		// Редактируемая копия стиля
		Obsolete			= 0x20,		// Устаревший (см SibStyleDictionary::CheckObsoleteStyles)
		/// <summary>
		/// All leaves out New, EditableCopy and Obsolete, so a filter set to All does not show
		/// copies being edited or obsolete styles.
		/// </summary>
		All					= Predefined + UserProfile + Drawing,				// Все существующие стили
		NonPredefined		= UserProfile + Drawing,							// Только не предустановленные
	}
}
