/*
 * Defines shared contracts and enumerations for drawing styles and annotation entities. The base
 * IStyle is identified by a Guid and a name. Small text sub-style interfaces can be combined by a
 * style, alongside leader, mark and view-label interfaces and paired style/entity interfaces for
 * weld joints and weld legs. Properties carry MonikerDescription texts and enum members carry
 * SibLocDescription labels, and several enums name SibEnum2Converter as their TypeConverter.
 * Nothing here holds state or logic: implementing classes supply every value, and enum underlying
 * numbers are fixed wherever they are written explicitly.
 */
using System;
using System.ComponentModel;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Monikers;
using Telrarex.UI;

namespace Telrarex.Entities
{
    //============================================================================
    //
    // Базовый интерфейс для всех стилей.
    //
    public interface IStyle
    {
        /// <summary>
        /// The Id is get-only, so implementers fix it. It is a Guid, the same key type IStyleGroup
        /// takes for DefaultStyleId and GetStyleName.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The name is read-only here as well, and IStyleGroup lookups go by the Guid rather than
        /// by this name.
        /// </summary>
        string Name { get; }
    }
    //============================================================================
    //
    // Общие элементы для стилей технологических команд.
    //
    //----------------------------------------------------------------------------
    //
    // БАЗОВЫЙ ИНТЕРФЕЙС!
    // Общее для всех подстилей.
    //
    public interface ITextualSubStyle
    {
        /// <summary>
        /// ITextualSubStyle and ITextualLeader both declare TextStyleName and TextHeight with the
        /// same types, so a class implementing both can satisfy each pair with one public property.
        /// </summary>
        [MonikerDescription("Имя шрифта для отображения текста")]
        String TextStyleName { get; set; }

        [MonikerDescription("Высота шрифта для отображения текста")]
        Double TextHeight { get; set; }
    }

    //----------------------------------------------------------------------------
    //
    // Для подстилей, для которых нужна привязка к значениям линейного измерения.
    //
    public interface ITextualOffsetsSubStyle
    {
        /// <summary>
        /// The offsets are plain Double values with no unit or range set here. This interface does
        /// not inherit ITextualSubStyle, so a sub-style that needs both font and offsets has to
        /// list both interfaces.
        /// </summary>
        [MonikerDescription("Значение горизонтальной привязки текста к линейному измерению")]
        Double HorizontalTextOffset { get; set; }

        [MonikerDescription("Значение вертикальной привязки текста к линейному измерению")]
        Double VerticalTextOffset { get; set; }
    }

    //----------------------------------------------------------------------------

    public interface ITextualAlignedSubStyle
    {
        /// <summary>
        /// TextAlignmentType is the same type that ITextualLeader and ISpecifications use for their
        /// own TextAlignment members.
        /// </summary>
        [MonikerDescription("Определяет выравнивание")]
        TextAlignmentType TextAlignment { get; set; }
    }

    //----------------------------------------------------------------------------

    //
    // Для подстилей, для которых нужен подчиняющийся стиль с уменьшенным н.п.
    //
    public interface ITextualSecondarySubStyle
    {
        /// <summary>
        /// TextHeightSmall has the same name and type as ITextualLeader.TextHeightSmall, so one
        /// implementation can serve both interfaces.
        /// </summary>
        [MonikerDescription("Минимальная высота текста при уменьшении")]
        Double TextHeightSmall { get; set; }
    }

    //----------------------------------------------------------------------------

    //
    // Для подстилей, для которых нужны расстояния от линии выноски до текста.
    //
    public interface ITextualGapSubStyle
    {
        /// <summary>
        /// Only a horizontal gap is declared; there is no vertical counterpart.
        /// </summary>
        [MonikerDescription("Расстояние от линии выноски до текста")]
        Double HorizontalTextGap { get; set; }
    }

