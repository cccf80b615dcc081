/*
 * Keeps a table placed by a chosen corner and, when it has exactly one relation, pins it to an
 * inner corner of the related entity as read through Format. Position is the handle for this. Its
 * getter turns the table position into the anchor named by BasePoint, or returns the related
 * corner. Its setter turns an anchor back into the table's top-left position. Grip moves and
 * DoActionRelation go through this pair and then call SaveXProp. A related inscription is not
 * moved by TransformBy.
 */
namespace Telrarex.Entities
{
    #region Using Directives

    using System;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;


    using Telrarex.Common;
    using Telrarex.GripPoints;
    using Telrarex.Helpers;

    #endregion

    public class BasicInscription : ExactWrapper<Table>, IBasicInscription
    {
        #region Private Fields

        /// <summary>
        /// Used as EntityName; its XProperty attribute value is "Unknown type".
        /// </summary>
        private string _inscriptionType;
        /// <summary>
        /// Corner of the table that Position refers to.
        /// </summary>
        private BasicInscriptionAnchorType _basePoint;
        /// <summary>
        /// Inner corner of the related entity's Format that the table attaches to when exactly one
        /// relation exists.
        /// </summary>
        private BasicInscriptionAnchorType _attachmentPoint;

        #endregion

        #region Constructors

        public BasicInscription(Entity acadEnt) : base(acadEnt)
        {
        }

        public BasicInscription(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
        {
        }

        #endregion

        #region Properties

        public override string EntityName
        {
            get { return InscriptionType; }
        }

        public Point3d Position
        {
            get { OnProperty(); return GetBasePoint();}

            set { OnProperty(); BaseEntity.Position = GetPosition(value); }
        }

        /// <summary>
        /// Height of the underlying table, used by the anchor shifts.
        /// </summary>
        public double Height
        {
            get { return BaseEntity.Height; }
        }

        [XPropertyAttribute(PropertyType.StringData, "Unknown type")]
        public string InscriptionType
        {
            get { OnProperty(); return _inscriptionType; }

            set { OnProperty(); _inscriptionType = value; }
        }

        [XPropertyAttribute(PropertyType.Int16, BasicInscriptionAnchorType.BottomRight)]
        public BasicInscriptionAnchorType BasePoint
        {
            get { OnProperty(); return _basePoint; }

            set { OnProperty(); _basePoint = value; }
        }

        [XPropertyAttribute(PropertyType.Int16, BasicInscriptionAnchorType.BottomRight)]
        public BasicInscriptionAnchorType AttachmentPoint
        {
            get { OnProperty(); return _attachmentPoint; }

            set { OnProperty(); _attachmentPoint = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Возвращает координаты основателя блока в зависимости от выбранного поля привязки блока к свдбзу
        /// </summary>
        /// <param name="gripPoint">Точка привязки блока</param>
        /// <returns></returns>
        private Point3d GetPosition(Point3d gripPoint)
        {
            // With exactly one relation, the passed point is replaced by the chosen inner corner
            // of the related entity, so a grip drag cannot pull a related inscription away from
            // it. The entity is read from the active document's database in an open-close
            // transaction.
            if (CountRelation() == 1)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

                using (Transaction pTr = tm.StartOpenCloseTransaction())
                {
                    Entity ent = (Entity)pTr.GetObject(GetRelation(0), OpenMode.ForRead);

                    var format = new Format(ent);

                    // An AttachmentPoint that matches no case leaves gripPoint as it was passed
                    // in.
                    switch (AttachmentPoint)
                    {
                        case BasicInscriptionAnchorType.TopLeft:
                            gripPoint = format.InnerTopLeft;
                            break;

                        case BasicInscriptionAnchorType.TopRight:
                            gripPoint = format.InnerTopRight;
                            break;

                        case BasicInscriptionAnchorType.BottomLeft:
                            gripPoint = format.InnerBottomLeft;
                            break;

                        case BasicInscriptionAnchorType.BottomRight:
                            gripPoint = format.InnerBottomRight;
                            break;

                        case BasicInscriptionAnchorType.BottomLeftShifted:
                            gripPoint = format.InnerBottomLeftShifted;
                            break;

                        case BasicInscriptionAnchorType.TopLeftShifted:
                            gripPoint = format.InnerTopLeftShifted;
                            break;
                    }

                    pTr.Commit();
                }
            }

            // Converts the anchor to the top-left table position by a shift along the table
            // direction, as GetBasePoint does. Example: BottomRight
            // anchor (100,0), width 30, height 20 gives (70,20).
            var cs = BaseEntity.GetPlane().GetCoordinateSystem();
            // vWidthFrame is normal × direction, the table direction turned a quarter turn within
            // the plane, pointing up from the rows. The table extends down from its top-left
            // position, so bottom anchors add Height along it.
            var pNormal = cs.Xaxis.CrossProduct(cs.Yaxis);
            var vAlignFrame = BaseEntity.Direction;
            var vWidthFrame = pNormal.CrossProduct(vAlignFrame);

            switch (BasePoint)
            {
                case BasicInscriptionAnchorType.TopLeft:
                    return gripPoint;

                case BasicInscriptionAnchorType.TopRight:
                    return gripPoint.Subtract(BaseEntity.Width * vAlignFrame);

                case BasicInscriptionAnchorType.BottomLeft:
                    return gripPoint.Add(BaseEntity.Height * vWidthFrame);

                case BasicInscriptionAnchorType.BottomRight:
                    return gripPoint.Add(BaseEntity.Height * vWidthFrame - BaseEntity.Width * vAlignFrame);

                default:
                    return gripPoint;
            }
        }

        /// <summary>
        /// Возвращает координаты точки привязки блока
        /// </summary>
        /// <returns></returns>
        private Point3d GetBasePoint()
        {
            var cs = BaseEntity.GetPlane().GetCoordinateSystem();
            var pNormal = cs.Xaxis.CrossProduct(cs.Yaxis);
            var vAlignFrame = BaseEntity.Direction;
            var vWidthFrame = pNormal.CrossProduct(vAlignFrame);

            // With exactly one relation, the related corner is returned without the BasePoint
            // shift below. GetPosition applies the shift when that point is assigned back.
            if (CountRelation() == 1)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;

                using (Transaction pTr = tm.StartOpenCloseTransaction())
                {
                    Entity ent = (Entity)pTr.GetObject(GetRelation(0), OpenMode.ForRead);

                    var format = new Format(ent);
                    // Starts at InnerTopLeft, so an AttachmentPoint that matches no case yields
                    // the top-left corner.
                    var pos = format.InnerTopLeft;

                    switch (AttachmentPoint)
                    {
                        case BasicInscriptionAnchorType.TopLeft:
                            pos = format.InnerTopLeft;
                            break;

                        case BasicInscriptionAnchorType.TopRight:
                            pos = format.InnerTopRight;
                            break;

                        case BasicInscriptionAnchorType.BottomLeft:
                            pos = format.InnerBottomLeft;
                            break;

                        case BasicInscriptionAnchorType.BottomRight:
                            pos = format.InnerBottomRight;
                            break;

                        case BasicInscriptionAnchorType.BottomLeftShifted:
                            pos = format.InnerBottomLeftShifted;
                            break;

                        case BasicInscriptionAnchorType.TopLeftShifted:
                            pos = format.InnerTopLeftShifted;
                            break;
                    }

                    pTr.Commit();
                    return pos;
                }
            }

            // Inverse of the shift in GetPosition. Example: position (70,20), width 30, height 20,
            // direction along X; BottomRight gives (70+30, 20−20) = (100,0).
            switch (BasePoint)
            {
                case BasicInscriptionAnchorType.TopLeft:
                    return BaseEntity.Position;

                case BasicInscriptionAnchorType.TopRight:
                    return BaseEntity.Position.Add(BaseEntity.Width * vAlignFrame);

                case BasicInscriptionAnchorType.BottomLeft:
                    return BaseEntity.Position.Subtract(BaseEntity.Height * vWidthFrame);

                case BasicInscriptionAnchorType.BottomRight:
                    return BaseEntity.Position.Add(BaseEntity.Width*vAlignFrame -
                                                   BaseEntity.Height*vWidthFrame);

                default:
                    return BaseEntity.Position;
            }
        }

        #endregion

        #region Overrides

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.BasicInscriptionGuid);
        }

