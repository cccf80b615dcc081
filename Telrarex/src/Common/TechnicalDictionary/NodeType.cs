/*
 * Defines eight named node kinds, numbered 0 for MainRoot up to 7 for AreaMarkDefinitions.
 */
namespace Telrarex.Common.TechnicalDictionary
{
  public enum NodeType
  {
    MainRoot,
    GenericNode,
    TextNode,
    TechnicalNotesRoot,
    TechnicalSpecificationsRoot,
    TechnicalConditionsRoot,
    DeadJointGOSTRoot,
    AreaMarkDefinitions
  }
}