    //----------------------------------------------------------------------------
    //
    // Общее для стилей, которым нужны основные надписи.
    //
    public interface ITextualLeader
    {
        /// <summary>
        /// IStageLeader and IViewLabel inherit these seven text members and add their own
        /// positions.
        /// </summary>
        [MonikerDescription("Имя шрифта для отображения текста")]
        String TextStyleName { get; set; }

        [MonikerDescription("Тип выравнивания лвыноски на текст (лидер при изменении этого значения перемещается)")]
        TextAlignmentType TextAlignment { get; set; }

        [MonikerDescription("Высота шрифта для отображения текста")]
        Double TextHeight { get; set; }

        [MonikerDescription("Длина высоты шрифта для автоматического уменьшения текста")]
        Double TextHeightSmall { get; set; }

        [MonikerDescription("Маскировка элементов стиля")]
        bool MaskBackground { get; set; }

        [MonikerDescription("Положение выноски на текст (задаётся в настройках)")]
        Double ContentsRotation { get; set; }

        /// <summary>
        /// Point3d comes from Autodesk.AutoCAD.Geometry and carries X, Y and Z even where the
        /// description speaks of a flat version. It sits beside ContentsRotation, a plain Double,
        /// and implementers keep both.
        /// </summary>
        [MonikerDescription("Задаваемое пользователем положение выноски на текст (для плоской версии)")]
        Point3d ContentsPosition { get; set; }
    }
    //============================================================================

    public interface ITextualMark
    {
        /// <summary>
        /// ITextualMark repeats TextStyleName, TextHeight and MaskBackground from ITextualLeader
        /// but inherits nothing. A mark therefore has no TextAlignment or TextHeightSmall unless
        /// its class adds them.
        /// </summary>
        [MonikerDescription("Имя шрифта для отображения текста")]
        String TextStyleName { get; set; }

        [MonikerDescription("Высота шрифта для отображения текста")]
        Double TextHeight { get; set; }

        [MonikerDescription("Маскировка элементов стиля")]
        bool MaskBackground { get; set; }

        [MonikerDescription("Положение марки")]
        Point3d MarkPosition { get; set; }

        /// <summary>
        /// MarkSize is a Double, while MarkPosition above is a Point3d.
        /// </summary>
        [MonikerDescription("Положение марки")]
        Double MarkSize { get; set; }

    }
    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Стиль сечений и разрезов
    //
    [TypeConverter(typeof(SibEnum2Converter))]
    public enum SectionLookDirection
    {
        /// <summary>
        /// No values are written, so LeftToRight is 0 and also the default, and RightToLeft is 1.
        /// TypeDescriptor.GetConverter returns SibEnum2Converter for this type because of the
        /// attribute above.
        /// </summary>
        [SibLocDescription("Направление взгляда справа налево")]
        LeftToRight,

        [SibLocDescription("Направление взгляда слев направо")]
        RightToLeft
    }

    //----------------------------------------------------------------------------
    //
    // Вспомогательные знаки сварных швов.
    //
    [TypeConverter(typeof(SibEnum2Converter))]
    public enum SubsidiarySign
    {
        /// <summary>
        /// Values are explicit from 0 to 3. None = 0 is what default(SubsidiarySign) yields, so an
        /// unset field means no subsidiary sign.
        /// </summary>
        [SibLocDescription("Не указывать")]
        None = 0,

        [SibLocDescription("Усиление шва")]
        CutEnforcement = 1,

        [SibLocDescription("Шов не замкнут")]
        NoClosedContour = 2,

        [SibLocDescription("Плавный переход к основному металлу")]
        SmoothTransition = 3
    }

    //============================================================================

    public interface IViewStyle
    {
        /// <summary>
        /// Both members are required of any implementer, and the second property shares its name
        /// with its type, which C# allows.
        /// </summary>
        [MonikerDescription("Длина стрелки")]
        Double ArrowLength { get; set; }

        [MonikerDescription("Тип стрелки")]
        ArrowHeadType ArrowHeadType { get; set; }
    }

    //----------------------------------------------------------------------------

