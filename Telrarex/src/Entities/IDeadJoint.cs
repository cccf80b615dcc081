namespace Telrarex.Entities
{
  /// <summary>
  /// Weld or other permanent joint designation; the members below have defaults of the same name
  /// in the joint's style.
  /// </summary>
  public interface IDeadJoint : IMoniker, ITextualLeader, IArrowLeader
  {
    string CountJoints { get; set; }
    string IndexJoint { get; set; }
    string ControlCategory { get; set; }
    bool Circulation { get; set; }
    bool AssemblyJoint { get; set; }
    string StandardJoint { get; set; }
    string Designation { get; set; }
    string Type { get; set; }
    string CatetLenght { get; set; }
    string JointLenght { get; set; }
    KindJointSymbol KindJointSymbol { get; set; }
    string JointStepSize { get; set; }
    SubsidiarySign SubsidiarySignExternal { get; set; }
    SubsidiarySign SubsidiarySignInternal { get; set; }
    string TechnicalRequirements { get; set; }
  }
}
