/*
 * Tracks, for each open document, the object snap point the cursor last landed on, so that leaders
 * and multileaders can later be associated with it. Init gives each document a DocContext that
 * listens to the editor's point monitor, and the static PointRef and PrevPointRef read the context
 * of the active document. Associate and UpdateAssociation work inside one transaction: they save
 * each multileader line's vertices from index 2 on, set the reference's viewport in
 * UpdatePointRef, let AssocUtils create or update the association, then write the saved vertices
 * back. Exceptions in these paths are caught and ignored, leaving the leader and reference as far
 * as they got.
 */
using ACAD = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Collections.Generic;
using Telrarex.Styles;
using Autodesk.AutoCAD.Runtime;
using db = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;

namespace Telrarex.UI
{
  internal static class SnapManager
  {
    /// <summary>
    /// Holds the current and previous snap reference of one document; the constructor hooks that
    /// document's editor PointMonitor, so references change while the cursor moves.
    /// </summary>
    internal class DocContext
    {
      private PointRef m_pointRef;
      public PointRef PointRef
      {
        get
        {
          // Each read stamps m_viewportId onto the reference before returning it.
          if (m_pointRef != null)
            m_pointRef.ViewportId = m_viewportId;
          return m_pointRef;
        }
      }

      private PointRef m_prevPointRef;

      public PointRef PrevPointRef
      {
        get { return m_prevPointRef; }
      }

      /// <summary>
      /// Runtime type of the root object of the current reference's path, or null when there is no
      /// reference or the object can't be opened.
      /// </summary>
      internal System.Type RootType
      {
        get
        {
          if (m_pointRef == null)
            return null;
          var id = GetRootId(m_pointRef.Path);
          return GetObjType(id);
        }
      }

      private db.ObjectId m_viewportId = db.ObjectId.Null;
      public DocContext(Document doc)
      {
        doc.Editor.PointMonitor += OnPointMonitor;
      }

      /// <summary>
      /// A point snapped on an object (not a leader) becomes the reference; any other point keeps
      /// or clears it (CheckForRefPointClear). A reference that is replaced or cleared becomes the
      /// previous one.
      /// </summary>
      private void OnPointMonitor(object sender, Autodesk.AutoCAD.EditorInput.PointMonitorEventArgs e)
      {
        // IsActive is one static switch, so turning it off stops tracking in every document at
        // once.
        if(!IsActive)
          return;
        var context = e.Context;
        var old = m_pointRef;
        // SelectPath yields Null when nothing usable is under the cursor, and then the current
        // reference is kept or dropped by distance.
        var path = SelectPath(context, context.GetKeyPointEntities());
        if(path != db.FullSubentityPath.Null)
          m_pointRef = new PointRef { Path = path, Point = context.ObjectSnappedPoint };
        else
          CheckForRefPointClear(context);
        // A reference kept by CheckForRefPointClear stays the same object, so the previous
        // reference only moves on a real replacement or clear.
        if(old != null && old != m_pointRef)
          m_prevPointRef = old;
      }

      /// <summary>
      /// Keeps the reference while the raw cursor stays within 10 pixels of it, moving its point to
      /// the new snapped point; otherwise clears it.
      /// </summary>
      private void CheckForRefPointClear(Autodesk.AutoCAD.EditorInput.InputPointContext context)
      {
        // Without a reference or a draw context there is nothing to measure against, so the state
        // is left untouched.
        if(m_pointRef == null || context.DrawContext == null)
          return;
        try
        {
          var unitInPixels = context.DrawContext.Viewport.GetNumPixelsInUnitSquare(m_pointRef.Point);
          // GetNumPixelsInUnitSquare gives pixels per drawing unit, so this turns 10 pixels into
          // drawing units: at 50 pixels per unit, delta is 0.2 units.
          var delta = 10.0/unitInPixels.X;
          if((context.RawPoint - m_pointRef.Point).Length < delta)
          {
            m_pointRef.Point = context.ObjectSnappedPoint;
            return;
          }
        }
        catch(System.Exception)
        {
        }
         // Reached when the cursor is too far away or measuring threw an exception.
         m_pointRef = null;
      }
    }