    public interface IViewLabel : ITextualLeader, IMoniker, ISectionViewBase
    {
        /// <summary>
        /// IViewLabel joins ITextualLeader, IMoniker and ISectionViewBase. Its own Position is
        /// separate from the inherited ContentsPosition.
        /// </summary>
        [MonikerDescription("Координаты точки прикрепления")]
        Point3d Position { get; set; }

        /// <summary>
        /// True marks a section label; false, the default for bool, leaves it a view label.
        /// </summary>
        [MonikerDescription("Является ярлыком сечения, а не вида")]
        bool IsSectionLabel { get; set; }
    }

    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Положения вывода обозначенеят элементов на плане.
    //
    public enum LevelMarkMarkerDir
    {
        /// <summary>
        /// Up is 0 and Down is 1. Unlike SectionLookDirection, this enum names no TypeConverter, so
        /// only its SibLocDescription labels are attached.
        /// </summary>
        [SibLocDescription("Вверх")]
        Up,

        [SibLocDescription("Вниз")]
        Down
    }

    //----------------------------------------------------------------------------

    public enum LevelMarkOnPlaneBorderType
    {
        /// <summary>
        /// None is 0 and so is the default; Underline is 1 and Box is 2.
        /// </summary>
        [SibLocDescription("Не выводить")]
        None,

        [SibLocDescription("Горизонтальная линия")]
        Underline,

        [SibLocDescription("Прямоугольник")]
        Box
    }
    //============================================================================
    //
    // Форма позиционной марки
    //
    public enum PositionalMarkForm
    {
        /// <summary>
        /// Values are explicit (Circle 0, Square 1, Rhombus 2) and, unlike most enums here, carry
        /// no SibLocDescription labels.
        /// </summary>
        Circle = 0,
        Square = 1,
        Rhombus = 2
    }
    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Положение меток
    //
    public enum MarkersDimensionsType
    {
        /// <summary>
        /// Values are implicit: FirstFirst 0, SecondSecond 1, BothFirst 2, BothSecond 3. FirstFirst
        /// is therefore the default.
        /// </summary>
        [SibLocDescription("Оба в первом")]
        FirstFirst,

        [SibLocDescription("Оба во втором")]
        SecondSecond,

        [SibLocDescription("В первом и возможно во втором")]
        BothFirst,

        [SibLocDescription("Только во втором")]
        BothSecond
    }

    //============================================================================
    //
    // Угловой шаг марки изменений
    //
    public enum RevisionMarkAngularStep
    {
        /// <summary>
        /// Each nonzero value equals 180 divided by the step in its name. For example, Deg30 = 6
        /// because 6 × 30 = 180, and Deg90 = 2 because 2 × 90 = 180. None is 0 and the default.
        /// </summary>
        None = 0,
        Deg15 = 12,
        Deg30 = 6,
        Deg45 = 4,
        Deg90 = 2
    }

    //============================================================================
    //
    // Метки шероховатости
    //
    public enum RoughnessSign
    {
        /// <summary>
        /// None is declared last, so its value is 3. default(RoughnessSign) is TreatmentIsNotSet
        /// (0), not None.
        /// </summary>
        [SibLocDescription("Обработка не задана")]
        TreatmentIsNotSet,

        [SibLocDescription("Снятие слоя")]
        RemovalOfALayer,

        [SibLocDescription("Без снятия слоя")]
        NoRemovalOfALayer,

        [SibLocDescription("Не указывать")]
        None
    }

    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Виды ориентационных отметок сечений.
    public enum SAMarkerDecoration
    {
        /// <summary>
        /// Simple is 0 and the default; TwoCircles is 1.
        /// </summary>
        [SibLocDescription("Простая линия")]
        Simple,

        [SibLocDescription("Две дополнительных окружности")]
        TwoCircles
    }

