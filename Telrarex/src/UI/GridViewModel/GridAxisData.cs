/*
 * Holds the editable axis layout of a polar or orthogonal grid plan: two GridAxisList collections,
 * an insertion point, the overall scale and the grid type. An instance is filled in one of two
 * ways: with default axes built from the default style of a grid type, or from an existing block
 * read through EntityWrapper inside a transaction. Serialize and Deserialize turn it into UTF-8
 * XML and back. Deserialize then calls OnDeserialized, which rebinds handlers, recomputes step
 * values, rescales lengths to the active drawing's scale and raises steps below the style minimum.
 * CommitChanges writes the lists back into the block: it clears the block's axes, appends the
 * edited ones, rebuilds the block definition and restores the saved style settings. For polar
 * grids MajorAxes holds angular axes and OrthogonalAxes radial ones; for orthogonal grids they
 * hold horizontal and vertical axes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Common;
using Telrarex.Entities;
using Telrarex.Commands;
using Telrarex.Styles;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AxisOrientation = Telrarex.Entities.GridPlan.AxisOrientation;
using GridPlanData = Telrarex.Entities.GridPlan.GridPlanData;

namespace Telrarex.UI.GridViewModel
{
    /// <summary>
    /// Класс GridAxisData описывает состояние сетки осей объекта Координатные сетки
    /// в текущий текущий момент времени.
    /// </summary>
    [Serializable]
    public class GridAxisData : ViewModelBase
    {
        // Значения по умолчанию.
        #region Default fields

        private const int _numPolarAxes         = 3;
        /// <summary>
        /// Each new grid gets three axes in each list; these counts drive the fill loops in
        /// Initialize(Type).
        /// </summary>
        private const int _numRadialAxes        = 3;
        private const int _numHorizontalAxes    = 3;
        private const int _numVerticalAxes      = 3;
        /// <summary>
        /// Default steps are 45 degrees between polar axes, and 30, 60 and 60 units for radial,
        /// horizontal and vertical axes. The linear values are multiplied by the overall scale when
        /// offsets are computed.
        /// </summary>
        private const double _defaultAngleStep  = 45.0;
        private const double _defaultRadialStep = 30.0;
        private const double _defaultHorizontalStep = 60.0;
        private const double _defaultVerticalStep   = 60.0;
        /// <summary>
        /// Upper bound for an angular step. It is used as MaximalStep of polar lists and, in
        /// Initialize(Type), caps the style's minimum angle step, so a style minimum of 400 becomes
        /// 359.
        /// </summary>
        private const double _maximalAngleStep      = 359.0;

        #endregion

        #region Fields

        /// <summary>
        /// Grid kind, PolarGridPlan or OrthogonalGridPlan. It selects the branch taken in
        /// OnDeserialized, both Initialize methods and CommitChanges, and stays null when neither
        /// kind applies.
        /// </summary>
        private Type _gridPlanType = null;

        // Идентфикатор объекта Координатные Сетки.
        private ObjectId _gridPlanId = ObjectId.Null;

        // Список радиальных осей.
        private GridAxisList _majorAxes = new GridAxisList();

        // Ортогональные оси.
        private GridAxisList _orthogonalAxes = new GridAxisList();

        /// <summary>
        /// Insertion point of the grid; it is filled from the block in Initialize(ObjectId) and
        /// written back to the plan by both commit methods.
        /// </summary>
        private PickPoint _insertionPoint = new PickPoint();

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor used by XmlSerializer in Deserialize; it leaves every field at
        /// its initial value until the public properties are set from the XML.
        /// </summary>
        public GridAxisData()
        {
        }

        /// <summary>
        ///  Конструктор вызывается в случае, если пользователь заново строит сетку осей объекта.
        /// </summary>
        /// <param name="gridPlanType"></param>
        public GridAxisData(Type gridPlanType)
        {
            // Builds default axes from the default style of the given type; _gridPlanId stays
            // ObjectId.Null on this path.
            this.Initialize(gridPlanType);
        }

        public GridAxisData(ObjectId objectId)
        {
            // The id is stored before loading so that a later CommitChanges rewrites this same
            // block. XmlSerializer writes public members only, so this id is not part of the XML
            // produced by Serialize.
            _gridPlanId = objectId;
            this.Initialize(objectId);
        }

        #endregion

        #region Serializion/Deserialization

        /// <summary>
        /// Сериализует данные сетки осей в строку XML.
        /// </summary>
        public static string Serialize(GridAxisData gridAxisData)
        {
            // Any exception during serialization is caught, and the method then returns null
            // instead of a string.
            string xml = null;
            try
            {
                MemoryStream stream = new MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
                XmlSerializer serializer = new XmlSerializer(typeof(GridAxisData));
                serializer.Serialize(writer, gridAxisData);
                // BaseStream returns the same MemoryStream that was given to the writer; its whole
                // buffer is decoded as UTF-8 text.
                stream = (MemoryStream)writer.BaseStream;
                xml = Encoding.UTF8.GetString(stream.ToArray());
            }
            catch (System.Exception)
            {
            }
            return xml;
        }

        /// <summary>
        /// Восстанавливает данные сетки осей из строки XML.
        /// </summary>
        public static GridAxisData Deserialize(string xml)
        {
            // A null xml makes GetBytes throw, and failures inside OnDeserialized, such as having
            // no active document, are caught as well. Each of these cases ends in a null result.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GridAxisData));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
                GridAxisData gridAxisData = (GridAxisData)serializer.Deserialize(stream);
                // The fix-up runs after XmlSerializer has set the public properties, including
                // GridPlanType, because OnDeserialized branches on the restored grid type.
                gridAxisData.OnDeserialized();
                return gridAxisData;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Метод, вызываемый после десериализации для обновления полей.
        /// Поля _stepValue в полярных и радиальных осях объекта gridAxisData
        /// во время сериализации не сохраняются, поэтому их следует обновить.
        /// </summary>
        internal void OnDeserialized()
        {
            // Обновление нотификаторов
            this.MajorAxes.UpdateEventHandlers();
            this.OrthogonalAxes.UpdateEventHandlers();

            // Step values are recomputed first; the rescaling and clamping below then adjust each
            // axis Step directly.
            this.MajorAxes.UpdateStepValues();
            this.OrthogonalAxes.UpdateStepValues();

            // Проверка масштабного коэффициента.
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // The scale is read from the active drawing, which may differ from the OverallScale
            // stored when the XML was written.
            double newScale = SibCommands.GetOverallScale(doc.Database);
            if (newScale != this.OverallScale)
            {
                // Вычисляем отношение масштабов, и приводим радиусы осей,
                // в соответствие с этим отношением.
                double scaleRatio = newScale / this.OverallScale;
                // Polar major axes hold angles (OffsetMeasure.Angle) and are left unscaled, while
                // horizontal axes of an orthogonal grid are scaled.
                if (_gridPlanType != typeof(PolarGridPlan))
                {
                    foreach (GridAxis polarAxis in this.MajorAxes.List)
                    {
                        polarAxis.Step *= scaleRatio;
                    }
                }
                foreach (GridAxis radialAxis in this.OrthogonalAxes.List)
                {
                    radialAxis.Step *= scaleRatio;
                }

                // Storing the new scale means a second OnDeserialized call on the same data finds
                // equal scales and does not rescale again.
                this.OverallScale = newScale;
            }
            
            // Минимальные расстояния
            if (_gridPlanType == typeof(PolarGridPlan))
            {
                PolarGridPlanStyle defStyle = (PolarGridPlanStyle)StyleManager.GetDefaultStyle(typeof(PolarGridPlan));

                if (this.MajorAxes.MinimalStep != defStyle.MinAngleStep)
                {
                    // The loop starts at index 1, so the first polar axis keeps its step even when
                    // that step is below MinAngleStep.
                    for (int i = 1; i < this.MajorAxes.List.Count; i++)
                    {
                        GridAxis axis = this.MajorAxes.List[i];
                        if (axis.Step < defStyle.MinAngleStep)
                        {
                            axis.Step = defStyle.MinAngleStep;
                        }
                    }
                }

                if (this.OrthogonalAxes.MinimalStep != defStyle.MinAxesStep)
                {
                    foreach (GridAxis radialAxis in this.OrthogonalAxes.List)
                    {
                        if (radialAxis.Step < defStyle.MinAxesStep)
                        {
                            radialAxis.Step = defStyle.MinAxesStep;
                        }
                    }
                }
            }
            else if (_gridPlanType == typeof(OrthogonalGridPlan))
            {
                // Orthogonal grids use the single MinAxesStep for both the horizontal and the
                // vertical list.
                OrthogonalGridPlanStyle defStyle = (OrthogonalGridPlanStyle)StyleManager.GetDefaultStyle(typeof(OrthogonalGridPlan));

                if (this.MajorAxes.MinimalStep != defStyle.MinAxesStep)
                {
                    foreach (GridAxis horzAxis in this.MajorAxes.List)
                    {
                        if (horzAxis.Step < defStyle.MinAxesStep)
                        {
                            horzAxis.Step = defStyle.MinAxesStep;
                        }
                    }
                }

                if (this.OrthogonalAxes.MinimalStep != defStyle.MinAxesStep)
                {
                    foreach (GridAxis vertAxis in this.OrthogonalAxes.List)
                    {
                        if (vertAxis.Step < defStyle.MinAxesStep)
                        {
                            vertAxis.Step = defStyle.MinAxesStep;
                        }
                    }
                }
            }
        }

        #endregion

        // Инициализация конструкторов
        #region Initialization methods

        private void Initialize(Type gridPlanType)
        {
            // The type is stored first because every branch below compares against it.
            this._gridPlanType = gridPlanType;
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Scale of the active drawing. It multiplies every default linear offset below and is
            // kept in OverallScale for later rescaling in OnDeserialized.
            double overallScale = SibCommands.GetOverallScale(doc.Database);
            
            this.OverallScale = overallScale;

            // Both lists get fresh empty BindingLists, so any axes held before are dropped.
            BindingList<GridAxis> emptyList = new BindingList<GridAxis>();
            this.MajorAxes.List = emptyList;
            this.OrthogonalAxes.List = new BindingList<GridAxis>();

            if (this._gridPlanType == typeof(PolarGridPlan))
            {
                // Получаем стиль Координатной сетки
                PolarGridPlanStyle pgpStyle = (PolarGridPlanStyle)StyleManager.GetDefaultStyle(typeof(PolarGridPlan));

                // The style minimum is capped at _maximalAngleStep, which keeps MinimalStep no
                // greater than MaximalStep.
                this.MajorAxes.MinimalStep = pgpStyle.MinAngleStep >= _maximalAngleStep ? _maximalAngleStep : pgpStyle.MinAngleStep;
                this.MajorAxes.GridPlanType = this._gridPlanType.FullName;
                this.MajorAxes.Measure = OffsetMeasure.Angle;
                this.MajorAxes.MaximalStep = _maximalAngleStep;

                this.OrthogonalAxes.MinimalStep = pgpStyle.MinAxesStep;
                this.OrthogonalAxes.GridPlanType = this._gridPlanType.FullName;
                // Radial offsets get the same lower bound as radial steps.
                this.OrthogonalAxes.MinimalOffset = this.OrthogonalAxes.MinimalStep;
                

                // Наполнение осей
                double angleStep = _defaultAngleStep >= pgpStyle.MinAngleStep ? _defaultAngleStep : pgpStyle.MinAngleStep;
                // The angle step is the larger of 45 and MinAngleStep. The radial test compares
                // the scaled default 30 * scale with MinAxesStep but keeps the unscaled value,
                // which is multiplied later; with scale 1 and MinAxesStep 20 the radial step stays
                // 30.
                double radialStep = (_defaultRadialStep * overallScale) >= pgpStyle.MinAxesStep ? _defaultRadialStep : pgpStyle.MinAxesStep;
                // Меняем подсказку курсора при построении осей
                SibCommands.SeparateAxisJig.AxisNextValue = "А";
                // Строим полярные оси.
                for (int i = 0; i < _numPolarAxes; i++)
                {
                    // Polar offsets are 0, angleStep and 2 * angleStep, for example 0, 45 and 90
                    // degrees.
                    GridAxis polarAxis = this.MajorAxes.NewAxis();
                    polarAxis.Offset = i * angleStep;
                    this.MajorAxes.List.Add(polarAxis);
                }

                // Оси поворода
                SibCommands.SeparateAxisJig.AxisNextValue = "1";
                // Radial offsets use (i + 1), so none lies on the centre: with step 30 and scale 2
                // they are 60, 120 and 180.
                for (int i = 0; i < _numRadialAxes; i++)
                {
                    GridAxis radialAxis = this.OrthogonalAxes.NewAxis();
                    radialAxis.Offset = (i + 1) * radialStep * overallScale;
                    this.OrthogonalAxes.List.Add(radialAxis);
                }
            }
            else if (this._gridPlanType == typeof(OrthogonalGridPlan))
            {
                OrthogonalGridPlanStyle ogpStyle = (OrthogonalGridPlanStyle)StyleManager.GetDefaultStyle(typeof(OrthogonalGridPlan));

                this.MajorAxes.MinimalStep = ogpStyle.MinAxesStep;
                this.MajorAxes.GridPlanType = this._gridPlanType.FullName;

                this.OrthogonalAxes.MinimalStep = ogpStyle.MinAxesStep;
                this.OrthogonalAxes.GridPlanType = this._gridPlanType.FullName;

                this.MajorAxes.MaximalOffset = 0.0;
                this.OrthogonalAxes.MaximalOffset = 0.0;

                // As in the polar branch, the test uses the scaled default but keeps the unscaled
                // value. With scale 1 and MinAxesStep 100, each step becomes 100.
                double horizontalStep = ((_defaultHorizontalStep * overallScale) >= ogpStyle.MinAxesStep) ?
                    _defaultHorizontalStep : ogpStyle.MinAxesStep;
                double verticalStep = ((_defaultVerticalStep * overallScale) >= ogpStyle.MinAxesStep) ?
                    _defaultVerticalStep : ogpStyle.MinAxesStep;

                // SeparateAxisJig.AxisNextValue is set before each fill loop, so the major and
                // orthogonal lists are created under different AxisNextValue settings.
                SibCommands.SeparateAxisJig.AxisNextValue = "А";
                // Unlike radial axes, horizontal and vertical offsets start at zero: scale 1 and
                // step 60 give 0, 60 and 120.
                for (int i = 0; i < _numHorizontalAxes; ++i)
                {
                    GridAxis horizontalAxis = this.MajorAxes.NewAxis();
                    horizontalAxis.Offset = i * horizontalStep * overallScale;
                    this.MajorAxes.List.Add(horizontalAxis);
                }

                SibCommands.SeparateAxisJig.AxisNextValue = "1";
                for (int i = 0; i < _numVerticalAxes; ++i)
                {
                    GridAxis verticalAxis = this.OrthogonalAxes.NewAxis();
                    verticalAxis.Offset = i * verticalStep * overallScale;
                    this.OrthogonalAxes.List.Add(verticalAxis);
                }
            }

            // Handlers are bound and step values derived only after both lists are filled, in the
            // same order that OnDeserialized uses.
            this.MajorAxes.UpdateEventHandlers();
            this.OrthogonalAxes.UpdateEventHandlers();

            this.MajorAxes.UpdateStepValues();
            this.OrthogonalAxes.UpdateStepValues();
        }

        private void Initialize(ObjectId objectId)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                try
                {
                    // The object is opened for read; it is not opened if erased, but is opened
                    // even on a locked layer.
                    DBObject obj = tr.GetObject(objectId, OpenMode.ForRead, false, true);

                    // Only PolarGridPlan and OrthogonalGridPlan wrappers are handled. For any
                    // other wrapper the lists keep their initial contents and _gridPlanType stays
                    // null.
                    EntityWrapper entityWrapper = EntityWrapper.GetWrapper(obj as Entity);
                    if (entityWrapper != null)
                    {
                        if (entityWrapper is PolarGridPlan)
                        {
                            PolarGridPlan plan = (PolarGridPlan)entityWrapper;
                            PolarGridPlanStyle pgpStyle = ((PolarGridPlanStyle)plan.Style);
                            this.OverallScale = plan.OverallScale;

                            this.MajorAxes.GridPlanType = typeof(PolarGridPlan).FullName;
                            // LoadAxes fills this list from the plan's polar axes and the next
                            // from its radial ones. The style minima here are taken as they are,
                            // without the cap applied in Initialize(Type).
                            this.MajorAxes.List = GridAxisList.LoadAxes(plan, AxisOrientation.Polar);
                            this.MajorAxes.MinimalStep = pgpStyle.MinAngleStep;
                            this.MajorAxes.MaximalStep = _maximalAngleStep;
                            this.MajorAxes.Measure = OffsetMeasure.Angle;

                            this.OrthogonalAxes.GridPlanType = typeof(PolarGridPlan).FullName;
                            this.OrthogonalAxes.List = GridAxisList.LoadAxes(plan, AxisOrientation.Radial);
                            this.OrthogonalAxes.MinimalStep = pgpStyle.MinAxesStep;
                            this.OrthogonalAxes.MinimalOffset = this.OrthogonalAxes.MinimalStep;

                            // The point is assigned through Value, so the existing PickPoint
                            // instance is kept rather than replaced.
                            this.InsertionPoint.Value = plan.InsertionPoint;
                            this._gridPlanType = typeof(PolarGridPlan);
                        }
                        else if (entityWrapper is OrthogonalGridPlan)
                        {
                            OrthogonalGridPlan plan = (OrthogonalGridPlan)entityWrapper;
                            OrthogonalGridPlanStyle ogpStyle = ((OrthogonalGridPlanStyle)plan.Style);
                            this.OverallScale = plan.OverallScale;

                            this.MajorAxes.GridPlanType = typeof(OrthogonalGridPlan).FullName;
                            this.MajorAxes.List = GridAxisList.LoadHorizontal(plan);
                            this.MajorAxes.MinimalStep = ogpStyle.MinAxesStep;

                            this.OrthogonalAxes.GridPlanType = typeof(OrthogonalGridPlan).FullName;
                            this.OrthogonalAxes.List = GridAxisList.LoadVertical(plan);
                            this.OrthogonalAxes.MinimalStep = ogpStyle.MinAxesStep;

                            this.InsertionPoint.Value = plan.InsertionPoint;
                            this._gridPlanType = typeof(OrthogonalGridPlan);
                        }

                        // Step values are recomputed from the loaded lists for either grid kind.
                        this.MajorAxes.UpdateStepValues();
                        this.OrthogonalAxes.UpdateStepValues();
                    }
                }
                catch (System.Exception)
                {
                }
                // Commit also runs after a caught exception, since it sits outside the try; the
                // transaction only opened the object for read.
                tr.Commit();
            }
        }

        #endregion

        // Описываем свойства
        #region Properties

        public GridAxisList MajorAxes
        {
            get { return _majorAxes; }
            set 
            { 
                _majorAxes = value;
            }
        }

        public GridAxisList OrthogonalAxes
        {
            get { return _orthogonalAxes; }
            set 
            { 
                _orthogonalAxes = value;
            }
        }


        /// <summary>
        /// String form of _gridPlanType, which lets XmlSerializer carry the grid type even though
        /// the Type field is private.
        /// </summary>
        public string GridPlanType
        {
            get 
            {
                // The getter returns an empty string when no grid type is set.
                if (null != _gridPlanType)
                    return _gridPlanType.FullName;
                else
                    return string.Empty;                 
            }
            set 
            {
                // The name is resolved only in the executing assembly. A name not found there
                // gives null, and then no branch of OnDeserialized or CommitChanges applies.
                _gridPlanType = Assembly.GetExecutingAssembly().GetType(value);
            }
        }

        public PickPoint InsertionPoint
        {
            get { return _insertionPoint; }
            set 
            {
                _insertionPoint = value;
                // Only InsertionPoint raises a change notification; setting the axis lists or
                // OverallScale does not.
                OnPropertyChanged("InsertionPoint");
            }
        }

        // Масштаб координатной сетки.
        public double OverallScale
        {
            // Scale at which the axis lengths were built; OnDeserialized compares it with the
            // drawing's scale to rescale steps.
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Фиксирует изменения в сетке осей объекта в чертеже DWG
        /// </summary>
        public void CommitChanges()
        {
            // Dispatches on the grid type; with a null or any other type nothing is written.
            if (this._gridPlanType == typeof(PolarGridPlan))
            {
                CommitChangesPGP(this._gridPlanId);
            }
            else if (this._gridPlanType == typeof(OrthogonalGridPlan))
            {
                CommitChangesOGP(this._gridPlanId);
            }
        }

        private void CommitChangesPGP(ObjectId pgpId)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Transaction tr = doc.TransactionManager.StartTransaction();
            using (tr)
            {
                try
                {
                    // Both the reference and its definition are opened for write, because the axes
                    // are rebuilt in the definition.
                    BlockReference blockRef = (BlockReference)tr.GetObject(pgpId, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockRef.BlockTableRecord, OpenMode.ForWrite);

                    // Style, dimension style, text height and text style are read here, before
                    // CleanBlock, and written back after the rebuild, so the edit keeps them.
                    PolarGridPlan oldPgpData = new PolarGridPlan(blockRef);

                    // Подсказка стиля координатной сетки
                    Style oldStyle = oldPgpData.Style;
                    // Подсказка стиля размеров координатной сетки
                    string oldDimStyle = oldPgpData.DimensionsStyleName;
                    double oldTextHeight = oldPgpData.TextHeight;
                    ObjectId oldTextStyle = oldPgpData.TextStyle;

                    // After CleanBlock the axis data is emptied by deleting from the last index
                    // down to 0, so each index stays valid as entries are removed.
                    oldPgpData.Data.CleanBlock(blockRef, tr);
                    
                    // Теперь необходимо очистить список полярных и радиальных осей объекта oldPgpData
                    for (int i = oldPgpData.Data.GetAxisCount(AxisOrientation.Polar) - 1; i >= 0; --i) 
                    {
                        oldPgpData.Data.DeleteAxis(AxisOrientation.Polar, i);
                    }
                    for (int i = oldPgpData.Data.GetAxisCount(AxisOrientation.Radial) - 1; i >= 0; --i)
                    {
                        oldPgpData.Data.DeleteAxis(AxisOrientation.Radial, i);
                    }
                    
                    // Добавляем полярные оси
                    foreach (GridAxis polarAxis in this.MajorAxes.List)
                    {
                        // Each edited axis must wrap a GridPlan.AxisProps. Any other object makes
                        // the cast throw, and the whole update is rolled back.
                        GridPlan.AxisProps polAxes = (GridPlan.AxisProps)polarAxis.AxisObject;
                        // Axes are appended in list order, so the edited order becomes the plan's
                        // order.
                        oldPgpData.Data.AppendAxis(AxisOrientation.Polar, polAxes);
                    }

                    // Добавляем радиальные оси
                    foreach (GridAxis radialAxis in this.OrthogonalAxes.List)
                    {
                        GridPlan.AxisProps radAxes = (GridPlan.AxisProps)radialAxis.AxisObject;
                        oldPgpData.Data.AppendAxis(AxisOrientation.Radial, radAxes);
                    }

                    // Обновление блока
                    GridPlanData.InitBlockWithAxes(tr, btr,
                            oldPgpData.Data.GetAxisCount(AxisOrientation.Radial),
                            oldPgpData.Data.GetAxisCount(AxisOrientation.Polar),
                            new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));

                    // Axes and then dimensions are laid out in the block definition for the new
                    // counts, radial count first and polar count second, on the XY plane at the
                    // origin.
                    PolarGridPlan.PolarGridPlanData.InitBlockWithDimensions(tr, btr,
                            oldPgpData.Data.GetAxisCount(AxisOrientation.Radial),
                            oldPgpData.Data.GetAxisCount(AxisOrientation.Polar),
                            new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                    // MapToBlock pushes the refilled data into the reference at the plan's own
                    // OverallScale, not at the OverallScale of this object.
                    oldPgpData.Data.MapToBlock(blockRef, oldPgpData.OverallScale);

                    // Устанавливаем свойства полярной сетки, такие как высота текста,
                    // размерный стиль и стиль координатной сетки
                    oldPgpData.InsertionPoint = this.InsertionPoint.Value;
                    oldPgpData.DimensionsStyleName = oldDimStyle;
                    oldPgpData.Style = oldStyle;
                    oldPgpData.TextHeight = oldTextHeight;
                    oldPgpData.TextStyle = oldTextStyle;
                    
                    // Сохраняем свойства в блоке
                    oldPgpData.SaveXProp();
                    // The commit runs only when the whole rebuild got through; after an exception
                    // the transaction is aborted and the block stays as it was.
                    tr.Commit();
                }
                catch (System.Exception)
                {
                }
            }
        }

        private void CommitChangesOGP(ObjectId ogpId)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Transaction tr = doc.TransactionManager.StartTransaction();
            using (tr)
            {
                try
                {
                    BlockReference blockRef = (BlockReference)tr.GetObject(ogpId, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(blockRef.BlockTableRecord, OpenMode.ForWrite);

                    // Follows the same sequence as CommitChangesPGP, with horizontal axes taken
                    // from MajorAxes and vertical axes from OrthogonalAxes.
                    OrthogonalGridPlan oldOgpData = new OrthogonalGridPlan(blockRef);

                    // Подсказка стиля координатной сетки
                    Style oldStyle = oldOgpData.Style;
                    // Подсказка стиля размеров координатной сетки
                    string oldDimStyle = oldOgpData.DimensionsStyleName;
                    double oldTextHeight = oldOgpData.TextHeight;
                    ObjectId oldTextStyle = oldOgpData.TextStyle;

                    // Each axis list is cleared from its last index downward before the edited
                    // axes are appended.
                    oldOgpData.Data.CleanBlock(blockRef, tr);

                    // Теперь необходимо очистить список горизонтальных и вертикальных  осей объекта oldOgpData
                    for (int i = oldOgpData.Data.GetAxisCount(AxisOrientation.Horizontal) - 1; i >= 0; --i)
                    {
                        oldOgpData.Data.DeleteAxis(AxisOrientation.Horizontal, i);
                    }
                    for (int i = oldOgpData.Data.GetAxisCount(AxisOrientation.Vertical) - 1; i >= 0; --i)
                    {
                        oldOgpData.Data.DeleteAxis(AxisOrientation.Vertical, i);
                    }

                    // Добавляем горизонтальные и вертикальные оси
                    foreach (GridAxis major in this.MajorAxes.List)
                    {
                        GridPlan.AxisProps axesProp = (GridPlan.AxisProps)major.AxisObject;
                        oldOgpData.Data.AppendAxis(AxisOrientation.Horizontal, axesProp);
                    }
                    foreach (GridAxis orth in this.OrthogonalAxes.List)
                    {
                        GridPlan.AxisProps axesProp = (GridPlan.AxisProps)orth.AxisObject;
                        oldOgpData.Data.AppendAxis(AxisOrientation.Vertical, axesProp);
                    }

                    // Обновление блока
                    GridPlanData.InitBlockWithAxes(tr, btr,
                            oldOgpData.Data.GetAxisCount(AxisOrientation.Vertical),
                            oldOgpData.Data.GetAxisCount(AxisOrientation.Horizontal),
                            new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                    // The vertical count is passed first and the horizontal count second, matching
                    // the radial-then-polar order of the polar case.
                    OrthogonalGridPlan.OrthogonalGridPlanData.InitBlockWithDimensions(tr, btr,
                        oldOgpData.Data.GetAxisCount(AxisOrientation.Vertical),
                        oldOgpData.Data.GetAxisCount(AxisOrientation.Horizontal),
                        new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                    oldOgpData.Data.MapToBlock(blockRef, oldOgpData.OverallScale);

                    // Устанавливаем свойства ортогональной сетки, такие как высота текста,
                    // размерный стиль и стиль координатной сетки
                    oldOgpData.DimensionsStyleName = oldDimStyle;
                    oldOgpData.Style = oldStyle;
                    oldOgpData.TextHeight = oldTextHeight;
                    oldOgpData.TextStyle = oldTextStyle;
                    // Data is mapped to the block again after the saved properties are restored,
                    // and once more after Normalize, so the final mapping follows the last change.
                    oldOgpData.Data.MapToBlock(blockRef, oldOgpData.OverallScale);

                    // Here the insertion point is set after the first mappings and before
                    // Normalize.
                    oldOgpData.InsertionPoint = this.InsertionPoint.Value;

                    oldOgpData.Normalize();
                    oldOgpData.Data.MapToBlock(blockRef, oldOgpData.OverallScale);

                    // Сохраняем свойства в блоке
                    oldOgpData.SaveXProp();
                    tr.Commit();
                }
                catch (System.Exception)
                {
                }
            }
        }

        public bool Validate()
        {
            // Both lists must pass. Because of &&, the major list is checked only when the
            // orthogonal list passes, so a failing orthogonal list returns false without calling
            // MajorAxes.Validate.
            return OrthogonalAxes.Validate() && MajorAxes.Validate();
        }
    }
}
