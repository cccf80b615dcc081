using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Monikers;
using AcAp = Autodesk.AutoCAD.ApplicationServices;

namespace Telrarex.Styles
{
	#region Группа стилей

	/// <summary>
	/// Интерфейс группы стилей определённого типа
	/// </summary>
	public interface IStyleGroup
	{
		/// <summary>
		/// Тип обрабатываемых стилей
		/// </summary>
		Type StyleType
		{
			// Implementations return the style class that is kept in the group.
			get;
		}

		/// <summary>
		/// Тип сущностей, для которых установлены стили
		/// </summary>
		Type EntityType
		{
			// This is the entity class that the group's styles apply to, not the style class.
			get;
		}

		/// <summary>
		/// Стиль по умолчению в группе.
		/// </summary>
		Style DefaultStyle
		{
			// DefaultStyle and DefaultStyleId describe the same default and should refer to the
			// same style.
			get;
			set;
		}

		/// <summary>
		/// Id стиля по умолчению в группе.
		/// </summary>
		Guid DefaultStyleId
		{
			get;
			set;
		}



		/// <summary>
		/// Возвращает имя стиля в группе по его Id.
		/// </summary>
		/// <param name="id">Id стиля</param>
		/// <returns>Имя стиля или null, если стиля с таким Id не существует</returns>
		String GetStyleName( Guid id );

		/// <summary>
		/// Возвращает список всех стилей, объединенный из предустановленных в библиотеку,
		/// загруженных пользователем или обнаруженных в текущем рисунке
		/// </summary>
		/// <returns>Список стилей</returns>
		Style[] GetStyles();
	}

	#endregion
}
