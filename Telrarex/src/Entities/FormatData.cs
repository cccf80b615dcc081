using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Данные о формате - совмещение внутреннего и внешнего стиля формата
    /// </summary>
    class FormatData
    {
        /// <summary>
        /// Обозначение - варианты: 0, 1, 2, ..., 8
        /// </summary>
        public int Number;

        /// <summary>
        /// Имя стиля формата - соответствует шаблонам в Spds.dwt
        /// </summary>
        public string Name
        {
            get
            {
                var orient = IsLandscape ? ".Landscape" : ".Portrait";
                // Multiplicity 1 adds no suffix, so a single format keys as
                // "Telrarex.Format4.Landscape", while multiplicity 3 gives
                // "Telrarex.Format4.Landscape.3". ByShortSide and Surname never enter the key.
                var indexMult = $"{(Multiplicity == 1 ? "" : "." + Multiplicity)}";
                return $"Telrarex.Format{Number}{orient}{indexMult}";
            }
        }

        /// <summary>
        /// Пользовательское название формата - для истории изменений
        /// </summary>
        public string FormatText
        {
            get
            {
                // Mirrors the style key: multiplicity 1 gives "Формат А4", and 3 gives "Формат
                // А4x3". Orientation is not shown in this label.
                var mult = $"{(Multiplicity == 1 ? "" : "x" + Multiplicity)}";
                return "Формат А" + Number + mult;
            }
        }

        /// <summary>
        /// Возвращает текст надписи "Копировал"
        /// </summary>
        public string CopyText
        {
            get
            {
                string str = string.Empty;
                // A null or empty surname yields an empty string rather than a bare "Копировал",
                // so the stamp stays blank.
                if (!string.IsNullOrEmpty(Surname))
                {
                    str = "Копировал " + Surname;
                }
                return str;
            }
        }

        //======================
        // Свойства из FormatStyle
        //======================

        /// <summary>
        /// Ориентация листа: true - горизонтальная, false - вертикальная
        /// </summary>
        public bool IsLandscape = true;

        /// <summary>
        /// Кратность - количество полос
        /// </summary>
        public int Multiplicity = 1;

        /// <summary>
        /// При кратности простановка обозначения в нижнем правом углу
        /// по короткой (true) или длинной (false) стороне
        /// </summary>
        public bool ByShortSide = true;

        /// <summary>
        /// Фамилия, подставляемая в стиль "Копировал"
        /// </summary>
        public string Surname = "";


        //======================
        // Конструкторы
        //======================
        public FormatData() { }

        /// <summary>
        /// Создает информацию в формате из сохраненного стиля formatStyle
        /// </summary>
        /// <param name="style">Данные о ранее вставленном формате</param>
        public FormatData(FormatStyle style)
        {
            // Copies every field, including Surname, so a format restored from a saved style
            // rebuilds the same Name, FormatText and CopyText.
            Number = style.Number;
            Multiplicity = style.Multiplicity;
            IsLandscape = style.IsLandscape;
            ByShortSide = style.ByShortSide;
            Surname = style.Surname;
        }

        /// <summary>
        /// Создает информацию в формате
        /// </summary>
        /// <param name="designation">Обозначения форматов от 0 до 8</param>
        /// <param name="isLandscape">Горизонтальная (true) или вертикальная ориентация (false)</param>
        /// <param name="mult">Кратность</param>
        /// <param name="byShortSide">Только для кратных форматов - обозначение документа по короткой стороне</param>
        public FormatData(int designation, bool isLandscape, int mult, bool byShortSide)
        {
            // Surname is not set here and keeps its default empty string, so CopyText returns
            // empty until it is assigned. Values are taken as given, with no range check on
            // designation or mult.
            Number = designation;
            Multiplicity = mult;
            IsLandscape = isLandscape;
            ByShortSide = byShortSide;
        }
    }
}
