/*
 * Implements AutoCAD commands that create and edit four kinds of annotation: crested leaders and
 * dead-joint marks built on multileaders, dip keys placed on curves, and end markers attached to
 * existing polylines. Each create command first prepares the layer from the entity type's default
 * style, then collects geometry through a jig or an entity pick, stores properties with SaveXProp
 * and commits a transaction. The crested-leader and dip-key commands loop so several objects can
 * be placed in one run, each followed by EditEntityStyle. The edit commands work only on the
 * pickfirst selection and open a dialog for the first matching object. Dead-joint dialog values
 * are cached per joint type in static arrays shared across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Telrarex.Styles;
using Telrarex.Properties;
using Telrarex.Entities;
using Telrarex.Common;
using Telrarex.UI;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        /// <summary>
        /// Interactive placement of crested leaders: points are collected with a jig, the finished
        /// leader is appended to the current space, and its text is then edited.
        /// </summary>
        [CommandMethod("TELRAREX", "sibCrestedLeader", "sibCrestedLeader_id", CommandFlags.Modal)]
        public static void CreateCrestedLeader()
        {
            Document activeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor editor = activeDocument.Editor;
            Database db = activeDocument.Database;
            // Text styles matching "*" are brought in from the template before the MText below
            // takes database defaults.
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");

            EntityWrapper.InitLayer(activeDocument.Database, StyleManager.GetDefaultStyle(typeof(CrestedLeader)));
            ObjectId resId;
            PromptResult res;
            // Each pass builds a fresh MLeader; the loop repeats until a drag is cancelled or the
            // style edit after placement returns Cancel.
            do
            {
                // Reset every pass so that a pass which appends nothing hands ObjectId.Null to
                // EditEntityStyle in the outer loop condition.
                resId = ObjectId.Null;
                // создать выноску
                MLeader ml = new MLeader();
                ml.SetDatabaseDefaults(db);
                // The annotative check further down reads this state back before applying the
                // drawing's overall scale.
                ml.Annotative = AnnotativeStates.True;
                using (MText mt = new MText())
                {
                    mt.SetDatabaseDefaults(db);
                    ml.MText = mt;
                }
                // Fixed text height and arrow size in drawing units; dogleg and landing are turned
                // off.
                ml.TextHeight = 3.5;
                ml.ArrowSize = 3.0;
                ml.EnableDogleg = false;
                ml.EnableLanding = false;
                // Plane built from the current UCS origin and axes, so the leader is drawn in the
                // UCS plane.
                ml.SetPlane(new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));

                // Order matters: SetToDefault, then style defaults, then the first SaveXProp; main
                // text and scale are stored by the second SaveXProp.
                CrestedLeader entity = new CrestedLeader(ml);
                entity.SetToDefault();
                entity.LoadDefaultsFromStyle();
                entity.SaveXProp();
                entity.MainText = Telrarex.Properties.Resources.DefaultLeaderText;
                if (ml.Annotative != AnnotativeStates.False)
                {
                    entity.OverallScale = GetOverallScale(db);
                }
                entity.SaveXProp();
                // autoReferencePoints holds one snap reference per committed leader point, in the
                // same order as the points.
                CrestedLeaderJig jig = new CrestedLeaderJig(ml);
                var autoReferencePoints = new List<PointRef>();
                do
                {
                    // Once points are ready, the prompt has no message and no keywords, so the
                    // next drag only finishes placement.
                    if (jig.PointsReady)
                    {
                        jig.PromptOptions = new JigPromptPointOptions() { UserInputControls = UserInputControls.NullResponseAccepted };
                    }
                    else
                    {
                        jig.PromptOptions = new JigPromptPointOptions(Telrarex.Properties.Resources.SpecifyLeaderPosition) { UserInputControls = UserInputControls.NullResponseAccepted, Keywords = { "Undo", "LeaderAngle", "CRestAngle", "Convert" } };
                    }

                    res = editor.Drag(jig);
                    // Enter before any point is picked ends the command; the MLeader is never
                    // appended.
                    if (res.Status == PromptStatus.None && (jig.GetPointsCount() == 0))
                    {
                        return;
                    }
                    if (res.Status == PromptStatus.Keyword)
                    {
                        string kw = res.StringResult;
                        switch (kw)
                        {
                            case "LeaderAngle":
                                // AllowNone lets Enter keep the current angle step; only the
                                // keywords 15, 30, 45 and 90 can be returned.
                                PromptResult kwInput = editor.GetKeywords(new PromptKeywordOptions(
                                    Telrarex.Properties.Resources.SelectLeaderAngleStep15304590, "15 30 45 90") { AllowNone = true });
                                if (kwInput.Status == PromptStatus.OK)
                                {
                                    switch (kwInput.StringResult)
                                    {
                                        case "15":
                                            {
                                                jig.LeaderAngle = AngleConstraint.Degrees015;
                                                break;
                                            }
                                        case "30":
                                            {
                                                jig.LeaderAngle = AngleConstraint.Degrees030;
                                                break;
                                            }
                                        case "45":
                                            {
                                                jig.LeaderAngle = AngleConstraint.Degrees045;
                                                break;
                                            }
                                        case "60":
                                            {
                                                jig.LeaderAngle = AngleConstraint.Degrees060;
                                                break;
                                            }
                                        case "90":
                                            {
                                                jig.LeaderAngle = AngleConstraint.Degrees090;
                                                break;
                                            }
                                    }
                                }
                                break;
                            case "CRestAngle":
                                PromptResult kwrInput = editor.GetKeywords(new PromptKeywordOptions(
                                    Telrarex.Properties.Resources.SelectCrestDirectionHorizontalVertical, "Horizontal Vertical") { AllowNone = true });
                                if (kwrInput.Status == PromptStatus.OK)
                                {
                                    switch (kwrInput.StringResult)
                                    {
                                        case "Horizontal":
                                            {
                                                // Crest angle is in radians: 0 is horizontal and
                                                // PI/2 (90 degrees) is vertical.
                                                jig.CrestAngle = 0;
                                                break;
                                            }
                                        case "Vertical":
                                            {
                                                jig.CrestAngle = Math.PI / 2;
                                                break;
                                            }
                                    }
                                }
                                break;
                            case "Undo":
                                // The last snap reference is dropped only if UndoLeader actually
                                // removed a point, so the list stays aligned with the jig's
                                // points; an undo with nothing to remove leaves it untouched.
                                int pointsBeforeUndo = jig.GetPointsCount();
                                jig.UndoLeader();
                                if (jig.GetPointsCount() < pointsBeforeUndo && autoReferencePoints.Count > 0)
                                {
                                    autoReferencePoints.RemoveAt(autoReferencePoints.Count - 1);
                                }
                                break;
                            case "Convert":
                                // Hands off to the conversion command and leaves, abandoning the
                                // leader being drawn.
                                ConvertCrestedLeader();
                                return;
                        }
                    }
                    else if (res.Status == PromptStatus.None)
                    {
                        // Enter after at least one point finishes point entry.
                        if (!jig.PointsReady && jig.GetPointsCount() > 0)
                        {
                            jig.PointsReady = true;
                        }
                    }
                    else if (res.Status == PromptStatus.OK && !jig.PointsReady)
                    {
                        // The snap reference for this pick is stored before the point is
                        // committed, keeping index n of the list matched to point n.
                        autoReferencePoints.Add(SnapManager.PointRef);
                        jig.CommitLastLeader();
                    }
                    if (jig.PointsReady)
                    {
                        // Placement is finished either by a last pick or by Enter; both append the
                        // leader.
                        if (res.Status == PromptStatus.OK || res.Status == PromptStatus.None)
                        {
                            using (Transaction trans = db.TransactionManager.StartTransaction())
                            {
                                // CurrentSpaceId is model space or the active paper space layout.
                                BlockTableRecord ms = (BlockTableRecord)db.CurrentSpaceId.GetObject(OpenMode.ForWrite);
                                resId = ms.AppendEntity(ml);
                                trans.AddNewlyCreatedDBObject(ml, true);
                                // Association runs after AppendEntity because ml.ObjectId is only
                                // valid once the leader is in the database.
                                SnapManager.Associate(ml.ObjectId, autoReferencePoints.ToArray());
                                trans.Commit();
                            }
                            // A null id means nothing was appended, so the inner loop is left
                            // without opening the text editor.
                            if (resId.IsNull)
                            {
                                break;
                            }
                            // Opens text editing on the leader just committed.
                            LeaderEditTextInteractive(resId);
                        }
                    }
                }
                while ((!jig.PointsReady && (res.Status != PromptStatus.OK || res.Status != PromptStatus.None)) && res.Status != PromptStatus.Cancel);
            }
            while (res.Status != PromptStatus.Cancel && EditEntityStyle(activeDocument, resId, true) != PromptStatus.Cancel);
        }

        public static void ConvertCrestedLeader()
        {
            // Delegates directly to ConvertSDDCLeader.
            ConvertSDDCLeader();
        }

        /// <summary>
        /// Creates a dead-joint mark: joint type keyword, jig placement, then a dialog for the
        /// symbol fields and arrowhead; any cancel aborts the whole transaction.
        /// </summary>
        [CommandMethod("TELRAREX", "sibDeadJoint", "sibDeadJoint_id", CommandFlags.Modal)]
        public static void CreateDeadJoint()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor editor = doc.Editor;
            Database db = doc.Database;
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");

            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(DeadJoint)));
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            using (Transaction trans = tm.StartTransaction())
            {
                MLeader ml = new MLeader();
                ml.SetDatabaseDefaults();
                ml.Annotative = AnnotativeStates.True;
                DeadJoint dj = new DeadJoint(ml);

                // Prompt text is assembled from resource labels and closed with "]: "; the global
                // keywords passed below are what the switch compares against.
                string msg = Resources.DJ_SpecifyTypeOFWeldJoint +
                    Resources.DJ_GOST_5264_80 + "/" +
                    Resources.DJ_GOST_19249_73 + "/" +
                    Resources.DJ_STO_36554501_003_2006 + "/" +
                    Resources.DJ_ZigZag + "/" +
                    Resources.DJ_Type2 + "/" +
                    Resources.DJ_Type3 + "]: ";

                PromptKeywordOptions pko = new PromptKeywordOptions(msg, "Welding Soldering Gluing sTitching Overlap Corner")
                { AllowNone = true };

                PromptResult pr = editor.GetKeywords(pko);

                // Any other result, including Cancel or Enter with no keyword, aborts the
                // transaction and returns.
                switch (pr.StringResult)
                {
                    case "Welding": dj.JointType = DeadJointType.Welding; break;
                    case "Soldering": dj.JointType = DeadJointType.Soldering; break;
                    case "Gluing": dj.JointType = DeadJointType.Gluing; break;
                    case "sTitching": dj.JointType = DeadJointType.Stitching; break;
                    case "Overlap": dj.JointType = DeadJointType.BracketsOverlap; break;
                    case "Corner": dj.JointType = DeadJointType.BracketsCorner; break;
                    default: trans.Abort(); return;
                }
                // On the first use of a joint type, the entity's current fields are cloned into
                // the cache slot indexed by the type's integer value.
                _cachedWeldingFields[(int)dj.JointType] = _cachedWeldingFields[(int)dj.JointType] ?? (DeadJointSymbolFields)dj.DeadJointSymbolFields.Clone();
                // The entity receives a clone, so later edits to it do not change the cached copy.
                dj.DeadJointSymbolFields = (DeadJointSymbolFields)_cachedWeldingFields[(int)dj.JointType].Clone();
                // The arrowhead type is read from its cache slot for this joint type on every
                // call.
                dj.ArrowHeadType = _cachedArrowHeadType[(int)dj.JointType];

                if (ml.Annotative != AnnotativeStates.False)
                {
                    dj.OverallScale = GetOverallScale(db);
                }

                // Removes one vertex from leader 0 when it has more than two.
                if (ml.VerticesCount(0) > 2)
                {
                    ml.RemoveLastVertex(0);
                }

                DeadJointJig jig = new DeadJointJig(dj);
                // Any result other than OK from the jig aborts the transaction, discarding the
                // joint.
                PromptResult pres = jig.Construct(editor);
                if (pres.Status != PromptStatus.OK)
                {
                    trans.Abort();
                    return;
                }

                // The form gets a clone of the fields, so cancelling leaves the entity's values as
                // they were.
                DeadJointForm frm = new DeadJointForm((int)dj.JointType)
                {
                    DeadJointSymbolFields = (DeadJointSymbolFields)dj.DeadJointSymbolFields.Clone(),
                    ArrowHeadType = dj.ArrowHeadType,
                    JointType = dj.JointType
                };
                if (System.Windows.Forms.DialogResult.OK != Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frm))
                {
                    trans.Abort();
                    return;
                }
                // The cache is keyed by the form's joint type, since the user may change the type
                // in the dialog; the next call for that type starts from these values.
                _cachedWeldingFields[(int)frm.JointType] = (DeadJointSymbolFields)frm.DeadJointSymbolFields.Clone();
                _cachedArrowHeadType[(int)frm.JointType] = frm.ArrowHeadType;
                dj.DeadJointSymbolFields = frm.DeadJointSymbolFields;
                dj.ArrowHeadType = frm.ArrowHeadType;
                dj.JointType = frm.JointType;
                // End point is adjusted after type and fields are applied, then everything is
                // stored with SaveXProp.
                dj.AdjustEndPoint();
                dj.SaveXProp();

                trans.Commit();
            }
        }

        /// <summary>
        /// Edits an existing dead joint from the pickfirst selection; nothing happens if no objects
        /// are preselected.
        /// </summary>
        [CommandMethod("TELRAREX", "sibDeadJointEdit", "sibDeadJointEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void EditDeadJoint()
        {
            Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            PromptSelectionResult acSSPrompt = acEd.SelectImplied();
            if (acSSPrompt == null || acSSPrompt.Status != PromptStatus.OK)
                return;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in acSSPrompt.Value.GetObjectIds())
                {
                    try
                    {
                        // Opens for write, skipping erased objects but also opening objects on
                        // locked layers.
                        DBObject obj = trans.GetObject(id, OpenMode.ForWrite, false, true);
                        // GetWrapper gives null for entities that are not wrapped, and the next
                        // check sends those to the else branch.
                        EntityWrapper ew = EntityWrapper.GetWrapper(obj as Entity);
                        if (ew != null && ew is DeadJoint)
                        {
                            DeadJoint dj = ew as DeadJoint;
                            DeadJointForm frm = new DeadJointForm((int)dj.JointType)
                            {
                                DeadJointSymbolFields = (DeadJointSymbolFields)dj.DeadJointSymbolFields.Clone(),
                                ArrowHeadType = dj.ArrowHeadType,
                                JointType = dj.JointType
                            };
                            if (System.Windows.Forms.DialogResult.OK ==
                                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frm))
                            {
                                dj.DeadJointSymbolFields = frm.DeadJointSymbolFields;
                                dj.ArrowHeadType = frm.ArrowHeadType;
                                dj.JointType = frm.JointType;
                                dj.AdjustEndPoint();
                                dj.SaveXProp();
                            }
                            // Loop stops after the first dead joint, whether or not the dialog was
                            // accepted.
                            break;
                        }
                        else
                        {
                            // Each non-matching object met before a dead joint queues the
                            // PROPERTIES command instead.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_properties ", false, false, true);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // Commit keeps any changes made through the dialog.
                trans.Commit();
            }
        }

        /// <summary>
        /// Places dip keys on picked curves, repeating until a pick or a style edit is cancelled.
        /// </summary>
        [CommandMethod("TELRAREX", "sibDipMark", "sibDipMark_id", CommandFlags.Modal)]
        public static void CreateDipKey()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor edit = doc.Editor;
            Database db = doc.Database;
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(DipKey)));
            PromptEntityOptions peo = new PromptEntityOptions(Telrarex.Properties.Resources.SelectCurve)
            {
                AllowNone = false
            };
            peo.SetRejectMessage(Telrarex.Properties.Resources.EntityIsNotCurve);
            // With exact match false, any class derived from Curve is accepted.
            peo.AddAllowedClass(typeof(Curve), false);
            // Plane through the UCS origin whose normal is the cross product of the UCS X and Y
            // axes, i.e. the UCS Z direction.
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir.CrossProduct(db.Ucsydir));
            PromptEntityResult ent = edit.GetEntity(peo);
            // The snap reference is read right after the pick so it belongs to that pick.
            PointRef refpoint = SnapManager.PointRef;
            while (ent.Status == PromptStatus.OK)
            {
                ObjectId tableRecordId = ObjectId.Null;
                DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
                Point3d pickedPoint;
                Vector3d ptNormal;
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
                // OpenCloseTransaction is used only for reading the curve and is never committed.
                using (Transaction trans = new OpenCloseTransaction())
                {
                    DBObject obj = trans.GetObject(ent.ObjectId, OpenMode.ForRead);
                    if (obj == null || !(obj is Curve))
                    {
                        break;
                    }
                    // A curve not coplanar with the UCS plane prints a message and ends the
                    // command.
                    if (!(obj as Curve).GetPlane().IsCoplanarTo(plane))
                    {
                        edit.WriteMessage(Telrarex.Properties.Resources.EntityIsLocatedOnDifferentPlane);
                        break;
                    }
                    // Returns the direction vector used by the jig and, through the out parameter,
                    // the point on the curve near the pick.
                    ptNormal = DipKey.GetTangentLineAtPickedPoint(obj, ent.PickedPoint, out pickedPoint);
                }
                var jig = new DipKeyJig(db, plane, pickedPoint, ptNormal);

                PromptResult pres = edit.Drag(jig);
                if (pres.Status == PromptStatus.OK)
                {
                    // SaveXProp runs on the jig's entity before its MLeader is appended.
                    DipKey dk = jig.GetEntity();
                    MLeader ml = dk.BaseEntity;
                    dk.SaveXProp();
                    using (Transaction trans = tm.StartTransaction())
                    {
                        BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false);
                        tableRecordId = btr.AppendEntity(ml);
                        tm.AddNewlyCreatedDBObject(ml, true);
                        // Associated after AppendEntity, when the leader's ObjectId exists.
                        SnapManager.Associate(ml.ObjectId, refpoint);
                        trans.Commit();
                        // Queues a graphics update so the new key shows immediately.
                        db.TransactionManager.QueueForGraphicsFlush();
                    }
                }
                // Called even when the drag was not accepted, in which case tableRecordId is still
                // ObjectId.Null.
                if (EditEntityStyle(doc, tableRecordId, true) == PromptStatus.Cancel)
                {
                    break;
                }

                // A new pick and snap reference for the next pass; a non-OK pick ends the loop.
                ent = edit.GetEntity(peo);
                refpoint = SnapManager.PointRef;
            }
        }

        /// <summary>
        /// Turns an existing polyline into an end marker; no new entity is created.
        /// </summary>
        [CommandMethod("TELRAREX", "sibEndMarker", "sibEndMarker_id", CommandFlags.Modal)]
        public static void CreateEndMarker()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor edit = doc.Editor;
            Database db = doc.Database;
            ObjectId id = ObjectId.Null;
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(EndMarker)));
            // The overall scale is read before the transaction and applied to the marker below.
            double scale = GetOverallScale(db);
            // Leaving through the return inside the pick loop disposes the transaction without
            // Commit.
            Transaction trans = doc.TransactionManager.StartTransaction();
            using (trans)
            {
                PromptEntityOptions peo = new PromptEntityOptions(Telrarex.Properties.Resources.SelectPolylineOrLine);
                peo.AllowNone = false;
                Polyline pl = null;

                while (true)
                {
                    PromptEntityResult peres = edit.GetEntity(peo);
                    if (peres.Status != PromptStatus.OK) { return; }
                    // Non-polylines yield null, print a message and repeat the prompt; only a
                    // non-OK prompt result exits.
                    pl = peres.ObjectId.GetObject(OpenMode.ForWrite) as Polyline;
                    if (pl != null)
                        break;
                    doc.Editor.WriteMessage(
                          Telrarex.Properties.Resources.SelectedObjectIsNotPolyline
                         );
                }
                // The marker wraps the selected polyline itself.
                EndMarker em = new EndMarker(pl);
                em.OverallScale = scale;
                em.LoadDefaultsFromStyle();
                em.SaveXProp();

                id = pl.ObjectId;
                // The type dialog is shown only when that user option is set; otherwise the style
                // defaults stay.
                if (UserOptions.Instance.DialogOverForm)
                {
                    EndMarkersForm frm = new EndMarkersForm();
                    if (System.Windows.Forms.DialogResult.OK ==
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frm))
                    {
                        // Form side values are integers cast to EndMarkerType for the start and
                        // end of the polyline.
                        em.StartType = (EndMarkerType)frm.typeSideA;
                        em.EndType = (EndMarkerType)frm.typeSideB;
                        em.SaveXProp();
                    }
                }
                trans.Commit();
            }
            // Runs after commit with the polyline's id.
            EditEntityStyle(doc, id, false);
        }

        /// <summary>
        /// Edits an end marker from the pickfirst selection, the same way as the dead-joint edit
        /// command.
        /// </summary>
        [CommandMethod("TELRAREX", "sibEndMarkerEdit", "sibEndMarkerEdit_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void EditEndMarker()
        {
            Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acSSPrompt = acEd.SelectImplied();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (acSSPrompt == null || acSSPrompt.Status != PromptStatus.OK)
                return;

            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in acSSPrompt.Value.GetObjectIds())
                {
                    try
                    {
                        DBObject obj = trans.GetObject(id, OpenMode.ForWrite, false, true);
                        EntityWrapper ew = EntityWrapper.GetWrapper(obj as Entity);
                        if (ew != null && ew is EndMarker)
                        {
                            EndMarker em = ew as EndMarker;
                            EndMarkersForm frm = new EndMarkersForm();
                            frm.typeSideA = (int)em.StartType;
                            frm.typeSideB = (int)em.EndType;
                            // UpdateForm is called after both side types are set, before the
                            // dialog is shown.
                            frm.UpdateForm();
                            if (System.Windows.Forms.DialogResult.OK ==
                                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(frm))
                            {
                                em.StartType = (EndMarkerType)frm.typeSideA;
                                em.EndType = (EndMarkerType)frm.typeSideB;
                                em.SaveXProp();
                            }
                            // Stops at the first end marker whatever the dialog result.
                            break;
                        }
                        else
                        {
                            // Each non-matching object met before an end marker queues the
                            // PROPERTIES command instead.
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_properties ", false, false, true);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                // Commit keeps the new side types written by SaveXProp.
                trans.Commit();
            }
        }
    }
}
