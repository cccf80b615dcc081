using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Telrarex.GripPoints;
using Telrarex.Properties;
using Telrarex.Styles;
using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using Telrarex.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Telrarex.Helpers;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Telrarex.Entities;

namespace Telrarex.Entities
{
    /// <summary>
    /// Leader whose geometry is read entirely from the first leader line of BaseEntity. The
    /// properties ptArrowHead, ptCornerContent and ptEndLineContent fall back to earlier vertices
    /// or the origin when the line has fewer than three vertices.
    /// </summary>
    public class DeadJoint : TextualLeader, IDeadJoint
    {
        #region Поля
        
        /// <summary>
        /// Backing value for the Version XProperty, the first integer item of this entity's XData
        /// layout.
        /// </summary>
        private int m_version = 0;
        /// <summary>
        /// Chooses which symbol GenerateJointTypeSignEntities draws. It also supplies the Welding
        /// flag that every call packing or parsing the fields passes to DeadJointSymbolFields.
        /// </summary>
        private DeadJointType m_jointType;
        /// <summary>
        /// Set only after OnProperty succeeds, so a throw there leaves it false and a later
        /// CheckInitialized call on this instance tries again.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Widths of the generated texts, measured by GetTextLength and cached by
        /// GenerateMainTextEntities for ptRoughSign. Each one is overwritten only when its own text
        /// is generated, so it keeps the value from the last time that text existed.
        /// </summary>
        private double m_dMainTextExtLenght;
        private double m_dMainTextIntLenght;
        private double m_dRoughTextExtLenght;
        private double m_dRoughTextIntLenght;
        /// <summary>
        /// Circle radius in plane units. CreateCirculationSymbol scales it through the transform,
        /// which includes OverallScale. Explode multiplies it by _currentScale when it trims the
        /// line and the arrow tail to the circle's edge.
        /// </summary>
        private double m_circulationSymbolRadius = 2.0;
        /// <summary>
        /// Single holder for every user-visible field. The property block below forwards to it, and
        /// DeadJointSymbolFields can replace it wholesale.
        /// </summary>
        private DeadJointSymbolFields m_deadJointFields = new DeadJointSymbolFields();
        /// <summary>
        /// Starts at HalfArrow, the same value the XProperty attribute on ArrowHeadType declares as
        /// its default.
        /// </summary>
        private ArrowHeadType m_arrowType = Telrarex.Entities.ArrowHeadType.HalfArrow;
        /// <summary>
        /// OverallScale divided by the active annotation scale. Explode recomputes it, and
        /// WorldDraw then reuses the value for its extra arrow.
        /// </summary>
        private double _currentScale = 1.0;
        /// <summary>
        /// Slot 0 holds the mask around the shelf texts (GenerateMainTextEntities) and slot 1 the
        /// mask around the texts along the arrow (GenerateAdditionTextEntities). Each slot keeps
        /// its last mask until its generator assigns a new one.
        /// </summary>
        private Mask[] m_masks = new Mask[2];

        #endregion

        #region Конструкторы
        /// <summary>
        /// Wraps an existing leader entity. CheckInitialized then either parses its contents or
        /// writes defaults.
        /// </summary>
        public DeadJoint(Entity acadEnt)
            : base(acadEnt)
        {
            CheckInitialized();
        }

        /// <summary>
        /// Same as the single-argument constructor, but the entity is bound to an overrule passed
        /// through to the base class.
        /// </summary>
        public DeadJoint(Entity acadEnt, Overrule overrule)
            : base(acadEnt, overrule)
        {
            CheckInitialized();
        }

        public override System.Guid GetClassID()
        {
            return new System.Guid(List_of_Guids.DeadJointGuid);
        }
        #endregion

        #region Переопределенные методы и свойства
        /// <summary>
        /// Version number written as the third XData item by ConvertOldXData. The base class
        /// compares stored versions against it to decide whether conversion runs.
        /// </summary>
        public override int CurrentVersion
        {
            get
            {
                return 768;
            }
        }