        /// <summary>
        /// Offers a single grip, Id 0, at the anchor point that BasePoint selects.
        /// </summary>
        public override void GetGripPoints(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, double curViewUnitSize,
            int gripSize, Autodesk.AutoCAD.Geometry.Vector3d curViewDir, Autodesk.AutoCAD.DatabaseServices.GetGripPointsFlags bitFlags)
        {
            var cs = BaseEntity.GetPlane().GetCoordinateSystem();

            TelrarexGripData tempGripData = new TelrarexGripData();
            tempGripData.GripPoint = Position;
            tempGripData.Id = 0;
            grips.Add(tempGripData);
        }

        public override void MoveGripPointsAt(Autodesk.AutoCAD.DatabaseServices.GripDataCollection grips, Autodesk.AutoCAD.Geometry.Vector3d offset,
            Autodesk.AutoCAD.DatabaseServices.MoveGripPointsFlags bitFlags)
        {
            var cs = BaseEntity.GetPlane().GetCoordinateSystem();

            // Position += offset reads the anchor through the getter, adds the drag and converts
            // it back through the setter, so the grip follows the chosen corner.
            foreach (TelrarexGripData tempData in grips)
            {
                switch (tempData.Id)
                {
                    case 0:
                        Position += offset;
                        break;
                }
            }
            SaveXProp();
        }

        /// <summary>
        /// Only an inscription with no relations is transformed; a related one keeps the place its
        /// related entity gives it. LoadXProp and SaveXProp are called before and after this step.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            LoadXProp();
            if (CountRelation() == 0)
            {
                base.TransformBy(transform);
            }
            SaveXProp();
        }

        public override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reassigns the anchor from GetBasePoint through the Position setter. With one relation,
        /// this snaps the chosen table corner onto the related entity's inner corner.
        /// </summary>
        public override void DoActionRelation()
        {
            Position = GetBasePoint();
            SaveXProp();                
        }

        #endregion
    }
}