    //----------------------------------------------------------------------------
    //
    // Положения стиля, для которых вычерчиваются ориентационные отметки.
    public enum SAShowMarkersType
    {
        /// <summary>
        /// Values are explicit from 0 to 3. Start (0) is the default, so Hide has to be set on
        /// purpose.
        /// </summary>
        [SibLocDescription("Только в начале")]
        Start = 0,

        [SibLocDescription("Только в конце")]
        End = 1,

        [SibLocDescription("В начале и в конце")]
        Both = 2,

        [SibLocDescription("Скрыть")]
        Hide = 3
    }

    //============================================================================

    public enum NodalSecantLeaderDashType
    {
        /// <summary>
        /// Solid is 0 and the default; Discrete is 1.
        /// </summary>
        [SibLocDescription("Сплошная")]
        Solid,

        [SibLocDescription("Пунктир")]
        Discrete
    }

    //============================================================================

    public enum WeldAssemblyType
    {
        /// <summary>
        /// Wrong = 0 is the default value, so a field never assigned reads as Wrong. The fifteen
        /// named kinds follow as 1 to 15 in groups: Lap 1–5, Tee 6–9, Butt 10–13 and Angular 14–15.
        /// </summary>
        [SibLocDescription("Не определить")]
        Wrong = 0,

        [SibLocDescription("Односторонняя односрезная стыковая сварка на остающейся подкладке")]
        Lap1SideBolts = 1,

        [SibLocDescription("Двусторонняя односрезная стыковая сварка на остающейся подкладке")]
        Lap2SideBolts = 2,

        [SibLocDescription("Односрезная стыковая сварка на остающейся средней пластине")]
        LapBoltPlate = 3,

        [SibLocDescription("Односторонняя односрезная стыковая сварка на боковых пластинах")]
        Lap1SidePlates = 4,

        [SibLocDescription("Двусторонняя односрезная стыковая сварка на боковых пластинах")]
        Lap2SidePlates = 5,

        [SibLocDescription("Односторонняя стыковая сварка под углом")]
        Tee1SideBevel = 6,

        [SibLocDescription("Двусторонняя стыковая сварка под углом")]
        Tee2SideBevel = 7,

        [SibLocDescription("Односторонняя стыковая сварка без скоса кромки")]
        Tee1SideNobevel = 8,

        [SibLocDescription("Двусторонняя стыковая сварка без скоса кромки")]
        Tee2SideNobevel = 9,

        [SibLocDescription("Односторонняя стыковая односрезная сварка без зазора на подкладке")]
        Butt1SideBevel = 10,

        [SibLocDescription("Двусторонняя стыковая односрезная сварка без зазора на подкладке")]
        Butt2SideBevel = 11,

        [SibLocDescription("Односторонняя стыковая односрезная сварка без зазора без подкладки")]
        Butt1SideNobevel = 12,

        [SibLocDescription("Двусторонняя стыковая односрезная сварка без зазора без подкладки")]
        Butt2SideNobevel = 13,

        [SibLocDescription("Угловой без скоса кромки")]
        AngularNobevel = 14,

