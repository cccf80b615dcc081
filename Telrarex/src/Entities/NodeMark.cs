/*
 * Builds a node mark: a circle at MarkPosition with a node name inside it, and, when a sheet name
 * is set, a horizontal line through the centre with the node name above it and the sheet name
 * below it. Both names live in one two-part text read by Get2TextParts and written by
 * Set2TextParts, so each setter writes back the pair using the other part's current value.
 * WorldDraw optionally paints a filled background disk, then draws and disposes the temporary
 * entities that Explode builds. One grip moves MarkPosition, and the static nodeMarkName is set to
 * the numeric node name plus one whenever a name is assigned or UpdateStaticData runs.
 */
namespace Telrarex.Entities
{
    // Node mark entity
    public class NodeMark : TextualMark, INodeMark
    {
        /// <summary>
        /// Shared by every NodeMark instance; it holds one more than the last node name that parsed
        /// as an integer, e.g. name "12" gives 13, and a non-numeric name leaves it unchanged.
        /// </summary>
        public static int nodeMarkName = 1;

        /// <summary>
        /// Unscaled text height for both names, used only when a sheet name is present;
        /// ScaledTextHeightSmall multiplies it by _overallScale.
        /// </summary>
        private double _textHeightSmall;

        /// <summary>
        /// Distance of each text from the dividing line, before Explode multiplies it by
        /// _overallScale and the plane scale.
        /// </summary>
        private const double NODE_MARK_TEXT_OFFSET_BY_GOST = 0.7;

        // Construct from an existing entity
        public NodeMark(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt)
            : base(acadEnt) { }

        // Construct from an existing entity with an overrule set for certain components
        public NodeMark(Autodesk.AutoCAD.DatabaseServices.Entity acadEnt, Autodesk.AutoCAD.Runtime.Overrule overrule)
            : base(acadEnt, overrule) { }

        public override string EntityName => global::Telrarex.Properties.Resources.NodeMark;

        public string NodeName
        {
            get
            {
                OnProperty();
                string[] textPieces = Get2TextParts();
                // Part 0 is the node name; SheetName reads part 1 of the same array.
                return textPieces[0];
            }
            set
            {
                OnProperty();
                // Passing the current SheetName keeps the sheet part intact while only the node
                // part changes.
                Set2TextParts(value, SheetName);
                // обновление статической переменной
                try
                {
                    // Convert.ToInt32 throws on non-numeric or out-of-range text, which the catch
                    // swallows; a null name converts to 0, so the counter becomes 1.
                    nodeMarkName = System.Convert.ToInt32(value) + 1;
                }
                catch (System.Exception)
                {
                    // any error
                }

            }
        }

        public string SheetName
        {
            get
            {
                OnProperty();
                string[] textPieces = Get2TextParts();
                return textPieces[1];
            }
            set
            {
                OnProperty();
                // Mirrors the NodeName setter: the node part is re-read and written back
                // unchanged.
                Set2TextParts(NodeName, value);
            }
        }

