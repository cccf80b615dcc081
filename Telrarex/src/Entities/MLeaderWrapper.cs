using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Helpers;
using Telrarex.Styles;

namespace Telrarex.Entities
{
    /// <summary>
    /// Wrapper of a multileader. The text height and text style are those of the multileader; the
    /// drawn height is the text height times OverallScale.
    /// </summary>
    public class MLeaderWrapper : ExactWrapper<MLeader>
    {
        private bool _maskBackground;

        protected internal MLeaderWrapper(Entity acadEnt) : base(acadEnt) { }
        protected internal MLeaderWrapper(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule) { }

        #region Properties

        public virtual double TextHeight
        {
            get
            {
                OnProperty();
                return BaseEntity.TextHeight;
            }
            set
            {
                OnProperty();
                BaseEntity.TextHeight = value;
            }
        }

        /// <summary>
        /// Text height in drawing units, e.g. 2.5 at an overall scale of 100 gives 250.
        /// </summary>
        protected double ScaledTextHeight
        {
            get { return TextHeight * _overallScale; }
        }

        public ObjectId TextStyle
        {
            get
            {
                OnProperty();
                return BaseEntity.TextStyleId;
            }
            set
            {
                OnProperty();
                BaseEntity.TextStyleId = value;
            }
        }

        public string TextStyleName
        {
            get
            {
                OnProperty();
                return GetTextStyleName(BaseEntity.TextStyleId);
            }
            set
            {
                OnProperty();
                ObjectId textStyleId = BaseEntity.TextStyleId;
                SetTextStyleName(value, ref textStyleId, BaseEntity);
                BaseEntity.TextStyleId = textStyleId;
            }
        }

        /// <summary>
        /// Whether the texts are drawn over a background-coloured mask.
        /// </summary>
        [XProperty(1071, true)]
        public bool MaskBackground
        {
            get
            {
                OnProperty();
                return _maskBackground;
            }
            set
            {
                OnProperty();
                _maskBackground = value;
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// The first paragraph of the text and the rest of it.
        /// </summary>
        protected string[] Get2TextParts()
        {
            using (MText mtext = BaseEntity.MText)
            {
                return TextHelper.Parse2TextLines(mtext.Text);
            }
        }

        protected void Set2TextParts(string text1, string text2)
        {
            using (MText mtext = BaseEntity.MText)
            {
                mtext.Contents = TextHelper.ComposeTextContents(text1, text2);
                BaseEntity.MText = mtext;
            }
        }

        /// <summary>
        /// Refreshes the session counters (next number and the like) from this entity.
        /// </summary>
        internal virtual void UpdateStaticData()
        {
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// Looks the text style up by name in the entity's drawing (the working drawing for an entity
        /// outside one), copying it from the template when the drawing lacks it. textStyleId is left
        /// as it was when no such style exists.
        /// </summary>
        public static void SetTextStyleName(string name, ref ObjectId textStyleId, Entity ent)
        {
            if (string.IsNullOrEmpty(name))
                return;

            Database db = (ent == null ? null : ent.Database) ?? HostApplicationServices.WorkingDatabase;
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, name);
            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                TextStyleTable table = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                if (table.Has(name))
                    textStyleId = table[name];
                tr.Commit();
            }
        }

        /// <summary>
        /// Name of the text style, or an empty string for a null id.
        /// </summary>
        public static string GetTextStyleName(ObjectId textStyleId)
        {
            if (textStyleId.IsNull)
                return string.Empty;

            using (OpenCloseTransaction tr = new OpenCloseTransaction())
            {
                TextStyleTableRecord record = tr.GetObject(textStyleId, OpenMode.ForRead) as TextStyleTableRecord;
                tr.Commit();
                return record == null ? string.Empty : record.Name;
            }
        }

        /// <summary>
        /// Invariant number formatting with the given decimal separator; null or empty keeps ".".
        /// </summary>
        public static CultureInfo GetCultureInfo(string decimalSeparator)
        {
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            if (!string.IsNullOrEmpty(decimalSeparator))
                culture.NumberFormat.NumberDecimalSeparator = decimalSeparator;
            return culture;
        }

        #endregion
    }
}
