using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Telrarex.Entities;

namespace Telrarex.UI
{
  /// <summary>
  /// Keeps the link between a leader line and the point it was snapped to: for each leader line
  /// index, an Xrecord in the leader's extension dictionary holds the referenced object, the point
  /// and the viewport. The caller opens the transaction.
  /// </summary>
  internal static class AssocUtils
  {
    private const string KeyPrefix = "TELRAREX_ASSOC_";

    public static void CreateAssociation(ObjectId leaderId, int leaderIndex, PointRef pointRef)
    {
      UpdateAssociation(leaderId.GetObject(OpenMode.ForWrite), leaderIndex, pointRef);
    }

    /// <summary>
    /// The references are paired in order with the leader lines of the MLeader; a null entry
    /// leaves its line without a link.
    /// </summary>
    public static void CreateMLeaderAssociation(ObjectId leaderId, PointRef[] pointRefs)
    {
      var leader = leaderId.GetObject(OpenMode.ForWrite) as MLeader;
      if (leader == null)
        return;
      var lines = new List<int>();
      foreach (int index in leader.GetLeaderIndexes())
        foreach (int line in leader.GetLeaderLineIndexes(index))
          lines.Add(line);
      for (int i = 0; i < pointRefs.Length && i < lines.Count; i++)
        if (pointRefs[i] != null)
          UpdateAssociation(leader, lines[i], pointRefs[i]);
    }

    /// <summary>
    /// Replaces the link of the leader line; a null reference, or one without a path, removes it.
    /// </summary>
    public static void UpdateAssociation(DBObject leader, int leaderIndex, PointRef pointRef)
    {
      string key = KeyPrefix + leaderIndex;
      var rootId = pointRef == null ? ObjectId.Null : SnapManager.GetRootId(pointRef.Path);
      if (leader.ExtensionDictionary.IsNull)
      {
        if (rootId.IsNull)
          return;
        if (!leader.IsWriteEnabled)
          leader.UpgradeOpen();
        leader.CreateExtensionDictionary();
      }
      var dict = (DBDictionary)leader.ExtensionDictionary.GetObject(OpenMode.ForWrite);
      if (rootId.IsNull)
      {
        if (dict.Contains(key))
          dict.GetAt(key).GetObject(OpenMode.ForWrite).Erase();
        return;
      }

      var record = new Xrecord();
      record.Data = new ResultBuffer(
        new TypedValue((int)DxfCode.SoftPointerId, rootId),
        new TypedValue((int)DxfCode.XCoordinate, pointRef.Point),
        new TypedValue((int)DxfCode.SoftPointerId, pointRef.ViewportId));
      // SetAt replaces, and erases, a link stored before under the same key.
      dict.SetAt(key, record);
      leader.Database.TransactionManager.AddNewlyCreatedDBObject(record, true);
    }
  }
}
