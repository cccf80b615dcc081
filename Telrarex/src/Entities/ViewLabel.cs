/*
 * Wraps a DBText as a custom view or section label whose displayed text is built from Prefix,
 * Number and SheetNumber. Number lives in the wrapped text's TextString and is kept in step with
 * DesignationManager, while the other settings sit in fields marked with XProperty attributes that
 * carry a code and a default. Most accessors call OnProperty before touching state, and several
 * setters then call UpdateBaseEntity so the DBText height follows TextHeight and OverallScale.
 * Drawing and exploding both go through a TextBlockHelper built from the current plane, scale and
 * style offsets.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Common;
using Telrarex.Helpers;
using Telrarex.GripPoints;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    public class ViewLabel : ExactWrapper<DBText>, IViewLabel, IMoniker, ISectionViewBase, ITextualLeader
    {
        public ViewLabel(Entity acadEnt)
            : base(acadEnt) { }

        public ViewLabel(Entity acadEnt, Autodesk.AutoCAD.Runtime.Overrule overrule)
            : base(acadEnt, overrule) { }


        private string _prefix = "А";
        
        [XProperty(1000, "A")]
        public string Prefix
        {
            get { OnProperty(); return _prefix; }
            set
            {
                OnProperty();
                _prefix = value;

                UpdateBaseEntity();
            }
        }

        private string _number = string.Empty;

        [XProperty(1000)]
        public string Number
        {
            get
            {
                OnProperty();
                // TextString is the real store, and _number is a cache. When the text was changed
                // elsewhere, the getter reports the new text to DesignationManager and refreshes
                // the cache before returning TextString.
                if (!_number.Equals(BaseEntity.TextString))
                {
                    DesignationManager.MarkDesignations.UpdateDesignationsBegining(BaseEntity.TextString);
                    _number = BaseEntity.TextString;
                }

                return BaseEntity.TextString;
            }
            set
            {
                OnProperty();
                this._number = value;
                // The raw value goes into _number, but only the filtered form may reach
                // TextString. If filtering leaves nothing, or the result equals the current text,
                // or the entity is loading, TextString stays unchanged.
                string newNumber = DesignationManager.ExcludeDisallowedChars(value);
                if (!newNumber.Equals(string.Empty) && !newNumber.Equals(BaseEntity.TextString) && !IsLoading)
                {
                    BaseEntity.TextString = newNumber;

                    // A zero handle means the DBText has not been added to a database yet, so
                    // designations and height are only updated for a stored entity.
                    if (BaseEntity.ObjectId.Handle.Value != 0)
                    {
                        DesignationManager.MarkDesignations.UpdateDesignationsBegining(BaseEntity.TextString);
                        UpdateBaseEntity();
                    }

                }
            }
        }

        private string _sheetNumber = string.Empty;

        [XProperty(1000, "1")]
        public string SheetNumber
        {
            get { OnProperty(); return _sheetNumber; }
            set
            {
                OnProperty();
                _sheetNumber = value;

                UpdateBaseEntity();
            }
        }

        /// <summary>
        /// Reads and writes the DBText directly, without OnProperty.
        /// </summary>
        public Point3d Position
        {
            get { return BaseEntity.Position; }
            set { BaseEntity.Position = value; }
        }

        private bool _isSectionLabel = false;

        [XProperty(1071, false)]
        public bool IsSectionLabel
        {
            get { OnProperty(); return _isSectionLabel; }
            set
            {
                OnProperty();
                _isSectionLabel = value;

                UpdateBaseEntity();
            }
        }

        public ObjectId TextStyleId
        {
            get { OnProperty(); return BaseEntity.TextStyleId; }
            set
            {
                OnProperty();
                BaseEntity.TextStyleId = value;
            }
        }

        public string TextStyleName
        {
            get { OnProperty(); return BaseEntity.TextStyleName; }
            set
            {
                OnProperty();

                ObjectId textStyleId = this.BaseEntity.TextStyleId;
                // The current style id is passed by reference so the helper can replace it; the
                // result is then written back to the DBText.
                MLeaderWrapper.SetTextStyleName(value, ref textStyleId, this._acadEnt);
                BaseEntity.TextStyleId = textStyleId;
            }
        }

        private TextAlignmentType _textAlignmentType;

        public TextAlignmentType TextAlignment
        {
            get { OnProperty(); return _textAlignmentType; }
            set { OnProperty(); _textAlignmentType = value; }
        }

        private double _textHeight = 3.5;

        [XProperty(1040, 3.5)]
        public double TextHeight
        {
            get { OnProperty(); return _textHeight; }
            set
            {
                OnProperty();
                // double.Epsilon is the smallest positive double, so this rejects zero and every
                // negative height.
                if (value <= double.Epsilon) // text height shouldn't be negative or zero
                { throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151); }

                _textHeight = value;
                UpdateBaseEntity();
            }
        }

        /// <summary>
        /// Has no initializer, so it is 0 until assigned; the attribute carries 2.5 as its default.
        /// </summary>
        private double _textHeightSmall;

        [XProperty(1040, 2.5)]
        public double TextHeightSmall
        {
            get { OnProperty(); return _textHeightSmall; }
            set
            {
                OnProperty();
                if (value <= double.Epsilon) // text height shouldn't be negative or zero
                { throw new Autodesk.AutoCAD.Runtime.Exception((Autodesk.AutoCAD.Runtime.ErrorStatus)151); }

                // Unlike TextHeight, this does not call UpdateBaseEntity, because the DBText
                // height follows only the main height.
                _textHeightSmall = value;
            }
        }

        private bool _maskBackground = true;

        [XProperty(1071, true)]
        public bool MaskBackground
        {
            get { OnProperty(); return _maskBackground; }
            set
            {
                OnProperty();
                _maskBackground = value;
            }
        }

        /// <summary>
        /// TransformBy passes this value to RotateBy and sets it from Vector2d.Angle, so there it
        /// is handled in radians.
        /// </summary>
        private double _contentsRotationDeg = 0;

        [XProperty(1040, 0)]
        public double ContentsRotation
        {
            get { OnProperty(); return _contentsRotationDeg; }
            set
            {
                OnProperty();
                _contentsRotationDeg = value;
            }
        }

        public Point3d ContentsPosition { get; set; }

        public override string EntityName
        {
            get { return Properties.Resources.ViewLabel; }
        }

        /// <summary>
        /// Example: Prefix "A", Number "3" and IsSectionLabel true give "A3-3"; with SheetNumber
        /// "2" the result becomes "A3-3(2)".
        /// </summary>
        private string FullText
        {
            get 
            { 
                string result;
                if (IsSectionLabel)
                {
                    result = string.Format("{0}{1}-{1}", Prefix, Number);
                }
                else
                {
                    result = string.Format("{0}{1}", Prefix, Number);
                }
                if (!string.IsNullOrEmpty(SheetNumber))
                {
                    result += string.Format("({0})", SheetNumber);
                }
                return result;
            }
        }

        public void UpdateBaseEntity()
        {
            // Skipped while loading, so restoring properties one by one does not rewrite the
            // DBText height.
            if (IsLoading)
                return;

            // Example: TextHeight 3.5 with OverallScale 2 sets Height to 7.
            BaseEntity.Height = _textHeight * OverallScale;
        }

        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.ViewLabelGuid);
        }

        public override void GetGripPoints(GripDataCollection grips, 
            double curViewUnitSize, int gripSize, Vector3d curViewDir, 
            GetGripPointsFlags bitFlags)
        {
            // Position is the label's only grip, with Id 0.
            grips.Add(new TelrarexGripData()
            {
                Id = 0,
                GripPoint = Position,
                SkipWhenShared = true
            });
        }

        public override void MoveGripPointsAt(GripDataCollection grips, 
            Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // The offset is added once for each grip in the collection; with the single grip from
            // GetGripPoints the label moves once. The properties are then saved.
            foreach (TelrarexGripData gripData in grips)
            {
                Position += offset;
                SaveXProp();
            }
        }

        public override bool WorldDraw(WorldDraw wd)
        {
            DrawText(wd);

            return true;
        }

        public override void TransformBy(Matrix3d transform)
        {
            // The content direction is taken in the entity plane before the transform and read
            // back afterwards, so rotation follows rotate and mirror operations. Example: rotation
            // 0 under a 90° turn about Z maps X to Y, giving π/2.
            Vector3d v = new Vector3d(BaseEntity.GetPlane(), Vector2d.XAxis.RotateBy(ContentsRotation));
            base.TransformBy(transform);
            ContentsRotation = (transform * v).Convert2d(BaseEntity.GetPlane()).Angle;

            // During a copy command the transformed entity receives the next free designation, so
            // the copy does not repeat the source number.
            if (CurrentCmdHelper.IsCmdCopy())
            {
                Number = DesignationManager.MarkDesignations.GetNextDesignation(this.BaseEntity);
            }

            // Persists the new ContentsRotation and any new Number.
            SaveXProp();
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            this.ExplodeText(entitySet);
        }

        private TextBlockHelper GetTextBlockHelper(Point3d position, double rotation)
        {
            Plane plane = BaseEntity.GetPlane();
            // OverallScale is multiplied by the length of the plane's X direction as a 3D vector.
            double scale = OverallScale * new Vector3d(plane, Vector2d.XAxis).Length;

            // Example: scale 2 turns heights 3.5 and 2.5 into 7 and 5 drawing units.
            double textHeight = TextHeight * scale;
            double textHeightSmall = TextHeightSmall * scale;

            TextBlockHelper result = new TextBlockHelper()
            {
                Text = FullText,
                TextStyle = BaseEntity.TextStyleId,
                TextHeight = textHeight,
                TextHeight2 = textHeightSmall,
                Alignment = TextAlignment,
                MaskBackground = MaskBackground,
                Plane = plane,
                Position = position.Convert2d(plane),
                Rotation = rotation,
                Owner = this.BaseEntity,
                DrawOnlyTexts = true,
            };

            // Offsets and gap are applied only when the style implements the matching interface,
            // and they are scaled like the heights. Otherwise the helper keeps its own defaults.
            Style style = Style;
            if (style != null)
            {
                var textualOffsetsSubStyle = style as ITextualOffsetsSubStyle;
                if (textualOffsetsSubStyle != null)
                {
                    result.HorizontalOffset = textualOffsetsSubStyle.HorizontalTextOffset * scale;
                    result.VerticalOffset = textualOffsetsSubStyle.VerticalTextOffset * scale;
                }

                var textualGapSubStyle = style as ITextualGapSubStyle;
                if (textualGapSubStyle != null)
                {
                    result.HorizontalGap = textualGapSubStyle.HorizontalTextGap * scale;
                }
            }

            return result;
        }

        private TextBlockHelper TextHelper
        {
            get
            {
                // Main Text holds only prefix and number. Unlike in FullText, the sheet part is
                // appended to Text1B, so the helper receives it as a separate text.
                TextBlockHelper result = GetTextBlockHelper(Position, ContentsRotation);
                if (IsSectionLabel)
                {
                    result.Text = string.Format("{0}{1}-{1}", Prefix, Number);
                }
                else
                {
                    result.Text = string.Format("{0}{1}", Prefix, Number);
                }
                if (!string.IsNullOrEmpty(SheetNumber))
                {
                    result.Text1B += string.Format("({0})", SheetNumber);
                }
                return result;
            }
        }

        private void DrawText(CommonDraw cd)
        {
            // Tags the geometry drawn after this call with a fixed selection marker.
            cd.SubEntityTraits.SetSelectionMarker(new IntPtr(1100 + 13901));
            this.TextHelper.CommonDraw(cd);
        }

        /// <summary>
        /// Uses the same helper as drawing, so the exploded pieces match what is displayed.
        /// </summary>
        private void ExplodeText(DBObjectCollection entitySet)
        {
            this.TextHelper.Explode(entitySet);
        }
    }
}