        [SibLocDescription("Угловой со скосом кромки")]
        AngularBevel = 15
    }
    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Типы сварных соединений, по ГОСТ 2.312-72.
    //
    [TypeConverter(typeof(SibEnum2Converter))]
    public enum WeldJointType
    {
        /// <summary>
        /// Values follow a fixed layout: 8 × butt + 4 × mounting + 2 × discrete + 1 × invisible.
        /// For example, AngularMountingDiscreteVisible = 0 + 4 + 2 + 0 = 6. Only the angular
        /// members 0–7 carry SibProperties(IsDoubled = true).
        /// </summary>
        [SibLocDescription("Заводское, клеймом")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularFactorySolidVisible")]
        AngularFactorySolidVisible = 0,

        [SibLocDescription("Заводское, клеймом, невидимый")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularFactorySolidInvisible")]
        AngularFactorySolidInvisible = 1,

        [SibLocDescription("Заводское, маркировочной краской")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularFactoryDiscreteVisible")]
        AngularFactoryDiscreteVisible = 2,

        [SibLocDescription("Заводское, маркировочной краской, невидимый")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularFactoryDiscreteInvisible")]
        AngularFactoryDiscreteInvisible = 3,

        [SibLocDescription("Монтажный, клеймом")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularMountingSolidVisible")]
        AngularMountingSolidVisible = 4,

        [SibLocDescription("Монтажный, клеймом, невидимый")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularMountingSolidInvisible")]
        AngularMountingSolidInvisible = 5,

        [SibLocDescription("Монтажный, маркировочной краской")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularMountingDiscreteVisible")]
        AngularMountingDiscreteVisible = 6,

        [SibLocDescription("Монтажный, маркировочной краской, невидимый")]
        [SibProperties(IsDoubled = true)]
        [SibIconName("Meta_Weld_AngularMountingDiscreteInvisible")]
        AngularMountingDiscreteInvisible = 7,

        /// <summary>
        /// The butt members reuse the angular labels, so label text alone does not tell 0 from 8.
        /// Each icon name is Meta_Weld_ plus the member name and does tell them apart, as does the
        /// missing IsDoubled flag.
        /// </summary>
        [SibLocDescription("Заводское, клеймом")]
        [SibIconName("Meta_Weld_ButtFactorySolidVisible")]
        ButtFactorySolidVisible = 8,

        [SibLocDescription("Заводское, клеймом, невидимый")]
        [SibIconName("Meta_Weld_ButtFactorySolidInvisible")]
        ButtFactorySolidInvisible = 9,

        [SibLocDescription("Заводское, маркировочной краской")]
        [SibIconName("Meta_Weld_ButtFactoryDiscreteVisible")]
        ButtFactoryDiscreteVisible = 10,

        [SibLocDescription("Заводское, маркировочной краской, невидимый")]
        [SibIconName("Meta_Weld_ButtFactoryDiscreteInvisible")]
        ButtFactoryDiscreteInvisible = 11,

        [SibLocDescription("Монтажный, клеймом")]
        [SibIconName("Meta_Weld_ButtMountingSolidVisible")]
        ButtMountingSolidVisible = 12,

        [SibLocDescription("Монтажный, клеймом, невидимый")]
        [SibIconName("Meta_Weld_ButtMountingSolidInvisible")]
        ButtMountingSolidInvisible = 13,

        [SibLocDescription("Монтажный, маркировочной краской")]
        [SibIconName("Meta_Weld_ButtMountingDiscreteVisible")]
        ButtMountingDiscreteVisible = 14,

        [SibLocDescription("Монтажный, маркировочной краской, невидимый")]
        [SibIconName("Meta_Weld_ButtMountingDiscreteInvisible")]
        ButtMountingDiscreteInvisible = 15
    }
    //============================================================================

    public interface IWeldJointStyle : IStyle, ICommonStyle
    {
        /// <summary>
        /// IWeldJointStyle has thirteen members: twelve Double drawing sizes and JointType.
        /// IWeldJoint mirrors them one for one. The style also inherits IStyle, so it has an Id and
        /// a Name.
        /// </summary>
        [MonikerDescription("Высота полочки тире")]
        Double SmallStripeHeight { get; set; }

        [MonikerDescription("Полувысота крестика")]
        Double LargeStripeHalfHeight { get; set; }

        [MonikerDescription("Расстояние между тире для п.1.6 ГОСТ")]
        Double StripeStep { get; set; }

        [MonikerDescription("Длина серии угловых швов")]
        Double AngularSeriesLength { get; set; }

        [MonikerDescription("Длина серии стыковых швов")]
        Double ButtSeriesLength { get; set; }

        [MonikerDescription("Длина серии длиной F")]
        Double SeriesLength { get; set; }

        [MonikerDescription("Длина propuska межу sériamy длиной F")]
        Double SpaceLength { get; set; }

        [MonikerDescription("Длина propuska межу sériamy длиной F")]
        Double SeriesInterval { get; set; }

        [MonikerDescription("Половина высоты большого крестика")]
        Double LargeCrossHalfHeight { get; set; }

        [MonikerDescription("Шаг большого крестика")]
        Double LargeCrossStep { get; set; }

        [MonikerDescription("Высота маленького крестика")]
        Double SmallCrossHeight { get; set; }

        [MonikerDescription("Шаг маленького крестика")]
        Double SmallCrossStep { get; set; }

        /// <summary>
        /// JointType picks one of the sixteen WeldJointType values; an unassigned backing field
        /// would be AngularFactorySolidVisible (0).
        /// </summary>
        [MonikerDescription("Тип сварного шва")]
        WeldJointType JointType { get; set; }
    }

    //============================================================================

    public interface IWeldJoint : IMoniker
    {
        /// <summary>
        /// JointType comes first here, followed by the style's twelve Double members with the same
        /// names and types. The entity inherits IMoniker instead of IStyle and ICommonStyle.
        /// </summary>
        [MonikerDescription("Тип сварного шва")]
        WeldJointType JointType { get; set; }

        [MonikerDescription("Высота полочки тире")]
        Double SmallStripeHeight { get; set; }

        [MonikerDescription("Полувысота крестика")]
        Double LargeStripeHalfHeight { get; set; }

        [MonikerDescription("Расстояние между тире для п.1.6 ГОСТ")]
        Double StripeStep { get; set; }

        [MonikerDescription("Длина серии угловых швов")]
        Double AngularSeriesLength { get; set; }

        [MonikerDescription("Длина серии стыковых швов")]
        Double ButtSeriesLength { get; set; }

        [MonikerDescription("Длина серии длиной F")]
        Double SeriesLength { get; set; }

        [MonikerDescription("Длина propuska межу sériamy длиной F")]
        Double SpaceLength { get; set; }

        [MonikerDescription("Длина propuska межу sériamy длиной F")]
        Double SeriesInterval { get; set; }

        [MonikerDescription("Половина высоты большого крестика")]
        Double LargeCrossHalfHeight { get; set; }

        [MonikerDescription("Шаг большого крестика")]
        Double LargeCrossStep { get; set; }

        [MonikerDescription("Высота маленького крестика")]
        Double SmallCrossHeight { get; set; }

        [MonikerDescription("Шаг маленького крестика")]
        Double SmallCrossStep { get; set; }
    }
    //============================================================================
    //----------------------------------------------------------------------------
    //
    // Типы соединений прерывистым сварочным швом и положения сварных швов
    // с лицевой и оборотной сторон.
    //
    [TypeConverter(typeof(SibEnum2Converter))]
    public enum KindJointSymbol
    {
        /// <summary>
        /// None = 0 is both the default and the member labelled as a continuous weld. Intermittent
        /// (1) and Zigzag (2) label the two broken kinds.
        /// </summary>
        [SibLocDescription("Сплошной")]
        None = 0,

        [SibLocDescription("Прерывистый цепной")]
        Intermittent = 1,

        [SibLocDescription("Прерывистый зигзагообразный")]
        Zigzag = 2
    }
    //============================================================================

    public interface IWeldLegStyle : IStyle, ICommonStyle
    {
        /// <summary>
        /// LegLength is the only member. IWeldLeg declares the same LegLength, forming the same
        /// style/entity pair as IWeldJointStyle and IWeldJoint.
        /// </summary>
        [MonikerDescription("Длина полки для «штанов»")]
        Double LegLength { get; set; }
    }

    //============================================================================

    public interface IWeldLeg : IMoniker
    {
        /// <summary>
        /// LegLength has the same name and type as IWeldLegStyle.LegLength, here on an IMoniker
        /// entity.
        /// </summary>
        [MonikerDescription("Длина полки для «штанов»")]
        Double LegLength { get; set; }
    }

    //============================================================================
}
