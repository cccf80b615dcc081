/*
 * Lists six joint kinds, each tagged with the predefined block name it maps to. Two names contain
 * a space; for example, BracketsOverlap maps to "Brackets Overlap".
 */
using System.ComponentModel;
using Telrarex.UI;

namespace Telrarex.Entities
{
  [TypeConverter(typeof(SibEnumConverter))]
  public enum DeadJointType
  {
    [DeadJoint(PredefinedBlockName = "Welding")]
    Welding,
    [DeadJoint(PredefinedBlockName = "Soldering")]
    Soldering,
    [DeadJoint(PredefinedBlockName = "Gluing")]
    Gluing,
    [DeadJoint(PredefinedBlockName = "Stitching")]
    Stitching,
    [DeadJoint(PredefinedBlockName = "Brackets Overlap")]
    BracketsOverlap,
    [DeadJoint(PredefinedBlockName = "Brackets Corner")]
    BracketsCorner,
  }
}