        [XPropertyAttribute(1040, 2.5)]
        public double TextHeightSmall
        {
            get
            {
                OnProperty();
                return _textHeightSmall;
            }
            set
            {
                OnProperty();
                // Rejects zero, negatives and anything not above double.Epsilon, so the text can
                // never get a zero height.
                if (value <= double.Epsilon)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NegativeValueNotAllowed);
                }
                _textHeightSmall = value;
            }
        }

        private double ScaledTextHeightSmall
        {
            get
            {
                // For example, a small height of 2.5 with an overall scale of 10 gives 25 drawing
                // units.
                return _textHeightSmall * _overallScale;
            }
        }


        // Get unique class ID
        public override System.Guid GetClassID()
        {
            return new System.Guid(Telrarex.Common.List_of_Guids.NodeMarkGuid);
        }

        // Get grip points
        public override void GetGripPoints(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, double curViewUnitSize, int gripSize, Autodesk.AutoCAD.Geometry.Vector3d curViewDir, Autodesk.AutoCAD.DatabaseServices.GetGripPointsFlags bitFlags)
        {

            Autodesk.AutoCAD.Geometry.Plane plane = BaseEntity.GetPlane();
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d cs = plane.GetCoordinateSystem();

            // A single grip with Id 0 at the mark's insertion point; MoveGripPointsAt relies on
            // that Id.
            Telrarex.GripPoints.TelrarexGripData data = new Telrarex.GripPoints.TelrarexGripData();
            data.GripPoint = MarkPosition;
            data.Id = 0;
            grips.Add(data);
        }

        public override void MoveGripPointsAt(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, Autodesk.AutoCAD.Geometry.Vector3d offset, Autodesk.AutoCAD.DatabaseServices.MoveGripPointsFlags bitFlags)
        {

            Autodesk.AutoCAD.Geometry.Plane plane = BaseEntity.GetPlane();
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d cs = plane.GetCoordinateSystem();

            foreach (Telrarex.GripPoints.TelrarexGripData grip in grips)
            {
                int id = grip.Id;
                // Only Id 0 is handled, and moving it shifts the whole mark by the drag offset.
                if (id == 0) // первая ручка
                {
                    MarkPosition += offset;
                }

            }
        }

        public override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw wd)
        {
            // Set highlight state
            wd.SubEntityTraits.SetSelectionMarker(new System.IntPtr(15001));


            if (wd.IsDragging)
            {
                double scale = new Autodesk.AutoCAD.Geometry.Vector3d(BaseEntity.GetPlane(), Autodesk.AutoCAD.Geometry.Vector2d.XAxis).Length;
                MarkSize *= scale;
            }

            // Draw the node mark

            using (Autodesk.AutoCAD.DatabaseServices.DBObjectCollection tempEntities = new Autodesk.AutoCAD.DatabaseServices.DBObjectCollection())
            {
                // The mask is skipped while dragging and when proxy graphics are saved; fill type
                // and colour are restored afterwards so the exploded geometry is not filled with
                // the background colour.
                if (MaskBackground && !wd.IsDragging && wd.RegenType != Autodesk.AutoCAD.GraphicsInterface.RegenType.SaveWorldDrawForProxy)
                {
                    Autodesk.AutoCAD.GraphicsInterface.FillType fill = wd.SubEntityTraits.FillType;
                    Autodesk.AutoCAD.Colors.EntityColor color = wd.SubEntityTraits.TrueColor;
                    wd.SubEntityTraits.FillType = Autodesk.AutoCAD.GraphicsInterface.FillType.FillAlways;
                    wd.SubEntityTraits.TrueColor = Telrarex.Helpers.BackgroundHelper.GetBgColor(wd);
                    wd.Geometry.Circle(MarkPosition, ScaledMarkSize / 2, BaseEntity.Normal);
                    wd.SubEntityTraits.FillType = fill;
                    wd.SubEntityTraits.TrueColor = color;
                }

                // Explode's entities are temporary and never added to a database, so each is drawn
                // once and disposed right after.
                Explode(tempEntities);

                foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in tempEntities)
                {
                    entity.WorldDraw(wd);
                    entity.Dispose();
                }
            }
            return true;
        }

        public override void Explode(Autodesk.AutoCAD.DatabaseServices.DBObjectCollection entitySet)
        {
            Autodesk.AutoCAD.Geometry.Plane plane = BaseEntity.GetPlane();
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d cs = plane.GetCoordinateSystem();

            Autodesk.AutoCAD.Geometry.Vector3d textOffset = cs.Xaxis;
            Autodesk.AutoCAD.Geometry.Plane textPlane = new Autodesk.AutoCAD.Geometry.Plane(cs.Origin, plane.Normal);
            // Text rotation is the plane X axis angle measured in a plane through the origin with
            // the entity's normal.
            double angle = textOffset.AngleOnPlane(textPlane);

            double textSize = ScaledTextHeight;

            // Default used when there is no sheet name: with a baseline-aligned node text, a text
            // height of 5 puts the baseline 2.5 below the centre, roughly centring the text in the
            // circle.
            double textOffsetLengthUpper = -(ScaledTextHeight / 2);

            // окружность
            Autodesk.AutoCAD.DatabaseServices.Circle circle = new Autodesk.AutoCAD.DatabaseServices.Circle(MarkPosition, BaseEntity.Normal, ScaledMarkSize / 2);
            circle.SetPropertiesFrom(BaseEntity);
            entitySet.Add(circle);

            double widthFactor = 1;
            double oblique = 0;

            // Получение параметров стиля шрифта
            using (Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction tr = new Autodesk.AutoCAD.DatabaseServices.OpenCloseTransaction())
            {
                try
                {
                    Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord ttr =
                        tr.GetObject(
                            TextStyle,
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord;
                    widthFactor = ttr.XScale;
                    oblique = ttr.ObliquingAngle;    // в радианах
                }
                finally
                {
                    tr.Commit();
                }
            }

            // With a sheet name, both texts switch to the small height and sit on either side of
            // the line: at overall scale 1 and plane scale 1 the node baseline is 0.7 above the
            // centre and the sheet text's top is 0.7 below it.
            if (!string.IsNullOrEmpty(SheetName))
            {
                Autodesk.AutoCAD.Geometry.Plane textPlaneLeft = BaseEntity.GetPlane();

                double scale = new Autodesk.AutoCAD.Geometry.Vector3d(BaseEntity.GetPlane(), Autodesk.AutoCAD.Geometry.Vector2d.XAxis).Length;

                textOffsetLengthUpper = NODE_MARK_TEXT_OFFSET_BY_GOST * _overallScale * scale;
                var textOffsetLower = cs.Yaxis * textOffsetLengthUpper;

                textSize = ScaledTextHeightSmall * scale;

                // Создание горизонтальной линии через центр круга
                Autodesk.AutoCAD.Geometry.Vector3d halfline = cs.Xaxis * ScaledMarkSize / 2;

                // The line spans the full circle diameter along the plane X axis, halfline on each
                // side of MarkPosition.
                Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line();
                line.StartPoint = MarkPosition - halfline;
                line.EndPoint = MarkPosition + halfline;
                line.SetPropertiesFrom(BaseEntity);
                entitySet.Add(line);


                // Создание текста под линией

                Autodesk.AutoCAD.DatabaseServices.DBText textEntLower = new Autodesk.AutoCAD.DatabaseServices.DBText();
                textEntLower.SetDatabaseDefaults();
                textEntLower.TextString = SheetName;
                textEntLower.TextStyleId = BaseEntity.TextStyleId;
                textEntLower.Height = textSize;
                textEntLower.WidthFactor = widthFactor;
                textEntLower.Oblique = oblique;
                textEntLower.Normal = textPlaneLeft.Normal;
                textEntLower.Position = MarkPosition - textOffsetLower;
                textEntLower.Rotation = angle;
                textEntLower.HorizontalMode = Autodesk.AutoCAD.DatabaseServices.TextHorizontalMode.TextCenter;
                // Top alignment hangs the sheet text below its alignment point, so it stays under
                // the line whatever its height.
                textEntLower.VerticalMode = Autodesk.AutoCAD.DatabaseServices.TextVerticalMode.TextTop;
                textEntLower.AlignmentPoint = MarkPosition - textOffsetLower;
                // For centred and top modes the alignment point controls placement, and
                // AdjustAlignment recomputes Position from it using the working database.
                textEntLower.AdjustAlignment(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase);
                textEntLower.SetPropertiesFrom(BaseEntity);
                entitySet.Add(textEntLower);
            }
            // Текст номера узла
            if (!string.IsNullOrEmpty(NodeName))
            {
                // textOffsetLengthUpper is either the negative half-height set earlier or the
                // positive offset from the sheet-name branch, so the node text is centred without
                // a sheet name and lifted above the line with one.
                var textOffsetUpper = cs.Yaxis * textOffsetLengthUpper;
                Autodesk.AutoCAD.DatabaseServices.DBText textEntUpper = new Autodesk.AutoCAD.DatabaseServices.DBText();
                textEntUpper.SetDatabaseDefaults();
                textEntUpper.TextString = NodeName;
                textEntUpper.TextStyleId = BaseEntity.TextStyleId;
                textEntUpper.Height = textSize;
                textEntUpper.WidthFactor = widthFactor;
                textEntUpper.Oblique = oblique;
                textEntUpper.Normal = plane.Normal;
                textEntUpper.Position = MarkPosition + textOffsetUpper;
                textEntUpper.Rotation = angle;
                textEntUpper.HorizontalMode = Autodesk.AutoCAD.DatabaseServices.TextHorizontalMode.TextCenter;
                // Baseline alignment puts the bottom of the node text exactly at the offset point.
                textEntUpper.VerticalMode = Autodesk.AutoCAD.DatabaseServices.TextVerticalMode.TextBase;
                textEntUpper.AlignmentPoint = MarkPosition + textOffsetUpper;
                textEntUpper.AdjustAlignment(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase);
                textEntUpper.SetPropertiesFrom(BaseEntity);
                entitySet.Add(textEntUpper);
            }


        }

        /// <summary>
        /// Recomputes the shared counter from this mark's node name with the same parsing rules as
        /// the NodeName setter.
        /// </summary>
        internal override void UpdateStaticData()
        {
            // обновление статической переменной
            try
            {
                nodeMarkName = System.Convert.ToInt32(NodeName) + 1;
            }
            catch (System.Exception)
            {
                // any error
            }
        }


    }

}
