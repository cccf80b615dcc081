using System;
using System.Collections.Generic;
using System.Text;
using Telrarex.Helpers;

namespace Telrarex.Entities
{
    /// <summary>
    /// The fields of a dead joint symbol. The text fields are kept as the paragraphs of the leader's
    /// text, the other options packed into one integer. Welding joints keep every field, the other
    /// joint types only the common ones: standard, joint count, joint index, control category, side
    /// and circulation.
    /// </summary>
    public class DeadJointSymbolFields : ICloneable
    {
        #region Properties

        public string StandardJoint { get; set; } = string.Empty;
        public string Designation { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string CatetLenght { get; set; } = string.Empty;
        public string JointLenght { get; set; } = string.Empty;
        public string JointStepSize { get; set; } = string.Empty;
        public string CountJoints { get; set; } = string.Empty;
        public string IndexJoint { get; set; } = string.Empty;
        public string ControlCategory { get; set; } = string.Empty;
        public string RoughnessTextExternal { get; set; } = string.Empty;
        public string RoughnessTextInternal { get; set; } = string.Empty;
        public string TechnicalRequirements { get; set; } = string.Empty;

        public bool ExternalSide { get; set; } = true;
        public bool Circulation { get; set; }
        public bool AssemblyJoint { get; set; }
        public KindJointSymbol KindJointSymbol { get; set; } = KindJointSymbol.None;
        public SubsidiarySign SubsidiarySignExternal { get; set; } = SubsidiarySign.None;
        public SubsidiarySign SubsidiarySignInternal { get; set; } = SubsidiarySign.None;
        public RoughnessSign RoughnessSignExternal { get; set; } = RoughnessSign.None;
        public RoughnessSign RoughnessSignInternal { get; set; } = RoughnessSign.None;

        #endregion

        #region Text fields

        /// <summary>
        /// The text fields as MText contents, one paragraph each. The paragraph count is fixed, so
        /// the contents are never empty.
        /// </summary>
        public string JointTextFields(bool isWelding)
        {
            string[] fields = isWelding
                ? new[] { StandardJoint, Designation, Type, CatetLenght, JointLenght, JointStepSize, CountJoints, IndexJoint, ControlCategory, RoughnessTextExternal, RoughnessTextInternal, TechnicalRequirements }
                : new[] { StandardJoint, CountJoints, IndexJoint, ControlCategory };

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                    sb.Append(@"\P");
                sb.Append(TextHelper.EscapeString(fields[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the text fields back from MText contents written by JointTextFields; missing
        /// paragraphs give empty fields.
        /// </summary>
        public void InitTextFields(string contents, bool isWelding)
        {
            List<string> lines = SplitParagraphs(contents ?? string.Empty);
            Func<int, string> line = i => i < lines.Count ? lines[i] : string.Empty;

            StandardJoint = line(0);
            if (isWelding)
            {
                Designation = line(1);
                Type = line(2);
                CatetLenght = line(3);
                JointLenght = line(4);
                JointStepSize = line(5);
                CountJoints = line(6);
                IndexJoint = line(7);
                ControlCategory = line(8);
                RoughnessTextExternal = line(9);
                RoughnessTextInternal = line(10);
                TechnicalRequirements = line(11);
            }
            else
            {
                CountJoints = line(1);
                IndexJoint = line(2);
                ControlCategory = line(3);
            }
        }

        /// <summary>
        /// Splits MText contents at the paragraph breaks, undoing TextHelper.EscapeString.
        /// </summary>
        private static List<string> SplitParagraphs(string contents)
        {
            List<string> lines = new List<string>();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < contents.Length; i++)
            {
                if (contents[i] == '\\' && i + 1 < contents.Length)
                {
                    i++;
                    if (contents[i] == 'P')
                    {
                        lines.Add(sb.ToString());
                        sb.Clear();
                        continue;
                    }
                }
                sb.Append(contents[i]);
            }
            lines.Add(sb.ToString());
            return lines;
        }

        #endregion

        #region Other fields

        // Layout of the packed options: bits 0-3 kind of joint, bit 4 external side, bit 5
        // circulation, bit 6 assembly joint, bits 8-11 and 12-15 the external and internal
        // subsidiary signs, bits 16-19 and 20-23 the external and internal roughness signs. Only
        // bits 4 and 5 are used for joints other than welding.

        public int JoinNonTextFields(bool isWelding)
        {
            int value = (ExternalSide ? 0x10 : 0) | (Circulation ? 0x20 : 0);
            if (isWelding)
            {
                value |= (int)KindJointSymbol & 0xF;
                value |= AssemblyJoint ? 0x40 : 0;
                value |= ((int)SubsidiarySignExternal & 0xF) << 8;
                value |= ((int)SubsidiarySignInternal & 0xF) << 12;
                value |= ((int)RoughnessSignExternal & 0xF) << 16;
                value |= ((int)RoughnessSignInternal & 0xF) << 20;
            }
            return value;
        }

        public void InitNonTextFields(int value, bool isWelding)
        {
            ExternalSide = (value & 0x10) != 0;
            Circulation = (value & 0x20) != 0;
            if (isWelding)
            {
                KindJointSymbol = (KindJointSymbol)(value & 0xF);
                AssemblyJoint = (value & 0x40) != 0;
                SubsidiarySignExternal = (SubsidiarySign)((value >> 8) & 0xF);
                SubsidiarySignInternal = (SubsidiarySign)((value >> 12) & 0xF);
                RoughnessSignExternal = (RoughnessSign)((value >> 16) & 0xF);
                RoughnessSignInternal = (RoughnessSign)((value >> 20) & 0xF);
            }
        }

        #endregion

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