        /// <summary>
        /// Rewrites version 0 XData into the current layout and always returns true for that
        /// version. If the entity has no XData for the application, the new buffer stays empty, but
        /// the MText contents are still changed and the empty buffer is written. Any other version
        /// returns false without touching the entity.
        /// </summary>
        protected override bool ConvertOldXData(int oldVersion, Database db)
        {
            if (oldVersion != 0)
            {
                return false;
            }

            ResultBuffer xBufferCurrent = new ResultBuffer();
            ResultBuffer xBufferSource = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);
            if (xBufferSource != null)
            {
                // A source buffer with fewer than three leading items is rejected with
                // BadDxfSequence before anything is written.
                ResultBufferEnumerator enumerator = xBufferSource.GetEnumerator();
                // пропускасем 3 первых элемента хлама
                if (!enumerator.MoveNext() || !enumerator.MoveNext() || !enumerator.MoveNext())
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                //  заполняем новый список
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName/*1001*/, TelrarexApp.RegAppName(_acadEnt.Database)));
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString/*1000*/, GetType().Name));
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32/*1071*/, CurrentVersion));
                // 1-й парамерт длина стрелки
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataAsciiString/*1000*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                } xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString/*=1000*/, enumerator.Current.Value as string));
                // тип наконечника
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32/*1071*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                // Old arrow codes are remapped before storing: Arrow becomes ViewType1 and
                // OpenArrow becomes ViewType2. Any other value is kept unchanged.
                ArrowHeadType headType = (ArrowHeadType)enumerator.Current.Value;
                if (Telrarex.Entities.ArrowHeadType.Arrow == headType)
                    headType = Telrarex.Entities.ArrowHeadType.ViewType1;
                if (Telrarex.Entities.ArrowHeadType.OpenArrow == headType)
                    headType = Telrarex.Entities.ArrowHeadType.ViewType2;
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32/*=1071*/, headType));

                // радиус кр. 1-го параметра
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataReal/*1040*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                // The radius item is copied unchanged, including its type code.
                xBufferCurrent.Add(enumerator.Current);
      
                // т.к. шов сварной - то все поля присутствуют
                // тип шва
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32/*1071*/, DeadJointType.Welding));
                //радиус кругл. шва
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32/*1071*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                xBufferCurrent.Add(enumerator.Current);
                // номера полок
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32/*1071*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                // Old shelf bits move up four bit positions so the low four bits stay free. For
                // example, an old value of 3 is stored as 48.
                int rowMask = ((int)enumerator.Current.Value) << 4;
                xBufferCurrent.Add(new TypedValue((int)DxfCode.ExtendedDataInteger32/*1071*/, rowMask));

                // размер буквы
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataReal/*1040*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                xBufferCurrent.Add(enumerator.Current);
                // высота буквы
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataReal/*1040*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                xBufferCurrent.Add(enumerator.Current);
                // стиль буквы
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32/*1071*/)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.BadDxfSequence);
                }
                xBufferCurrent.Add(enumerator.Current);
            
            }

            // и записываем в примитив
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The MText contents gain one more line break, in upper case. The MText and the
                // rebuilt XData are assigned to the leader inside one committed transaction.
                MLeader ld = _acadEnt.Id.GetObject(OpenMode.ForWrite) as MLeader;
                MText txt = ld.MText;
                txt.Contents = txt.Contents+MText.LineBreak.ToUpper();
                ld.XData = xBufferCurrent;
                ld.MText = txt;
            
                tr.Commit();
            }
          
            return true;
        }

        /// <summary>
        /// Runs the same arrow remapping as ConvertOldXData, but through the ArrowHeadType property
        /// on the already-loaded instance, then persists it with SaveXProp. Only version 0 is
        /// handled.
        /// </summary>
        protected override void ConvertOldVersion(int oldVersion, Database db)
        {
            if (oldVersion == 0) // first version
            {
                Transaction tr = db.TransactionManager.StartTransaction();
                using (tr)
                {
                    // Opens the entity for write inside the transaction before the property
                    // setters and SaveXProp modify it.
                    tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
                    if (Telrarex.Entities.ArrowHeadType.Arrow == ArrowHeadType)
                        ArrowHeadType = Telrarex.Entities.ArrowHeadType.ViewType1;
                    if (Telrarex.Entities.ArrowHeadType.OpenArrow == ArrowHeadType)
                        ArrowHeadType = Telrarex.Entities.ArrowHeadType.ViewType2;
                    SaveXProp();
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Appends this entity's graphics to entitySet: the shelf line, the arrow, then texts and
        /// symbols. Any exception is swallowed, so the caller may receive a partial set.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            try
            {
                // A scale of 0 means the current annotation scale is not attached to this entity
                // and ANNOALLVISIBLE is off. Nothing is produced, which hides the entity in that
                // viewport.
                double dAnnoScale = GetActiveAnnoScale(null);
                if(dAnnoScale <= 0.0)
                {
                    return;
                }

                // Must run before any size is computed, because the arrow size and the circle
                // trimming below read _currentScale.
                UpdateCurrentScale(dAnnoScale);

                // Remembers the starting count so the layer loop only touches entities added by
                // this call.
                int iCount = entitySet.Count;

                // линия от точки прилипания до узла выноски
                Line ln = new Line(ptCornerContent, ptEndLineContent);
                ln.SetDatabaseDefaults();
                ln.Color = BaseEntity.Color;
                // With a circulation circle at the corner, the line starts on the circle rather
                // than at its centre.
                if (Circulation)
                {
                    // Moves the line start onto the circle edge. Example: corner (0,0,0), shelf
                    // end (10,0,0), radius 2 and scale 1 give a line that starts at (2,0,0).
                    ln.StartPoint = ln.StartPoint + Geo.Normalize(ln.Delta) * m_circulationSymbolRadius * _currentScale;
                }
                entitySet.Add(ln);

                // стрелка
                ArrowHelper arrow = new ArrowHelper();
                arrow.Owner = BaseEntity;
                arrow.ArrowType = ArrowHeadType;
                arrow.Plane = BaseEntity.GetPlane();
                arrow.ArrowSize = ArrowHeadSize * _currentScale;
                arrow.HeadPoint = ptArrowHead;
                arrow.TailPoint = ptCornerContent;
                if (Circulation)
                {
                    Vector3d delta = ptArrowHead - ptCornerContent;
                    // The arrow tail is trimmed toward the tip by the same radius, so the arrow
                    // also stops at the circle instead of its centre.
                    arrow.TailPoint = arrow.TailPoint + Geo.Normalize(delta) * m_circulationSymbolRadius * _currentScale;
                }
                arrow.Explode(entitySet);

                // остальное
                Transform tran = GetTransform();
                ExplodeTextAndSymbols(entitySet, tran);

                // задаем __всем__ созданным примитивам текущий слой
                ObjectId layerId = BaseEntity.LayerId;
                int iNewCount = entitySet.Count;
                try
                {
                    // Only entries added in this call get the leader's layer. A failure here is
                    // ignored and leaves the remaining entries on their own layer.
                    for (int i = iCount; i < iNewCount; i++)
                    {
                        Entity ent = entitySet[i] as Entity;
                        if (ent != null)
                        {
                            ent.LayerId = layerId;
                        }
                    }
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Draws a temporary explode of the entity. Masks go first so they lie under the geometry,
        /// each exploded entity is drawn and disposed, and an arrow is then drawn through
        /// CommonDraw. Returns false only if an exception escapes.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            try
            {
                using (DBObjectCollection entitySet = new DBObjectCollection())
                {
                    Explode(entitySet);

                    // задний фон под выноской
                    if (MaskBackground && !wd.IsDragging)
                    {
                        // Masks are skipped while dragging. Those drawn here are whatever m_masks
                        // holds after the Explode call above.
                        foreach (Mask mask in m_masks)
                        {
                            if (mask != null)
                            {
                                mask.Draw(wd);
                            }
                        }
                    }

                    foreach (Drawable ent in entitySet)
                    {
                        ent.WorldDraw(wd);
                        ent.Dispose();
                    }
                }

                // стрелка
                ArrowHelper arrow = new ArrowHelper();
                arrow.Owner = BaseEntity;
                arrow.ArrowType = ArrowHeadType;
                arrow.Plane = BaseEntity.GetPlane();
                arrow.ArrowSize = ArrowHeadSize * _currentScale;
                arrow.HeadPoint = ptArrowHead;
                arrow.TailPoint = ptCornerContent;
                if (Circulation)
                {
                    Vector3d delta = ptArrowHead - ptCornerContent;
                    arrow.TailPoint = arrow.TailPoint + Geo.Normalize(delta) * m_circulationSymbolRadius * _currentScale;
                }
                arrow.CommonDraw(wd);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            try
            {
                MLeader leader = BaseEntity;
                int count = Math.Min(leader.VerticesCount(0), 2);
                for (int i = 0; i < count; i++)
                {
                    Point3d pt1 = leader.GetVertex(0/*line index*/, i);
                    TelrarexGripData gd = new TelrarexGripData();

                    gd.GripPoint = pt1;
                    gd.Id = i;
                    grips.Add(gd);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Applies a grip drag directly to the leader vertices. It returns at once if the leader is
        /// not open for write or the offset is zero, and swallows any exception.
        /// </summary>
        public override void MoveGripPointsAt(
            GripDataCollection grips,
            Vector3d offset,
            MoveGripPointsFlags bitFlags)
        {

            try
            {
                if (!BaseEntity.IsWriteEnabled)
                    return;
                if (offset.IsZeroLength())
                    return;

                MLeader leader = BaseEntity;

                // Caps the vertex count at three, because only tip, corner and shelf end take part
                // in editing.
                int iVertCount = Math.Min(leader.VerticesCount(0), 3);

                foreach (GripData gd in grips)
                {
                    if (gd is TelrarexGripData)
                    {

                        TelrarexGripData grip = (gd as TelrarexGripData);
                        switch (grip.Id)
                        {
                            case 0: // перемещение блока текста
                                // Every vertex gets the same offset, so the arrow tip moves too
                                // and the whole leader translates rigidly.
                                for (int i = 0; i < iVertCount; i++)
                                {
                                    Point3d ptVertex = leader.GetVertex(0/*line index*/, i);
                                    leader.SetVertex(0/*line index*/, i, (ptVertex + offset));
                                }
                                break;
                            case 1:// перемещение одного угла
                                Point3d ptVertex1 = leader.GetVertex(0/*line index*/, 1);
                                leader.SetVertex(0/*line index*/, 1, (ptVertex1 + offset));
                                // After the corner moves, AdjustEndPoint recomputes the shelf end
                                // from the new corner, keeping the shelf as long as the text. This
                                // applies only when a third vertex exists.
                                if (iVertCount > 2)
                                    AdjustEndPoint();
                                break;
                            case 2:// перемещение другого угла
                                Transform tran = GetTransform();
                                Point3d ptVertex2 = leader.GetVertex(0/*line index*/, 2).TransformBy(tran.Inverse);
                                Vector3d ptOffset2 = offset.TransformBy(tran.Inverse);
                                // Только в горизонтальной плоскости !
                                Vector3d newOffset = new Vector3d(ptOffset2.X, 0.0, 0.0);
                                ptVertex2 = ptVertex2 + newOffset;
                                ptVertex2 = ptVertex2.TransformBy(tran.Direct);
                                leader.SetVertex(0/*line index*/, 2, ptVertex2);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Проекция точки на линию стрелки выноски
        /// </summary>
        internal Point3d GetProjectionPoint(Point3d ptPoint)
        {
            // Projects ptPoint onto the infinite line through the arrow tip and the corner; the
            // parameter is not clamped. Example: tip (0,0,0), corner (4,0,0) and point (2,3,0)
            // give param 0.5 and (2,0,0), while point (6,1,0) gives param 1.5 and (6,0,0). A
            // zero-length arrow returns the tip.
            Vector3d delta = ptCornerContent - ptArrowHead;
            double length = delta.Length;
            if (length == 0.0)
            {
                return ptArrowHead;
            }

            double lengthSquared = delta.X * delta.X + delta.Y * delta.Y + delta.Z * delta.Z;
            double param = ((ptPoint.X - ptArrowHead.X) * delta.X + (ptPoint.Y - ptArrowHead.Y) * delta.Y + (ptPoint.Z - ptArrowHead.Z) * delta.Z) / lengthSquared;
            return new Point3d(ptArrowHead.X + delta.X * param, ptArrowHead.Y + delta.Y * param, ptArrowHead.Z + delta.Z * param);
        }

        /// <summary>
        /// Skips the adjustment while OverallScale is zero or negative, because AdjustEndPoint
        /// multiplies by it.
        /// </summary>
        protected override void AdjustTextLocation()
        {
            if (OverallScale > 0.0)
            {
                AdjustEndPoint();
            }
        }

        /// <summary>
        /// Refits the shelf only when the old scale was positive, the scale really changed and the
        /// leader is writable. AdjustEndPoint writes vertices, so the writable check matters.
        /// </summary>
        protected internal override void SubOverallScaleChanged(double dOld, double dNew)
        {
            base.SubOverallScaleChanged(dOld, dNew);
            if (dOld > 0.0 && Math.Abs(dOld - dNew) > double.Epsilon && BaseEntity.IsWriteEnabled)
            {
                AdjustEndPoint();
            }
        }

        public override string EntityName
        {
            get { return Resources.DeadJoint; }
        }
        #endregion

        #region Свойства
        [XProperty((short)DxfCode.ExtendedDataInteger32, 0)]
        private int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
        
        /// <summary>
        /// The setter goes through ArrowHelper.SetArrowHeadTypeImpl, which receives the backing
        /// field by ref, rather than assigning it directly.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataInteger32, Telrarex.Entities.ArrowHeadType.HalfArrow)]
        public ArrowHeadType ArrowHeadType
        {
            get
            {
                return m_arrowType;
            }
            set
            {
                ArrowHelper.SetArrowHeadTypeImpl(BaseEntity, ref m_arrowType, value);
            }
        }

		/// <summary>
		/// Setting it does not repack fields or refit the shelf. The Welding flag it implies takes
		/// effect the next time fields are packed or parsed.
		/// </summary>
		[XProperty((short)DxfCode.ExtendedDataInteger32, DeadJointType.Welding)]
        public DeadJointType JointType
        {
            get { return m_jointType; }
            set { m_jointType = value; }
        }

        /// <summary>
        /// Packs or unpacks all non-text fields as a single integer, which is how they are stored
        /// as an XProperty. Writes are ignored while SetToDefaultContext is true.
        /// </summary>
        [XProperty((short)DxfCode.ExtendedDataInteger32, 0)]
        private int NonTextFields
        {
            get
            {
                return m_deadJointFields.JoinNonTextFields((this.JointType == DeadJointType.Welding));
            }
            set
            {
                if (!this.SetToDefaultContext)
                {
                    m_deadJointFields.InitNonTextFields(value, (this.JointType == DeadJointType.Welding));
                }
            }
        }

        /// <summary>
        /// Stored on the leader as ArrowSize divided by the per-type factor from
        /// ArrowHelper.GetScaleFactor, and multiplied back when read. A factor of 2 and a value of
        /// 5 store 2.5. Zero or negative values throw NegativeValueNotAllowed.
        /// </summary>
        public double ArrowHeadSize
        {
            get
            {
                return BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(this.ArrowHeadType);
            }
            set
            {
                if (value <= 0.0)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NegativeValueNotAllowed);
                }
                BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(this.ArrowHeadType);
            }
        }

        /// <summary>
        /// Uses the same formula and the same BaseEntity.ArrowSize as ArrowHeadSize, so setting
        /// either one changes both. It sets the size of the joint type symbols and the gaps around
        /// the texts along the arrow.
        /// </summary>
        public double JointSignsSize
        {
            get
            {
                return BaseEntity.ArrowSize * ArrowHelper.GetScaleFactor(this.ArrowHeadType);
            }
            set
            {
                if (value <= 0.0)
                {
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NegativeValueNotAllowed);
                }
                BaseEntity.ArrowSize = value / ArrowHelper.GetScaleFactor(this.ArrowHeadType);
            }
        }

        /// <summary>
        /// Text-field setters store the value, then UpdateText rewrites the MText contents and
        /// refits the shelf.
        /// </summary>
        public string CountJoints
        {
            get { return m_deadJointFields.CountJoints; }
            set
            {
                m_deadJointFields.CountJoints = value;
                UpdateText();
            }
        }

        public string IndexJoint
        {
            get { return m_deadJointFields.IndexJoint; }
            set
            {
                m_deadJointFields.IndexJoint = value;
                UpdateText();
            }
        }

        public string ControlCategory
        {
            get { return m_deadJointFields.ControlCategory; }
            set
            {
                m_deadJointFields.ControlCategory = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Non-text setters go through UpdateNonText. Circulation also adds 2 to TextWidth, so the
        /// shelf grows by that much when it is turned on.
        /// </summary>
        public bool Circulation
        {
            get { return m_deadJointFields.Circulation; }
            set
            {
                m_deadJointFields.Circulation = value;
                UpdateNonText();
            }
        }

        public bool AssemblyJoint
        {
            get { return m_deadJointFields.AssemblyJoint; }
            set
            {
                m_deadJointFields.AssemblyJoint = value;
                UpdateNonText();
            }
        }

        public string StandardJoint
        {
            get { return m_deadJointFields.StandardJoint; }
            set
            {
                m_deadJointFields.StandardJoint = value;
                UpdateText();
            }
        }

        public string Designation
        {
            get { return m_deadJointFields.Designation; }
            set
            {
                m_deadJointFields.Designation = value;
                UpdateText();
            }
        }

        public string Type
        {
            get { return m_deadJointFields.Type; }
            set
            {
                m_deadJointFields.Type = value;
                UpdateText();
            }
        }

        public string CatetLenght
        {
            get { return m_deadJointFields.CatetLenght; }
            set
            {
                m_deadJointFields.CatetLenght = value;
                UpdateText();
            }
        }

        public string JointLenght
        {
            get { return m_deadJointFields.JointLenght; }
            set
            {
                m_deadJointFields.JointLenght = value;
                UpdateText();
            }
        }

        public KindJointSymbol KindJointSymbol
        {
            get { return m_deadJointFields.KindJointSymbol; }
            set
            {
                m_deadJointFields.KindJointSymbol = value;
                UpdateNonText();
            }
        }

        public string JointStepSize
        {
            get { return m_deadJointFields.JointStepSize; }
            set
            {
                m_deadJointFields.JointStepSize = value;
                UpdateText();
            }
        }

        public SubsidiarySign SubsidiarySignExternal
        {
            get { return m_deadJointFields.SubsidiarySignExternal; }
            set
            {
                m_deadJointFields.SubsidiarySignExternal = value;
                UpdateNonText();
            }
        }

        public SubsidiarySign SubsidiarySignInternal
        {
            get { return m_deadJointFields.SubsidiarySignInternal; }
            set
            {
                m_deadJointFields.SubsidiarySignInternal = value;
                UpdateNonText();
            }
        }

        /// <summary>
        /// Roughness values affect both the MText contents and the packed flags, so both update
        /// paths run.
        /// </summary>
        public string RoughnessTextExt
        {
            get { return m_deadJointFields.RoughnessTextExternal; }
            set
            {
                m_deadJointFields.RoughnessTextExternal = value;
                UpdateText();
                UpdateNonText();
            }
        }

        public string RoughnessTextInt
        {
            get { return m_deadJointFields.RoughnessTextInternal; }
            set
            {
                m_deadJointFields.RoughnessTextInternal = value;
                UpdateText();
                UpdateNonText();
            }
        }

        public RoughnessSign RoughnessSignExternal
        {
            get { return m_deadJointFields.RoughnessSignExternal; }
            set
            {
                m_deadJointFields.RoughnessSignExternal = value;
                UpdateText();
                UpdateNonText();
            }
        }

        public RoughnessSign RoughnessSignInternal
        {
            get { return m_deadJointFields.RoughnessSignInternal; }
            set
            {
                m_deadJointFields.RoughnessSignInternal = value;
                UpdateText();
                UpdateNonText();
            }
        }

        public string TechnicalRequirements
        {
            get { return m_deadJointFields.TechnicalRequirements; }
            set
            {
                m_deadJointFields.TechnicalRequirements = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Assigns the caller's instance itself, then regenerates text and flags from it. Later
        /// edits made directly on that object skip both updates until a setter here runs.
        /// </summary>
        public DeadJointSymbolFields DeadJointSymbolFields
        {
            get { return m_deadJointFields; }
            set
            {
                m_deadJointFields = value;
                UpdateText();
                UpdateNonText();
            }
        }

        /// <summary>
        /// Главный текст для выноски
        /// </summary>
        private string JointMainText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(StandardJoint);
                if (!string.IsNullOrEmpty(Designation))
                {
                    sb.Append('-');
                    sb.Append(Designation);
                }

                if (!string.IsNullOrEmpty(Type))
                {
                    sb.Append('-');
                    sb.Append(Type);
                }

                if (!string.IsNullOrEmpty(CatetLenght))
                {
                    sb.Append('-');
                    sb.Append('\uE951');
                    sb.Append(CatetLenght);
                }

                if (!string.IsNullOrEmpty(JointLenght))
                {
                    sb.Append('-');
                    sb.Append(JointLenght);
                }

                if (KindJointSymbol != KindJointSymbol.None && (!string.IsNullOrEmpty(JointStepSize)))
                {
                    if (KindJointSymbol == KindJointSymbol.Zigzag)
                    {
                        sb.Append('\uE953');
                    }
                    else
                    {
                        sb.Append('\uE952');
                    }

                    sb.Append(JointStepSize);
                }

                // The sign for the side the leader points to is appended to the main line.
                // CutEnforcement and SmoothTransition use different glyphs for each side, while
                // NoClosedContour uses one glyph for both.
                switch (this.isExternal ? this.SubsidiarySignExternal : this.SubsidiarySignInternal)
                {
                    case SubsidiarySign.CutEnforcement:
                        sb.Append(this.isExternal ? '\uE940' : '\uE943');
                        break;
                    case SubsidiarySign.NoClosedContour:
                        sb.Append('\uE942');
                        break;
                    case SubsidiarySign.SmoothTransition:
                        sb.Append(this.isExternal ? '\uE941' : '\uE944');
                        break;
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Текст для выноски с внешней стороны
        /// </summary>
        private string RoughnessExternalText
        {
            get
            {
                return RoughnessTextExt;
            }
        }

        /// <summary>
        /// Второстепенный знак с наружной стороны
        /// </summary>
        private string JointSecondaryText
        {
            get
            {
                switch (this.isExternal ? this.SubsidiarySignInternal : this.SubsidiarySignExternal)
                {
                    case SubsidiarySign.CutEnforcement:
                        return new string(this.isExternal ? '\uE943' : '\uE940', 1);
                    case SubsidiarySign.NoClosedContour:
                        return new string('\uE942', 1);
                    case SubsidiarySign.SmoothTransition:
                        return new string(this.isExternal ? '\uE944' : '\uE941', 1);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Текст для выноски с внутренней стороны
        /// </summary>
        private string RoughnessInternalText
        {
            get
            {
                return RoughnessTextInt;
            }
        }

        /// <summary>
        /// Текст дополнительных выносок с наружной стороны
        /// </summary>
        private string ArrowTextExtSide
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                string s = CountJoints;
                if (false == string.IsNullOrEmpty(s))
                {
                    sb.Append(s);
                }

                string number = IndexJoint;
                if (false == string.IsNullOrEmpty(number))
                {
                    sb.Append('№');
                    sb.Append(number);
                }

                return sb.ToString();

            }
        }

        /// <summary>
        /// Текст дополнительных выносок с внутренней стороны
        /// </summary>
        private string ArrowTextIntSide
        {
            get
            {
                return ControlCategory;
            }
        }

        /// <summary>
        /// Метод определяет направление выноски (вправо / влево)
        /// </summary>
        /// <returns></returns>
        private bool IsRight
        {
            get
            {
                MLeader leader = BaseEntity;

                int iCount = leader.VerticesCount(0);
                if (iCount < 3)
                {
                    return true;
                }

                Matrix3d tran = GetTransformMatrix();
                Matrix3d inverseTran = tran.Inverse();

                Point3d pt1 = leader.GetVertex(0/*line index*/, 1).TransformBy(inverseTran);
                Point3d pt2 = leader.GetVertex(0/*line index*/, 2).TransformBy(inverseTran);

                return (pt1.X <= pt2.X);
            }
        }

        /// <summary>
        /// Метод определяет - выноска с внешней строны или нет?
        /// </summary>
        private bool isExternal
        {
            get
            {
                return this.m_deadJointFields.ExternalSide;
            }
        }

        /// <summary>
        /// Точка острия стрелки
        /// </summary>
        private Point3d ptArrowHead
        {
            get
            {
                // With no vertices the origin is returned, so the other geometry collapses there
                // instead of throwing.
                MLeader leader = BaseEntity;

                int iCount = leader.VerticesCount(0);
                if (iCount == 0)
                {
                    return new Point3d();
                }

                return leader.GetVertex(0/*line index*/, 0);
            }
        }

        /// <summary>
        /// Угловая точка
        /// </summary>
        private Point3d ptCornerContent
        {
            get
            {
                MLeader leader = BaseEntity;

                // With exactly one vertex the corner coincides with the tip, which makes the arrow
                // zero-length. ExplodeTextAndSymbols and GenerateAdditionTextEntities check for
                // that case.
                int iCount = leader.VerticesCount(0);
                if (iCount < 2)
                {
                    if (iCount == 0)
                    {
                        return new Point3d();
                    }
                    return leader.GetVertex(0/*line index*/, 0);
                }

                return leader.GetVertex(0/*line index*/, 1);
            }
        }

        /// <summary>
        /// Конечная точка выноски
        /// </summary>
        private Point3d ptEndLineContent
        {
            get
            {
                MLeader leader = BaseEntity;

                // With one or two vertices the last existing vertex stands in for the shelf end.
                int iCount = leader.VerticesCount(0);
                if (iCount < 3)
                {
                    if (iCount == 0)
                    {
                        return new Point3d();
                    }
                    return leader.GetVertex(0/*line index*/, iCount - 1);
                }

                return leader.GetVertex(0/*line index*/, 2);
            }
        }

        /// <summary>
        ///  Высота (ширина) для основного текста выноски c наружной стороны
        /// </summary>
        private double MainTextExtLenght
        {
            get { return m_dMainTextExtLenght; }
            set { m_dMainTextExtLenght = value; }
        }

        /// <summary>
        /// Высота (ширина) для основного текста выноски c внутренней стороны
        /// </summary>
        private double MainTextIntLenght
        {
            get { return m_dMainTextIntLenght; }
            set { m_dMainTextIntLenght = value; }
        }

        /// <summary>
        /// Высота (ширина) для текста шероховатости c наружной стороны
        /// </summary>
        private double RoughTextExtLenght
        {
            get { return m_dRoughTextExtLenght; }
            set { m_dRoughTextExtLenght = value; }
        }

        /// <summary>
        /// Высота (ширина) для текста шероховатости c внутренней стороны
        /// </summary>
        private double RoughTextIntLenght
        {
            get { return m_dRoughTextIntLenght; }
            set { m_dRoughTextIntLenght = value; }
        }

        /// <summary>
        /// Координаты знака шероховатости
        /// </summary>
        private Point3d ptRoughSign
        {
            // Anchor of the roughness sign on the shelf. For a right shelf it steps back from the
            // shelf end by the internal roughness width plus the horizontal offset; otherwise it
            // steps forward by the main and external roughness widths plus the offset. Example:
            // corner (0,0,0), end (100,0,0), right, width 8 and offset 1 give (91,0,0).
            get
            {
                Point3d p;
                Vector3d delta = ptEndLineContent - ptCornerContent;
                if (IsRight)
                {
                    p = ptEndLineContent - (RoughTextIntLenght + ((DeadJointStyle)Style).HorizontalTextOffset) * Geo.Normalize(delta);
                }
                else
                {
                    p = ptEndLineContent + (MainTextExtLenght + RoughTextExtLenght + ((DeadJointStyle)Style).HorizontalTextOffset) * Geo.Normalize(delta);
                }

                return p;
            }
        }

        /// <summary>
        /// Координаты знака типа шва
        /// </summary>
        private Point3d ptJointTypeSign
        {
            // Midpoint of the arrow: tip (0,0,0) and corner (10,4,0) give (5,2,0). Every joint
            // type symbol is built around this point.
            get
            {
                Point3d p;
                Vector3d delta = ptCornerContent - ptArrowHead;
                p = ptArrowHead + delta / 2;

                return p;
            }
        }

        #endregion

        #region Методы
        /// <summary>
        /// Метод корректирует положение угловой точки выноски
        /// </summary>
        internal void AdjustEndPoint()
        {
            // Despite its name this is the plane's X axis as a world unit vector, the direction
            // the shelf runs.
            Vector3d normal = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis).GetNormal();
            DeadJointStyle ds = (DeadJointStyle)Style;
            double dDelta = TextWidth + ds.HorizontalTextOffset * OverallScale;
            Plane plane = BaseEntity.GetPlane();
            Point3d ptFirst = BaseEntity.GetFirstVertex(base.GetFirstLeaderLineIndex());

            // The sign of X tells which side of the first vertex the content lies on. That sign
            // picks the shelf direction below; at exactly zero an existing vertex 2 is left
            // unchanged.
            Vector2d vNext = (ContentsPosition - ptFirst).Convert2d(plane);

            int iCount = BaseEntity.VerticesCount(0);
            if (iCount == 2)
            {
				// A two-vertex leader gets its third vertex appended on the positive side. The
				// negative check below is a separate if, so it can then move that new vertex to
				// the negative side.
				BaseEntity.AddLastVertex( 0, ptCornerContent + dDelta * normal );
			}
			else if( vNext.X > 0 )
			{
				BaseEntity.SetVertex(0, 2, ptCornerContent + dDelta * normal);
			}
        	if( vNext.X < 0 )
        	{
        		BaseEntity.SetVertex(0, 2, ptCornerContent - dDelta * normal);
        	}
       }

        /// <summary>
        /// Метод вычисляет ширину основного текста выноски
        /// </summary>
        private double TextWidth
        {
            get
            {
                // The DBText items generated here go into a local collection and are not drawn;
                // only the side effect on the mask and width fields is used.
                Transform tran = GetTransform();
                DBObjectCollection ents = new DBObjectCollection();
                GenerateMainTextEntities(ents, tran);

                double textLenght = 0.0;
                if (this.DeadJointSymbolFields.Circulation)
                {
                    textLenght += 2.0;
                }

                if ((m_masks != null)
                    && (m_masks[0] != null))
                    textLenght += (m_masks[0].BB.MaxPoint.X - m_masks[0].BB.MinPoint.X) * this.OverallScale;

                return textLenght;
            }
        }

        /// <summary>
        /// Runs once per instance. A leader with empty MText contents gets the default style, field
        /// defaults, generated text and saved XProperties. Otherwise the fields are parsed from the
        /// contents and then from the packed integer. Any exception is swallowed.
        /// </summary>
        private void CheckInitialized()
        {
            if (m_initialized)
            {
                return;
            }

            try
            {
                // Runs before the text check so the persisted properties, including JointType, are
                // loaded before its Welding flag is used.
                OnProperty();

                m_initialized = true;

                // проверяем, установлены ли у выноски значения по умолчанию
                string text = GetText();
                if (string.IsNullOrEmpty(text))
                {
                    InitDefaultStyle();
                    LoadDefaultsFromStyle();

                    text = m_deadJointFields.JointTextFields((this.JointType == DeadJointType.Welding));
                    SetText(text);

                    SaveXProp();
                }
                else
                {
                    m_deadJointFields.InitTextFields(text, (this.JointType == DeadJointType.Welding));
                    m_deadJointFields.InitNonTextFields(this.NonTextFields, (this.JointType == DeadJointType.Welding));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Regenerates the contents from the fields, writes them to the MText, then refits the
        /// shelf to the new width.
        /// </summary>
        private void UpdateText()
        {
            string text = m_deadJointFields.JointTextFields((this.JointType == DeadJointType.Welding));
            SetText(text);

            AdjustEndPoint();
        }

        /// <summary>
        /// Packs the flags and writes them back through the NonTextFields setter, which
        /// re-initializes the fields from that integer unless SetToDefaultContext is true. The
        /// shelf is then refitted.
        /// </summary>
        private void UpdateNonText()
        {
            int iNonTextFields = m_deadJointFields.JoinNonTextFields((this.JointType == DeadJointType.Welding));
            this.NonTextFields = iNonTextFields;

            AdjustEndPoint();
        }

        /// <summary>
        /// The MText read from the leader is disposed after its contents are copied out.
        /// </summary>
        private string GetText()
        {
            string strText = null;

            using (MText mt = BaseEntity.MText)
            {
                strText = mt.Contents;
            }

            return strText;
        }

        /// <summary>
        /// Contents are set on the MText instance, and that instance is assigned back to the leader
        /// before it is disposed.
        /// </summary>
        private void SetText(string text)
        {
            using (MText mt = BaseEntity.MText)
            {
                mt.Contents = text;
                BaseEntity.MText = mt;
            }
        }

        /// <summary>
        /// Same test as IsRight, but with a caller-supplied inverse matrix so
        /// GenerateMainTextEntities does not rebuild it.
        /// </summary>
        private bool GetIsRight(Matrix3d inverseTr)
        {
            MLeader leader = BaseEntity;

            int iCount = leader.VerticesCount(0);
            if (iCount < 3)
            {
                return true;
            }

            Point3d pt1 = leader.GetVertex(0/*line index*/, 1).TransformBy(inverseTr);
            Point3d pt2 = leader.GetVertex(0/*line index*/, 2).TransformBy(inverseTr);

            return (pt1.X <= pt2.X);
        }

        /// <summary>
        /// Returns 1 for a non-annotative entity or when no database is found; dbOverride is used
        /// only if the entity has none. If the current annotation scale is attached, its Scale is
        /// returned. Otherwise the result is 0, unless ANNOALLVISIBLE is on: then the first
        /// attached scale is used, or 1 if there is none. Exceptions are traced and the value
        /// reached so far is returned.
        /// </summary>
        private double GetActiveAnnoScale(Database dbOverride)
        {
            double dScale = 1.0;

            if (BaseEntity.Annotative != AnnotativeStates.True)
            {
                return dScale;
            }

            try
            {
                Database db = this.BaseEntity.Database ?? dbOverride;
                if (db == null)
                {
                    return dScale;
                }

                ObjectContextCollection oContextCol = db.ObjectContextManager.GetContextCollection("ACDB_ANNOTATIONSCALES");
                AnnotationScale oc = oContextCol.CurrentContext as AnnotationScale;
                if (oc != null)
                {
                    dScale = oc.Scale;

                    bool hasContext = BaseEntity.HasContext(oc);
                    if (!hasContext)
                    {
                        dScale = 0;
                        Object o = Application.GetSystemVariable("ANNOALLVISIBLE");
                        hasContext = Convert.ToBoolean(o);
                        if (hasContext)
                        {
                            // check for existing contexts
                            var ocs = Autodesk.AutoCAD.Internal.ObjectContexts.GetContexts(this.BaseEntity, "ACDB_ANNOTATIONSCALES");
                            if (ocs.Count > 0)
                            {
                                AnnotationScale annoScale = ocs[0] as AnnotationScale;
                                if (annoScale != null)
                                {
                                    dScale = annoScale.Scale;
                                }
                            }
                            // default annotation scale is 1
                            else
                            {
                                dScale = 1.0;
                            }

                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            return dScale;
        }

        /// <summary>
        /// Divides OverallScale by the annotation scale only when that scale is above
        /// double.Epsilon; otherwise OverallScale is used as is. Example: OverallScale 2 and
        /// annotation scale 0.5 give 4.
        /// </summary>
        private double UpdateCurrentScale(double dAnnoScale)
        {
            _currentScale = OverallScale;

            if (dAnnoScale > double.Epsilon)
            {
                _currentScale /= dAnnoScale;
            }
            return _currentScale;
        }

        /// <summary>
        /// Builds all text and symbol entities in a fixed order, but only when the leader has two
        /// vertices and the arrow is not zero-length. This guards the normalizations done by the
        /// builders.
        /// </summary>
        private void ExplodeTextAndSymbols(DBObjectCollection entitySet, Transform tran)
        {
            MLeader leader = BaseEntity;

            // линия должна содержать минимум 2 точки
            int iCount = leader.VerticesCount(0);
            if (iCount < 2)
            {
                return;
            }

            // ... и не должна быть вырожденной
            Vector3d delta = leader.GetVertex(0, 1) - leader.GetVertex(0, 0);
            if (delta.IsZeroLength())
            {
                return;
            }

            // основной текст
            GenerateMainTextEntities(entitySet, tran);

            // текст под стрелкой бездефектного сварного соединения
            GenerateAdditionTextEntities(entitySet, tran);

            // знаки в углах
            GenerateCornerEntities(entitySet, tran);

            // знак типа шва
            GenerateJointTypeSignEntities(entitySet, tran);

            // знак шероховатости
            GenerateRoughnessSignEntities(entitySet, tran);
        }

        /// <summary>
        /// Метод добавляет примитивы, относящиеся к тексту выносок, ко множеству выделенных примитивов
        /// </summary>
        /// <param name="entities">Множество выделенных примитивов</param>
        /// <param name="tran">Матрица трансформации</param>
        /// <returns></returns>
        private void GenerateMainTextEntities(DBObjectCollection entities, Transform tran)
        {
            int iCount = BaseEntity.VerticesCount(0);
            if (iCount < 2)
            {
                return;
            }

            Matrix3d directTran = tran.Direct;
            Matrix3d inverseTran = tran.Inverse;
            Point3d ptEndLine = ptEndLineContent.TransformBy(inverseTran);
            bool right = GetIsRight(inverseTran);

            DeadJointStyle ds = (DeadJointStyle)Style;
            double dVerticalTextOffset = ds.VerticalTextOffset;
            double dHorizontalTextOffset = ds.HorizontalTextOffset;

            double xscaleFactor = 1.0;
            double obliqueAngle = 0.0;

            // основной текст
            DBText mainDBText = null;
            // XScale and ObliquingAngle are read from the text style so the measured widths match
            // the style. Without a style, 1 and 0 are kept.
            if (false == this.TextStyle.IsNull)
            {
                using (OpenCloseTransaction transaction = new OpenCloseTransaction())
                {
                    try
                    {
                        TextStyleTableRecord textStyleTableRecord = transaction.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                        xscaleFactor = textStyleTableRecord.XScale;
                        obliqueAngle = textStyleTableRecord.ObliquingAngle;
                    }
                    finally
                    {
                        transaction.Commit();
                    }
                }

            }
            mainDBText = new DBText
            {
                TextStyleId = this.TextStyle,
                Height = TextHeight,
                TextString = JointMainText,
                Color = this.BaseEntity.Color,
                WidthFactor = xscaleFactor,
                Oblique = obliqueAngle
            };
            mainDBText.SetDatabaseDefaults();
            entities.Add(mainDBText);
            // Measured before positioning, so the maximum X of the bounds at the default position
            // serves as the width.
            MainTextExtLenght = GetTextLength(mainDBText);

            // чтобы узнать длину позиции основного текста, нужно добавить длину дополнительного текста выноски c внешней строны (если он вобще есть)
            double textMainPositionLeght = MainTextExtLenght;

            // текст выноски шероховатости с внешней стороны (если он вообще есть)
            DBText roughDBTextExternal = null;
            if ((RoughnessSignExternal != RoughnessSign.None) && (false == string.IsNullOrEmpty(RoughnessExternalText)))
            {
                roughDBTextExternal = new DBText
                {
                    TextStyleId = this.TextStyle,
                    Height = TextHeight,
                    TextString = RoughnessExternalText,
                    Color = this.BaseEntity.Color,
                    WidthFactor = xscaleFactor,
                    Oblique = obliqueAngle
                };
                roughDBTextExternal.SetDatabaseDefaults();
                entities.Add(roughDBTextExternal);
                RoughTextExtLenght = GetTextLength(roughDBTextExternal);

                textMainPositionLeght += RoughTextExtLenght;
            }

            // дополнительный текст выноски с внешней стороны (если он есть)
            DBText secondaryDBText = null;
            if (false == string.IsNullOrEmpty(JointSecondaryText))
            {
                secondaryDBText = new DBText
                {
                    TextStyleId = this.TextStyle,
                    Height = TextHeight,
                    TextString = JointSecondaryText,
                    Color = this.BaseEntity.Color,
                    WidthFactor = xscaleFactor,
                    Oblique = obliqueAngle
                };
                secondaryDBText.SetDatabaseDefaults();
                entities.Add(secondaryDBText);
                MainTextIntLenght = GetTextLength(secondaryDBText);
            }

            // текст выноски шероховатости с внутренней стороны (если он вообще есть)
            DBText roughDBTextInternal = null;
            if ((RoughnessSignInternal != RoughnessSign.None) && (false == string.IsNullOrEmpty(RoughnessInternalText)))
            {
                roughDBTextInternal = new DBText
                {
                    TextStyleId = this.TextStyle,
                    Height = TextHeight,
                    TextString = RoughnessInternalText,
                    Color = this.BaseEntity.Color,
                    WidthFactor = xscaleFactor,
                    Oblique = obliqueAngle
                };
                roughDBTextInternal.SetDatabaseDefaults();
                entities.Add(roughDBTextInternal);
                RoughTextIntLenght = GetTextLength(roughDBTextInternal);
                textMainPositionLeght += RoughTextIntLenght;
            }

            // маска
            Mask mask = new Mask(directTran);

            // позиция основного текста
            double dTextMainPosition;
            // Right shelf: the block starts at −(sum) − offset; left shelf: it starts at +offset.
            // Example: sum 30 and offset 1 give −31 for right and +1 for left.
            dTextMainPosition = (right) ? (-textMainPositionLeght) : 0.0;
            dTextMainPosition -= (right) ? dHorizontalTextOffset : -dHorizontalTextOffset;

            // текст шероховатости ПОВЕРХ внутренняя сторона
            Point3d ptSecondaryPos;
            Point3d ptMainPos;
            Point3d ptRoughTextInt;
            Point3d ptRoughTextEx;
            // On the external side the main text sits above the shelf line and the secondary text
            // below it; otherwise the main text hangs below and the secondary sits above.
            // Roughness texts are stacked one and two text heights from the shelf.
            if (isExternal) // невидимая сторона
            {
                ptMainPos = new Point3d(ptEndLine.X + dTextMainPosition, ptEndLine.Y + dHorizontalTextOffset, ptEndLine.Z);
                ptRoughTextEx = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght, ptEndLine.Y + TextHeight + dHorizontalTextOffset, ptEndLine.Z);
                ptSecondaryPos = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght - MainTextIntLenght, ptEndLine.Y - TextHeight - dVerticalTextOffset, ptEndLine.Z);
                ptRoughTextInt = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght + RoughTextExtLenght, ptEndLine.Y - 2 * TextHeight - dVerticalTextOffset, ptEndLine.Z);
            }
            else            // видимая сторона
            {
                ptMainPos = new Point3d(ptEndLine.X + dTextMainPosition, ptEndLine.Y - TextHeight - dHorizontalTextOffset, ptEndLine.Z);
                ptRoughTextEx = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght, ptEndLine.Y + TextHeight + dVerticalTextOffset, ptEndLine.Z);
                ptSecondaryPos = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght - MainTextIntLenght, ptEndLine.Y + dVerticalTextOffset, ptEndLine.Z);
                ptRoughTextInt = new Point3d(ptEndLine.X + dTextMainPosition + MainTextExtLenght + RoughTextExtLenght, ptEndLine.Y - 2 * TextHeight - dHorizontalTextOffset, ptEndLine.Z);
            }

            // выравниваем основной текст
            if (mainDBText != null)
            {
                SetPosition(mainDBText, ptMainPos);
                // Besides the text bounds, a point on the shelf line at the text start is added so
                // the background reaches the line.
                mask.Add(mainDBText.Bounds);
                mask.Add(new Point3d(ptMainPos.X, ptEndLine.Y, ptEndLine.Z));
                // The transform runs after the bounds are taken, so the mask stays in plane
                // coordinates and carries directTran for drawing.
                mainDBText.TransformBy(directTran);
            }

            // выравниваем текст шероховатости сторона
            if (roughDBTextExternal != null)
            {
                SetPosition(roughDBTextExternal, ptRoughTextEx);
                mask.Add(roughDBTextExternal.Bounds);
                roughDBTextExternal.TransformBy(directTran);
            }

            // выравниваем дополнительный текст
            if (secondaryDBText != null)
            {
                SetPosition(secondaryDBText, ptSecondaryPos);
                mask.Add(secondaryDBText.Bounds);
                mask.Add(new Point3d(ptSecondaryPos.X, ptEndLine.Y, ptEndLine.Z));
                secondaryDBText.TransformBy(directTran);
            }

            // выравниваем текст шероховатости внутренняя сторона
            if (roughDBTextInternal != null)
            {
                SetPosition(roughDBTextInternal, ptRoughTextInt);
                mask.Add(roughDBTextInternal.Bounds);
                roughDBTextInternal.TransformBy(directTran);
            }

            m_masks[0] = mask;
        }

        /// <summary>
        /// Метод добавляет примитивы, относящиеся с дополнительным текстом выносок, ко множеству выделенных примитивов
        /// </summary>
        /// <param name="entities">Множество выделенных примитивов</param>
        /// <param name="tran">Матрица трансформации</param>
        /// <returns></returns>
        private void GenerateAdditionTextEntities(DBObjectCollection entities, Transform tran)
        {
            // координаты начала и конца выноски
            Point3d ps = ptArrowHead.TransformBy(tran.Inverse);
            Point3d pe = ptCornerContent.TransformBy(tran.Inverse);

            Point3d pc = ptJointTypeSign.TransformBy(tran.Inverse);

            Vector3d vSkew = pe - ps;
            if (vSkew.IsZeroLength())
            {
                return;
            }

            string current = ArrowTextExtSide;
            string external = ArrowTextIntSide;

            // если оба текста пустые, то добавлять нечего
            if (string.IsNullOrEmpty(current) && string.IsNullOrEmpty(external))
            {
                return;
            }

            // The angle is flipped by 180° when the arrow points leftward so text never reads
            // upside down. Example: direction (−1,1,0) gives 135°, which becomes −45°.
            double ang = Math.Atan2(vSkew.Y, vSkew.X);
            bool isLeft = (Math.Abs(ang) <= Math.PI / 2);
            double dAngle = (isLeft) ? (ang) : (ang - Math.PI);

            // The rotation is about the arrow tip in plane coordinates. PreMultiplyBy makes
            // tran.Direct apply after it, taking the result to world space.
            Matrix3d mat = Matrix3d.Rotation(dAngle, Vector3d.ZAxis, ps);
            mat = mat.PreMultiplyBy(tran.Direct);

            DeadJointStyle ds = (DeadJointStyle)Style;
            // Distance from the tip to the sign point, half the arrow length. Texts are positioned
            // from ps.X plus or minus this distance, which lands at the sign after rotation.
            double dSkewLength = (ps - pc).Length;
            double dVerticalTextOffset = ds.VerticalTextOffset;

            Mask mask = new Mask(mat);

            // дополнительный текст с наружной стороны
            double textWidthCurrent = 0.0;
            double widthFactor = 1;
            double obliqueAngle = 0;
            using (OpenCloseTransaction transaction = new OpenCloseTransaction())
            {
                try
                {
                    TextStyleTableRecord textStyleTableRecord = transaction.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
                    widthFactor = textStyleTableRecord.XScale;
                    obliqueAngle = textStyleTableRecord.ObliquingAngle;
                }
                finally
                {
                    transaction.Commit();
                }
            }

            DBText dbTextCurrent = null;
            double posXCurrent = ps.X + dSkewLength;
            if (false == String.IsNullOrEmpty(current))
            {
                dbTextCurrent = new DBText
                {
                    TextStyleId = this.TextStyle,
                    Height = TextHeight,
                    TextString = current,
                    Color = this.BaseEntity.Color,
                    WidthFactor = widthFactor,
                    Oblique = obliqueAngle
                };
                dbTextCurrent.SetDatabaseDefaults();
                entities.Add(dbTextCurrent);
                textWidthCurrent = GetTextLength(dbTextCurrent);
            }

            // дополнительный текст с внутренней стороны
            DBText dbTextExternal = null;
            double textWidthExternal = 0.0;
            double posXExternal = 0.0;
            if (false == String.IsNullOrEmpty(external))
            {
                dbTextExternal = new DBText
                {
                    TextStyleId = this.TextStyle,
                    Height = TextHeight,
                    TextString = external,
                    Color = this.BaseEntity.Color,
                    WidthFactor = widthFactor,
                    Oblique = obliqueAngle
                };
                dbTextExternal.SetDatabaseDefaults();
                entities.Add(dbTextExternal);
                textWidthExternal = GetTextLength(dbTextExternal);
            }

            // Уравненение координат дополнительного текста выносок
            if (null != dbTextCurrent)
            {
                // Разделительная полка
                double half = (Math.Abs(Math.Max(textWidthCurrent, textWidthExternal) - textWidthCurrent)) / 2;
                // Условный центр окружности. Справа/Слева.
                if (Math.Max(textWidthCurrent, textWidthExternal) < (pe - ptJointTypeSign).Length)
                { posXCurrent = (isLeft) ? ps.X + dSkewLength + JointSignsSize + half : ps.X - dSkewLength - JointSignsSize - half - textWidthCurrent; }
                else
                { posXCurrent = (isLeft) ? ps.X + dSkewLength - JointSignsSize - half - textWidthCurrent : ps.X - dSkewLength + JointSignsSize + half; }

                dbTextCurrent.Position = new Point3d(posXCurrent, ps.Y + dVerticalTextOffset, ps.Z);

                mask.Add(dbTextCurrent.Bounds);
                mask.Add(new Point3d(posXCurrent, ps.Y, ps.Z));
                dbTextCurrent.TransformBy(mat);
            }

            // Уравненение координат дополнительного текста выносок
            if (null != dbTextExternal)
            {
                // Разделительная полка
                double half = (Math.Abs(Math.Max(textWidthCurrent, textWidthExternal) - textWidthExternal)) / 2;
                // Условный центр окружности. Справа/Слева.
                if (Math.Max(textWidthCurrent, textWidthExternal) < (pe - ptJointTypeSign).Length)
                { posXExternal = (isLeft) ? ps.X + dSkewLength + JointSignsSize + half : ps.X - dSkewLength - JointSignsSize - half - textWidthExternal; }
                else
                { posXExternal = (isLeft) ? ps.X + dSkewLength - JointSignsSize - half - textWidthExternal : ps.X - dSkewLength + JointSignsSize + half; }

                // The internal-side text sits one text height plus the vertical offset below the
                // arrow line, mirroring the text above.
                dbTextExternal.Position = new Point3d(posXExternal, ps.Y - TextHeight - dVerticalTextOffset, ps.Z);
                mask.Add(dbTextExternal.Bounds);
                mask.Add(new Point3d(posXExternal, ps.Y, ps.Z));
                dbTextExternal.TransformBy(mat);
            }

            m_masks[1] = mask;
        }

        /// <summary>
        /// Метод вычисляет матрицу трансформации для выносок
        /// </summary>
        /// <returns></returns>
        private Matrix3d GetTransformMatrix()
        {
            // матрица перехода в мировую систему координат из СК плоскости
            Plane plane = BaseEntity.GetPlane();
            CoordinateSystem3d ocs = plane.GetCoordinateSystem();
            Matrix3d directTran = Matrix3d.AlignCoordinateSystem(
                Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                plane.PointOnPlane, ocs.Xaxis, ocs.Yaxis, plane.Normal);

            Matrix3d scaleTran = Matrix3d.Scaling(OverallScale, Point3d.Origin);
            directTran = scaleTran * directTran;

            return directTran;
        }

        /// <summary>
        /// Bundles the matrix with its inverse so callers can convert both ways without inverting
        /// again.
        /// </summary>
        internal Transform GetTransform()
        {
            Transform tran = new Transform();
            tran.Direct = GetTransformMatrix();
            tran.Inverse = tran.Direct.Inverse();
            return tran;
        }

        /// <summary>
        /// Adds the circulation circle and the assembly flag at the corner. Both can appear
        /// together.
        /// </summary>
        private void GenerateCornerEntities(DBObjectCollection entities, Transform tran)
        {
            if (Circulation)
            {
                Entity ent = CreateCirculationSymbol(tran);
                entities.Add(ent);
            }
            if (AssemblyJoint)
            {
                Entity ent = CreateAssemblyJointSymbol(tran);
                entities.Add(ent);
            }
        }

        private void GenerateJointTypeSignEntities(DBObjectCollection entities, Transform tran)
        {
            switch (JointType)
            {
                case DeadJointType.Soldering:
                    CreateSolderingSymbol(entities, tran);
                    break;
                case DeadJointType.Gluing:
                    CreateGluingSymbol(entities, tran);
                    break;
                case DeadJointType.Stitching:
                    CreateStitchingSymbol(entities, tran);
                    break;
                case DeadJointType.BracketsOverlap:
                    CreateBracketsOverlapSymbol(entities, tran);
                    break;
                case DeadJointType.BracketsCorner:
                    CreateBracketsCornerSymbol(entities, tran);
                    break;
                default:
                    break;
            }
        }

        private void GenerateRoughnessSignEntities(DBObjectCollection entities, Transform tran)
        {
            // знак шероховатости с внешней стороны
            if (false == String.IsNullOrEmpty(RoughnessTextExt))
            {
                switch (RoughnessSignExternal)
                {
                    case RoughnessSign.TreatmentIsNotSet:
                        CreateRoughnessSymbol1(entities, tran, /* выноска с наружной стороны */ true);
                        break;
                    case RoughnessSign.RemovalOfALayer:
                        CreateRoughnessSymbol2(entities, tran, /* выноска с наружной стороны */ true);
                        break;
                    case RoughnessSign.NoRemovalOfALayer:
                        CreateRoughnessSymbol3(entities, tran, /* выноска с наружной стороны */ true);
                        break;
                    default:
                        break;
                }
            }

            // знак шероховатости с внутренней стороны
            if (false == String.IsNullOrEmpty(RoughnessTextInt))
            {
                switch (RoughnessSignInternal)
                {
                    case RoughnessSign.TreatmentIsNotSet:
                        CreateRoughnessSymbol1(entities, tran, /* выноска с внутренней стороны */ false);
                        break;
                    case RoughnessSign.RemovalOfALayer:
                        CreateRoughnessSymbol2(entities, tran, /* выноска с внутренней стороны */ false);
                        break;
                    case RoughnessSign.NoRemovalOfALayer:
                        CreateRoughnessSymbol3(entities, tran, /* выноска с внутренней стороны */ false);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Методы рисования

        /// <summary>
        /// Метод рисует в кружок на конце выноски
        /// </summary>
        /// <param name="tran">Матрица перехода</param>
        /// <returns>Объект</returns>
        private Entity CreateCirculationSymbol(Transform tran)
        {
            // The centre is taken into plane coordinates, so the radius is scaled by OverallScale
            // on the way back to world space.
            Point3d center = ptCornerContent.TransformBy(tran.Inverse);
            Circle ent = new Circle(center, Vector3d.ZAxis, m_circulationSymbolRadius);
            ent.TransformBy(tran.Direct);
            ent.SetDatabaseDefaults();
            ent.Color = BaseEntity.Color;

            return ent;
        }

        /// <summary>
        /// Метод рисует флажок монтажного шва на конце выноски
        /// </summary>
        /// <param name="tran">Матрица перехода</param>
        /// <returns>Объект</returns>
        private Entity CreateAssemblyJointSymbol(Transform tran)
        {
            // Flag drawn in plane units: up 5 from the corner, then 3 to the left, and then
            // transformed to world space.
            Point3d pt = ptCornerContent.TransformBy(tran.Inverse);
            Polyline pl = new Polyline();
            PolylineHelper.AddPointToPolyline(pl, new Point2d(pt.X, pt.Y), 0.0);
            PolylineHelper.AddPointToPolyline(pl, new Point2d(pt.X, pt.Y + 5), 0.0);
            PolylineHelper.AddPointToPolyline(pl, new Point2d(pt.X - 3, pt.Y + 5), 0.0);
            pl.TransformBy(tran.Direct);
            pl.SetDatabaseDefaults();
            pl.Color = BaseEntity.Color;

            return pl;
        }

        /// <summary>
        /// The symbol's points lie JointSignsSize along the arrow and to either side of it from the
        /// sign point. A bulge of tan(π/4) = 1 on the first vertex makes the segment between them a
        /// semicircle.
        /// </summary>
        private void CreateSolderingSymbol(DBObjectCollection entities, Transform tran)
        {
            Vector3d delta = ptCornerContent - ptArrowHead;
            delta = delta.RotateBy(Math.PI / 2, BaseEntity.Normal);
            Vector3d normal = delta.GetNormal();
            delta = ptCornerContent - ptArrowHead;
            Vector3d normalToSkew = delta.GetNormal();

            Point3d pt1 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal);
            Point3d pt2 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal.Negate());

            Polyline lead1 = new Polyline();
            lead1.AddVertexAt(0, pt1.Convert2d(BaseEntity.GetPlane()), Math.Tan(Math.PI / 4), 0.0, 0.0);
            lead1.AddVertexAt(1, pt2.Convert2d(BaseEntity.GetPlane()), 0.0, 0.0, 0.0);
            lead1.TransformBy(tran.Direct);
            lead1.SetDatabaseDefaults();
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);
        }

        /// <summary>
        /// A bar across the arrow at the sign point, plus a V whose tips lie JointSignsSize further
        /// along the arrow, with its apex at the sign point.
        /// </summary>
        private void CreateGluingSymbol(DBObjectCollection entities, Transform tran)
        {
            Vector3d delta = ptCornerContent - ptArrowHead;
            delta = delta.RotateBy(Math.PI / 2, BaseEntity.Normal);
            Vector3d normal = delta.GetNormal();
            delta = ptCornerContent - ptArrowHead;
            Vector3d normalToSkew = delta.GetNormal();

            Point3d pt1 = ptJointTypeSign + JointSignsSize * normal;
            Point3d pt2 = ptJointTypeSign + JointSignsSize * normal.Negate();
            Point3d pt3 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal);
            Point3d pt4 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal.Negate());
            Polyline lead1 = new Polyline();
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);

            Polyline lead2 = new Polyline();
            PolylineHelper.AddPointToPolyline(lead2, new Point2d(pt3.X, pt3.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead2, new Point2d(ptJointTypeSign.X, ptJointTypeSign.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead2, new Point2d(pt4.X, pt4.Y), 0.0);

            lead1.SetDatabaseDefaults();
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);

            lead2.SetDatabaseDefaults();
            lead2.ConstantWidth = 0.25;
            lead2.Color = BaseEntity.Color;
            entities.Add(lead2);
        }

        /// <summary>
        /// A zigzag through the four corners of a square around the sign point, whose half-size is
        /// JointSignsSize. It runs tip side (−, +), then corner side (−, +) across the arrow.
        /// </summary>
        private void CreateStitchingSymbol(DBObjectCollection entities, Transform tran)
        {
            Vector3d delta = ptCornerContent - ptArrowHead;
            delta = delta.RotateBy(Math.PI / 2, BaseEntity.Normal);
            Vector3d normal = delta.GetNormal();
            delta = ptCornerContent - ptArrowHead;
            Vector3d normalToSkew = delta.GetNormal();

            Point3d pt1 = ptJointTypeSign + JointSignsSize * (normalToSkew.Negate() + normal.Negate());
            Point3d pt2 = ptJointTypeSign + JointSignsSize * (normalToSkew.Negate() + normal);
            Point3d pt3 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal.Negate());
            Point3d pt4 = ptJointTypeSign + JointSignsSize * (normalToSkew + normal);

            Polyline lead1 = new Polyline();
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt3.X, pt3.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt4.X, pt4.Y), 0.0);

            lead1.SetDatabaseDefaults();
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);
        }

        /// <summary>
        /// A bracket open toward the tip: from one tip-side corner to the sign line, across it, and
        /// back to the other tip-side corner.
        /// </summary>
        private void CreateBracketsOverlapSymbol(DBObjectCollection entities, Transform tran)
        {
            Vector3d delta = ptCornerContent - ptArrowHead;
            delta = delta.RotateBy(Math.PI / 2, BaseEntity.Normal);
            Vector3d normal = delta.GetNormal();
            delta = ptCornerContent - ptArrowHead;
            Vector3d normalToSkew = delta.GetNormal();

            Point3d pt1 = ptJointTypeSign - JointSignsSize * (normalToSkew + normal);
            Point3d pt2 = ptJointTypeSign + JointSignsSize * normal.Negate();
            Point3d pt3 = ptJointTypeSign + JointSignsSize * normal;
            Point3d pt4 = ptJointTypeSign - JointSignsSize * (normalToSkew + normal.Negate());

            Polyline lead1 = new Polyline();
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt3.X, pt3.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt4.X, pt4.Y), 0.0);

            lead1.SetDatabaseDefaults();
            lead1.SetPropertiesFrom(BaseEntity);
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);
        }

        /// <summary>
        /// Two arms meet at the sign point, set at asin(0.5) = 30° to the arrow direction. The
        /// second arm is the first one mirrored with respect to the arrow direction.
        /// </summary>
        private void CreateBracketsCornerSymbol(DBObjectCollection entities, Transform tran)
        {
            Vector3d delta = ptCornerContent - ptArrowHead;
            delta = delta.RotateBy(Math.Asin(0.5), BaseEntity.Normal);
            Vector3d normal = delta.GetNormal();

            delta = ptCornerContent - ptArrowHead;
            Vector3d normalOtherSide = normal.Mirror(delta.GetNormal());

            Point3d pt1 = ptJointTypeSign - JointSignsSize * normal;
            Point3d pt2 = ptJointTypeSign + JointSignsSize * normalOtherSide;

            Polyline lead1 = new Polyline();
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptJointTypeSign.X, ptJointTypeSign.Y), 0.0);
            PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);

            lead1.SetDatabaseDefaults();
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);
        }

        /// <summary>
        /// Check-mark roughness sign at ptRoughSign. The arms run at 120° and 60° from the shelf
        /// with lengths TextHeight/sin 60° and twice that, so they rise exactly TextHeight and
        /// 2×TextHeight from the shelf. A TextHeight of 2.5 gives 2.5 and 5. The internal side
        /// negates the arms so the sign hangs below.
        /// </summary>
        private void CreateRoughnessSymbol1(DBObjectCollection entities, Transform tran, bool External)
        {
            Vector3d delta = ptEndLineContent - ptCornerContent;
            Vector3d normal = delta.GetNormal();
            Vector3d normal30deg = normal.RotateBy(2 * Math.PI / 3, BaseEntity.Normal);
            Vector3d normalM30deg = normal.RotateBy(Math.PI / 3, BaseEntity.Normal);

            if (External)
            {
                Point3d pt1 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normal30deg;
                Point3d pt2 = ptRoughSign + 2 * TextHeight / Math.Sin(Math.PI / 3) * normalM30deg;

                Polyline lead1 = new Polyline();
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);

                lead1.SetDatabaseDefaults();
                lead1.SetPropertiesFrom(BaseEntity);
                lead1.ConstantWidth = 0.25;
                lead1.Color = BaseEntity.Color;
                entities.Add(lead1);
            }
            else
            {
                Point3d pt1 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normal30deg.Negate();
                Point3d pt2 = ptRoughSign + 2 * TextHeight / Math.Sin(Math.PI / 3) * normalM30deg.Negate();

                Polyline lead1 = new Polyline();
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt1.X, pt1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(pt2.X, pt2.Y), 0.0);

                lead1.SetDatabaseDefaults();
                lead1.SetPropertiesFrom(BaseEntity);
                lead1.ConstantWidth = 0.25;
                lead1.Color = BaseEntity.Color;
                entities.Add(lead1);
            }
        }

        /// <summary>
        /// Same check mark with a bar closing its top at TextHeight. The path runs along the bar,
        /// down the short arm to the sign point and up the long arm.
        /// </summary>
        private void CreateRoughnessSymbol2(DBObjectCollection entities, Transform tran, bool External)
        {
            Vector3d delta = ptEndLineContent - ptCornerContent;
            Vector3d normal = delta.GetNormal();
            Vector3d normal30deg = normal.RotateBy(2 * Math.PI / 3, BaseEntity.Normal);
            Vector3d normalM30deg = normal.RotateBy(Math.PI / 3, BaseEntity.Normal);

            Polyline lead1 = new Polyline();

            if (External)
            {
                Point3d ptNew1 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normalM30deg;
                Point3d ptNew2 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normal30deg;
                Point3d ptNew3 = ptRoughSign + 2 * TextHeight / Math.Sin(Math.PI / 3) * normalM30deg;

                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew1.X, ptNew1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew2.X, ptNew2.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew3.X, ptNew3.Y), 0.0);
            }
            else
            {
                Point3d ptNew1 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normalM30deg.Negate();
                Point3d ptNew2 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normal30deg.Negate();
                Point3d ptNew3 = ptRoughSign + 2 * TextHeight / Math.Sin(Math.PI / 3) * normalM30deg.Negate();

                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew1.X, ptNew1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew2.X, ptNew2.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew3.X, ptNew3.Y), 0.0);
            }

            lead1.SetDatabaseDefaults();
            lead1.SetPropertiesFrom(BaseEntity);
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);
        }

        /// <summary>
        /// Check mark plus a small circle made of two bulge-1 arcs between points TextHeight and
        /// TextHeight/3 from the sign point. That gives a circle of diameter two thirds of
        /// TextHeight, along normal.GetPerpendicularVector().
        /// </summary>
        private void CreateRoughnessSymbol3(DBObjectCollection entities, Transform tran, bool External)
        {
            Vector3d delta = ptEndLineContent - ptCornerContent;
            Vector3d normal = delta.GetNormal();
            Vector3d normalprep = normal.GetPerpendicularVector();
            Vector3d normal30deg = normal.RotateBy(2 * Math.PI / 3, BaseEntity.Normal);
            Vector3d normalM30deg = normal.RotateBy(Math.PI / 3, BaseEntity.Normal);

            Polyline lead1 = new Polyline();
            Polyline lead2 = new Polyline();

            if (External)
            {
                Point3d ptNew1 = ptRoughSign + TextHeight / Math.Sin(Math.PI / 3) * normal30deg;
                Point3d ptNew2 = ptRoughSign + 2 * TextHeight / Math.Sin(Math.PI / 3) * normalM30deg;

                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew1.X, ptNew1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew2.X, ptNew2.Y), 0.0);

                Point3d ptSh1 = ptRoughSign + TextHeight * normalprep;
                Point3d ptSh2 = ptRoughSign + TextHeight / 3 * normalprep;
                lead2.AddVertexAt(0, ptSh1.Convert2d(BaseEntity.GetPlane()), Math.Tan(Math.PI / 4), 0.0, 0.0);
                lead2.AddVertexAt(1, ptSh2.Convert2d(BaseEntity.GetPlane()), Math.Tan(Math.PI / 4), 0.0, 0.0);
                lead2.AddVertexAt(2, ptSh1.Convert2d(BaseEntity.GetPlane()), 0.0, 0.0, 0.0);
            }
            else
            {
                Point3d ptNew1 = ptRoughSign + TextHeight * normal30deg.Negate();
                Point3d ptNew2 = ptRoughSign + 2 * TextHeight * normalM30deg.Negate();
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew1.X, ptNew1.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptRoughSign.X, ptRoughSign.Y), 0.0);
                PolylineHelper.AddPointToPolyline(lead1, new Point2d(ptNew2.X, ptNew2.Y), 0.0);

                Point3d ptSh1 = ptRoughSign + TextHeight * normalprep.Negate();
                Point3d ptSh2 = ptRoughSign + TextHeight / 3 * normalprep.Negate();
                lead2.AddVertexAt(0, ptSh1.Convert2d(BaseEntity.GetPlane()), Math.Tan(Math.PI / 4), 0.0, 0.0);
                lead2.AddVertexAt(1, ptSh2.Convert2d(BaseEntity.GetPlane()), Math.Tan(Math.PI / 4), 0.0, 0.0);
                lead2.AddVertexAt(2, ptSh1.Convert2d(BaseEntity.GetPlane()), 0.0, 0.0, 0.0);
            }

            lead1.SetDatabaseDefaults();
            lead1.ConstantWidth = 0.25;
            lead1.Color = BaseEntity.Color;
            entities.Add(lead1);

            lead2.SetDatabaseDefaults();
            lead2.ConstantWidth = 0.25;
            lead2.Color = BaseEntity.Color;
            entities.Add(lead2);
        }

        #endregion

        #region Служебные методы
        /// <summary>
        /// DBText is moved by setting Position. A Polyline is displaced so its start point lands on
        /// pos. Any other entity type is left where it is.
        /// </summary>
        private void SetPosition(Entity ent, Point3d pos)
        {
            if (ent is DBText)
            {
                (ent as DBText).Position = pos;
                return;
            }
            if (ent is Polyline)
            {
                Polyline pline = ent as Polyline;
                Vector3d vec = pos - pline.StartPoint;
                Matrix3d mat = Matrix3d.Displacement(vec);
                pline.TransformBy(mat);
                return;
            }
            return;
        }

        /// <summary>
        /// Returns the maximum X of the text bounds, which equals the width only while the text
        /// starts at X 0. It returns 0 when the text has no bounds.
        /// </summary>
        private double GetTextLength(DBText text)
        {
            if (text.Bounds.HasValue)
            {
                Extents3d bBox = text.Bounds.Value;
                return bBox.MaxPoint.X;
            }

            return 0.0;
        }
        #endregion

        //
        // маска для текста выноски
        // р и с у е т с я в  Polygon
        // т.е. у нас фон должен быть  ВАТОЧНО прямоугольным
        //
       private class Mask
        {
            public Autodesk.AutoCAD.DatabaseServices.Extents3d BB;
            public Autodesk.AutoCAD.Geometry.Matrix3d Transform;

            public Mask(Autodesk.AutoCAD.DatabaseServices.Extents3d bb, Autodesk.AutoCAD.Geometry.Matrix3d tr)
            {
                // This constructor still leaves m_empty true, so the first Add replaces the
                // supplied box instead of growing it.
                this.BB = bb;
                this.Transform = tr;
            }

            public Mask(Autodesk.AutoCAD.Geometry.Matrix3d tr)
            {
                this.BB = new Autodesk.AutoCAD.DatabaseServices.Extents3d();
                this.Transform = tr;
            }

            // A new box holds nothing yet (not the origin): the first point added starts it.
            private bool m_empty = true;

            /// <summary>
            /// Grows the box by both corners of the given extents. A null extents value is ignored.
            /// </summary>
            public void Add(Autodesk.AutoCAD.DatabaseServices.Extents3d? bb)
            {
                if (bb.HasValue)
                {
                    Add(bb.Value.MinPoint);
                    Add(bb.Value.MaxPoint);
                }
            }

            public void Add(Autodesk.AutoCAD.Geometry.Point3d pt)
            {
                if (m_empty)
                    this.BB = new Autodesk.AutoCAD.DatabaseServices.Extents3d(pt, pt);
                else
                    this.BB.AddPoint(pt);
                m_empty = false;
            }

            /// <summary>
            /// Fills the box with the background colour as a polygon. A box with no width,
            /// including one that was never grown, is not drawn, and nothing is drawn when proxy
            /// graphics are being saved.
            /// </summary>
            public void Draw(Autodesk.AutoCAD.GraphicsInterface.CommonDraw cd)
            {
                Autodesk.AutoCAD.DatabaseServices.Extents3d bb = this.BB;
                Autodesk.AutoCAD.Geometry.Matrix3d tr = this.Transform;

                Autodesk.AutoCAD.Geometry.Point3d minP = bb.MinPoint;
                Autodesk.AutoCAD.Geometry.Point3d maxP = bb.MaxPoint;
                if (minP.X >= maxP.X)
                    return;

                if (cd.RegenType == Autodesk.AutoCAD.GraphicsInterface.RegenType.SaveWorldDrawForProxy)
                {
                    return;
                }

                // строим массив XY-точек в правильном порядке
                Autodesk.AutoCAD.Geometry.Point3d pt1 = minP.Add(new Autodesk.AutoCAD.Geometry.Vector3d(maxP.X - minP.X, 0, 0));
                Autodesk.AutoCAD.Geometry.Point3d pt2 = minP.Add(new Autodesk.AutoCAD.Geometry.Vector3d(0, maxP.Y - minP.Y, 0));

                Autodesk.AutoCAD.Geometry.Point3dCollection pts = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                pts.Add(minP.TransformBy(tr));
                pts.Add(pt1.TransformBy(tr));
                pts.Add(maxP.TransformBy(tr));
                pts.Add(pt2.TransformBy(tr));

                // The fill type and colour are saved and then restored after the polygon, so
                // geometry drawn later keeps its own traits.
                Autodesk.AutoCAD.GraphicsInterface.FillType oldFillType = cd.SubEntityTraits.FillType;
                Autodesk.AutoCAD.Colors.EntityColor ecOld = cd.SubEntityTraits.TrueColor;

                cd.SubEntityTraits.FillType = Autodesk.AutoCAD.GraphicsInterface.FillType.FillAlways;
                cd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(cd);

                // рисуем прямоугольник в координатах МСК
                cd.RawGeometry.Polygon(pts);

                cd.SubEntityTraits.FillType = oldFillType;
                cd.SubEntityTraits.TrueColor = ecOld;
            }
        }
    }
}