    /// <summary>
    /// One DocContext per document, added by AddDocument and removed when the document is about to
    /// be destroyed.
    /// </summary>
    private static Dictionary<Document, DocContext> s_docMap =
      new Dictionary<Document, DocContext>();
    public static bool IsActive = true;
    public static bool IgnoreDimAssocValue = false;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "<Pending>")]
    public static PointRef PointRef
    {
      get 
      {
        // Null when no document is active or the active one has no context yet.
        var doc = ACAD.DocumentManager.MdiActiveDocument;
        if (doc == null)
          return null;
        DocContext docCtx;
        if (s_docMap.TryGetValue(doc, out docCtx))
          return docCtx.PointRef;
        return null;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "<Pending>")]
    public static PointRef PrevPointRef
    {
      get
      {
        var doc = ACAD.DocumentManager.MdiActiveDocument;
        if(doc == null)
          return null;
        DocContext docCtx;
        if(s_docMap.TryGetValue(doc, out docCtx))
          return docCtx.PrevPointRef;
        return null;
      }
    }

    internal static System.Type RootType
    {
      get 
      {
        var pntRef = PointRef;
        if(pntRef == null)
          return null;
        return GetRootType(pntRef.Path);
      }
    }

    /// <summary>
    /// Returns the first snapped path whose root object is not a Leader or MLeader. If every path
    /// is a leader, a Center snap falls back to the previous reference's path when its root type
    /// can be read, and an End snap does so only when that root is a Polyline; for example,
    /// End-snapping onto an MLeader right after a polyline reference yields the polyline's path.
    /// </summary>
    private static db.FullSubentityPath SelectPath(Autodesk.AutoCAD.EditorInput.InputPointContext context, db.FullSubentityPath[] aPath)
    {
      if (aPath == null || aPath.Length == 0)
        return db.FullSubentityPath.Null;
      try
      {
        foreach (var path in aPath)
        {
          var rootId = GetRootId(path);

          // A root that can't be opened gives a null type, which IsLeaderType treats as not a
          // leader, so such a path is returned.
          var type = GetObjType(rootId);
          if(!IsLeaderType(type))
            return path;
        }
        // leader selected - check for prev selection
        if(context.ObjectSnapMask == Autodesk.AutoCAD.EditorInput.ObjectSnapMasks.Center ||
            context.ObjectSnapMask == Autodesk.AutoCAD.EditorInput.ObjectSnapMasks.End)
        {
          var prev = PrevPointRef;
          if(prev != null)
          {
            var type = GetRootType(prev.Path);
            if(type != null)
            {
              if(context.ObjectSnapMask != Autodesk.AutoCAD.EditorInput.ObjectSnapMasks.End ||
                                                      type == typeof(db.Polyline))
                return prev.Path;
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
      // Null here makes the caller fall back to CheckForRefPointClear.
      return db.FullSubentityPath.Null;
    }

    /// <summary>
    /// Gives every open document, and each one created or activated later, its context.
    /// </summary>
    public static void Init()
    {
      // AddDocument skips documents already in the map, so the created and activated events can
      // both fire for one document without giving it a second context.
      var docs = ACAD.DocumentManager;
      foreach(Document doc in docs)
        AddDocument(doc);
      docs.DocumentCreated += DocumentCreated;
      docs.DocumentToBeDestroyed += DocumentToBeDestroyed;
      docs.DocumentActivated += DocumentActivated;
    }

    public static void Associate(db.ObjectId leaderId, PointRef pointRef)
    {
      // Leader index 0 is used for the plain single-leader case.
      Associate(leaderId, 0, pointRef);
    }

    public static void Associate(db.ObjectId leaderId, int leaderIndex, PointRef pointRef)
    {
      // Quietly does nothing without a usable reference path or leader id.
      if(pointRef == null || pointRef.Path == db.FullSubentityPath.Null || leaderId.IsNull)
        return;

      try
      {
        var manager = ACAD.DocumentManager.MdiActiveDocument.TransactionManager;
        using (var trans = manager.StartTransaction())
        {
          var leader = leaderId.GetObject(db.OpenMode.ForWrite);
          // Vertices from index 2 on are read before AssocUtils runs and written back after it, so
          // on success they end as they were before the call.
          var oldPoints = GetCorrectedPoints(leader);

          // UpdatePointRef only adjusts the reference's ViewportId from where the referenced
          // object and the leader live.
          UpdatePointRef(leaderId, pointRef);
          AssocUtils.CreateAssociation(leaderId, leaderIndex, pointRef);

          SetCorrectedPoints(oldPoints, leader);
          trans.Commit();
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Multileader variant: each reference is adjusted first, then the whole array goes to
    /// AssocUtils in one call; UpdatePointRef skips null entries.
    /// </summary>
    public static void Associate(db.ObjectId leaderId, PointRef[] pointRefs)
    {
      if(pointRefs == null || pointRefs.Length == 0 || leaderId.IsNull)
        return;

      try
      {
        var manager = ACAD.DocumentManager.MdiActiveDocument.TransactionManager;
        using(var trans = manager.StartTransaction())
        {
          var leader = leaderId.GetObject(db.OpenMode.ForWrite);
          var oldPoints = GetCorrectedPoints(leader);
          foreach(var pnt in pointRefs)
            UpdatePointRef(leaderId, pnt);
          AssocUtils.CreateMLeaderAssociation(leaderId, pointRefs);
          SetCorrectedPoints(oldPoints, leader);
          trans.Commit();
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// The leader is already open; pointRef is not checked here, UpdatePointRef ignores null, and
    /// it reaches AssocUtils as given.
    /// </summary>
    public static void UpdateAssociation(db.DBObject leader, int leaderIndex, PointRef pointRef)
    {
      if(leader == null)
        return;

      try
      {
        var manager = ACAD.DocumentManager.MdiActiveDocument.TransactionManager;
        using(var trans = manager.StartTransaction())
        {
          var oldPoints = GetCorrectedPoints(leader);
          UpdatePointRef(leader.ObjectId, pointRef);
          AssocUtils.UpdateAssociation(leader, leaderIndex, pointRef);
          SetCorrectedPoints(oldPoints, leader);
          trans.Commit();
        }
      }
      catch(System.Exception)
      {
      }
    }

    /// <summary>
    /// For an MLeader, gives one slot per leader line in GetLeaderLineIndexes order, holding that
    /// line's vertices from index 2 to the end, or null when the line has 2 or fewer; a line with 4
    /// vertices yields vertices 2 and 3. Any other object, or any exception, gives null, which
    /// SetCorrectedPoints reads as nothing to restore.
    /// </summary>
    private static List<Point3d>[] GetCorrectedPoints(db.DBObject leader)
    {
      try
      {
        if(!(leader is db.MLeader))
          return null;
        var mleader = leader as db.MLeader;
        var indexes = GetLeaderLineIndexes(mleader);
        var arr = new List<Point3d>[indexes.Length];

        for(int i = 0; i < indexes.Length; i++)
        {
          var lineIndex = indexes[i];
          var count = mleader.VerticesCount(lineIndex);
          if(count > 2)
          {
            var lst = new List<Point3d>();
            for(int j = 2; j < count; j++)
            {
              var pnt = mleader.GetVertex(lineIndex, j);
              lst.Add(pnt);
            }
            arr[i] = lst;
          }
        }
        return arr;
      }
      catch(System.Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Pairs saved slots with the current line indexes by position and writes slot item j back to
    /// vertex 2 + j. An exception stops the restore at that point, leaving the remaining vertices
    /// as they are.
    /// </summary>
    private static void SetCorrectedPoints(List<Point3d>[] arr, db.DBObject leader)
    {
      if(arr == null)
        return;
      try
      {
        var mleader = leader as db.MLeader;
        var indexes = GetLeaderLineIndexes(mleader);

        for(int i = 0; i < arr.Length; i++)
        {
          var lineIndex = indexes[i];
          var lst = arr[i];
          if(lst != null)
          {
            for(int j = 0; j < lst.Count; j++)
            {
              var pnt = lst[j];
              mleader.SetVertex(lineIndex, 2 + j, pnt);
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
    }

    /// <summary>
    /// Flattens the line indexes of every leader cluster into one array, cluster by cluster, so
    /// saving and restoring see the lines in the same order.
    /// </summary>
    private static int[] GetLeaderLineIndexes(db.MLeader leader)
    {
      List<int> lst = new List<int>();
      var indexes = leader.GetLeaderIndexes();
      foreach(int index in indexes)
      {
        var lineIndexes = leader.GetLeaderLineIndexes(index);
        foreach(int lineIndex in lineIndexes)
          lst.Add(lineIndex);
      }

      return lst.ToArray();
    }

    /// <summary>
    /// Derived types count as well; null is not a leader.
    /// </summary>
    internal static bool IsLeaderType(System.Type type)
    {
      if(type == null)
        return false;
      if(typeof(db.MLeader).IsAssignableFrom(type))
        return true;
      if(typeof(db.Leader).IsAssignableFrom(type))
        return true;

      return false;
    }

    /// <summary>
    /// Takes the first object id of the path as the root, which the type checks and viewport logic
    /// are based on.
    /// </summary>
    internal static db.ObjectId GetRootId(db.FullSubentityPath path)
    {
      if(path == db.FullSubentityPath.Null)
        return db.ObjectId.Null;
      var path_ids = path.GetObjectIds();
      if(path_ids == null || path_ids.Length == 0)
        return db.ObjectId.Null;
      return path_ids[0];
    }
    
    internal static System.Type GetObjType(db.ObjectId id)
    {
      if(id.IsNull)
        return null;

      try
      {
        // OpenCloseTransaction doesn't need a transaction from the caller; the object is opened
        // even if erased, so an erased object still reports its type.
        using(var tr = new db.OpenCloseTransaction())
        {
          var obj = tr.GetObject(id, db.OpenMode.ForRead, true);
          tr.Commit();
          return obj.GetType();
        }
      }
      catch(System.Exception)
      {
        return null;
      }
    }

    internal static System.Type GetRootType(db.FullSubentityPath path)
    {
      return GetObjType(GetRootId(path));
    }

    /// <summary>
    /// Sets the reference's ViewportId from where its root object and the leader live. A root in
    /// model space with a model-space leader, or a root in neither model space nor a viewport,
    /// clears it. A model-space root with a leader elsewhere, an OverallViewportId and no
    /// ViewportId takes the entry after OverallViewportId in GetViewports(true): for ids [A, B, C]
    /// with overall A it becomes B. If the overall id is last or absent, it stays unset.
    /// </summary>
    private static void UpdatePointRef(db.ObjectId leaderId, PointRef m_pointRef)
    {
      if(m_pointRef == null)
        return;

      try
      {
        if(m_pointRef.Path.IsNull)
          return;
        var ref_objId = SnapManager.GetRootId(m_pointRef.Path);
        if(ref_objId.IsNull)
          return;
        using(var tr = new db.OpenCloseTransaction())
        {
          // GetObjectFlags opens objects with ObjectId.GetObject, so it needs the transaction
          // started by Associate or UpdateAssociation.
          ObjectFlags ref_flags = GetObjectFlags(ref_objId);
          if((ref_flags & ObjectFlags.ViewportObject) != 0)
          {
            // reset referenced point for objects within viewport
            m_pointRef = null;
          }
          else if((ref_flags & ObjectFlags.ModelSpace) != 0)
          {
            ObjectFlags leader_flags = GetObjectFlags(leaderId);
            if((leader_flags & ObjectFlags.ModelSpace) != 0)
              m_pointRef.ViewportId = db.ObjectId.Null;
            else if(!m_pointRef.OverallViewportId.IsNull && m_pointRef.ViewportId.IsNull)
            {
              // Inside this block db names the active database, not the namespace alias.
              var db = Application.DocumentManager.MdiActiveDocument.Database;
              var vports = db.GetViewports(true);
              for(int i = 0; i < vports.Count; i++)
              {
                var vport = vports[i];
                if(vport == m_pointRef.OverallViewportId)
                {
                  if(i + 1 < vports.Count)
                    m_pointRef.ViewportId = vports[i+1];
                  break;
                }
              }
            }
          }
          else
            m_pointRef.ViewportId = db.ObjectId.Null;
        }
      }
      catch(System.Exception)
      {
      }
    }

    /// <summary>
    /// Bit values, though GetObjectFlags only ever returns one of them.
    /// </summary>
    enum ObjectFlags
    {
      None = 0x0,
      ViewportObject = 0x1,
      ModelSpace = 0x01 << 1
    }
    /// <summary>
    /// A Viewport entity gives ViewportObject, and an object owned by the model layout's block
    /// gives ModelSpace. Paper-space entities, block definition contents and objects without an
    /// owner give None.
    /// </summary>
    private static ObjectFlags GetObjectFlags(db.ObjectId objId)
    {
      var obj = objId.GetObject(db.OpenMode.ForRead);
      if(obj is db.Viewport)
        return ObjectFlags.ViewportObject;
      else if(!obj.OwnerId.IsNull)
      {
        var owner = obj.OwnerId.GetObject(db.OpenMode.ForRead);
        if(owner is db.BlockTableRecord)
        {
          if((owner as db.BlockTableRecord).IsLayout)
          {
            var layout = ((owner as db.BlockTableRecord).LayoutId.GetObject(db.OpenMode.ForRead)) as db.Layout;
            if(layout.ModelType)
              return ObjectFlags.ModelSpace;
          }
        }
      }
      return ObjectFlags.None;
    }

    private static void AddDocument(Document doc)
    {
      if(doc != null && !s_docMap.ContainsKey(doc))
        s_docMap.Add(doc, new DocContext(doc));
    }

    private static void DocumentCreated(object sender, DocumentCollectionEventArgs e)
    {
      AddDocument(e.Document);
    }

    private static void DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
    {
      // Dropping the entry makes the static PointRef and PrevPointRef return null for this
      // document.
      s_docMap.Remove(e.Document);
    }

    private static void DocumentActivated(object sender, DocumentCollectionEventArgs e)
    {
      // Covers documents that became active without having been added earlier.
      AddDocument(e.Document);
    }
  }
}
