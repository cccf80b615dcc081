/*
 * Three AutoCAD commands that place annotation objects in the current space of the active drawing,
 * converting picked UCS points to world coordinates. The hole-filling command loops over a keyword
 * prompt: option branches change local settings, then return to the mode stored in nextKey, and
 * each picked centre or selected circle is turned into, or back from, a HoleFilling. The
 * level-mark command is a state machine over LevelMarkCreationState: a base comes from a picked
 * point or an existing level mark, then LevelMarkJig is dragged in two steps per mark and the
 * result appended, repeating from that base. The plan command builds one annotative MLeader at a
 * picked point and wraps it in LevelMarkOnPlan. Paths that create an object pass its id to
 * EditEntityStyle.
 */
using System;
using Telrarex.Entities;
using Telrarex.Properties;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Data;
using System.Xml.Serialization;
using Telrarex;
using Telrarex.Styles;
using Telrarex.UI;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        /// <summary>
        /// Registered as sibHoleFilling. key selects which prompt runs on each pass. nextKey
        /// remembers whether the user was in centre-point or convert mode, so after an option
        /// prompt (Diameter, Type, Show, Offset) succeeds, control returns to that mode. The loop
        /// continues while status, set only by the Center and Convert prompts, is OK or Keyword; a
        /// picked point or circle keeps the same mode and prompts again.
        /// </summary>
        [CommandMethod("TELRAREX", "sibHoleFilling", "sibHoleFilling_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void CreateHoleFilling()
        {
            string prompt;
            string key = "Center";
            string nextKey = key;
            PromptStatus status = PromptStatus.OK;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            Plane plane = new Plane(doc.Database.Ucsorg, doc.Database.Ucsxdir, doc.Database.Ucsydir);
            // Despite its name, this holds half the entered diameter. The Diameter branch stores
            // value / 2 and the Center branch uses it directly as the circle radius, so the
            // default 5.0 is offered as 10 in the Diameter prompt.
            double diameter = 5.0;
            bool showScrew = false;
            double screwOffset = 0.5;
            // Top-left plus bottom-right quarters, which in the Type branch numbering is keyword
            // 11 (index 10).
            HoleFillingType type = HoleFillingType.BRQuarter | HoleFillingType.TLQuarter;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            // The layer for the default HoleFilling style is prepared once, before the first
            // prompt, so it is set up even if the command is cancelled straight away.
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(HoleFilling)));
            // Read once per run; every hole created or converted in this run gets this value as
            // its OverallScale.
            double scale = GetOverallScale(db);
            do
            {
                ObjectId id = ObjectId.Null;
                if (key == "Center")
                {
                    nextKey = "Center";
                    // The keyword names shown in the bracketed list must keep the same order as
                    // the global keywords passed below, because AutoCAD pairs local and global
                    // keywords by position. A chosen keyword comes back as its global name in
                    // StringResult, which becomes the next key.
                    prompt = Resources.HF_SpecifyCenterPointOfHoleOr + Resources.HF_Convert + "/" + Resources.HF_Diameter + "/" + Resources.HF_FillingType + "/" + Resources.HF_ShowScrew + "/" + Resources.HF_ScrewOffset + "]: ";
                    // AllowNone lets Enter return None, which fails the loop condition and ends
                    // the command.
                    PromptPointOptions pointOptions = new PromptPointOptions(prompt, "Convert Diameter Type Show Offset") { AllowNone = true };
                    PromptPointResult pointResult = ed.GetPoint(pointOptions);
                    status = pointResult.Status;
                    if (status == PromptStatus.OK)
                    {
                        Circle circle = new Circle();
                        circle.Center = pointResult.Value;
                        circle.Radius = diameter;
                        // GetPoint returns UCS coordinates, so the circle is built in the UCS
                        // frame and then moved to world coordinates through the plane made from
                        // the UCS origin and axes.
                        circle.TransformBy(Matrix3d.PlaneToWorld(plane));
                        // The wrapper is fully configured and SaveXProp is called before the
                        // circle is appended to the drawing.
                        HoleFilling hf = new HoleFilling(circle);
                        hf.Direction = new Point3d(1, 0, 0);
                        hf.ShowScrew = showScrew;
                        hf.ScrewOffset = screwOffset;
                        hf.FillingType = type;
                        hf.OverallScale = scale;
                        hf.LoadDefaultsFromStyle();
                        hf.SaveXProp();
                        using (Transaction tr = tm.StartTransaction())
                        {
                            // The circle goes into whichever space, model or paper, is current.
                            BlockTableRecord btr = (BlockTableRecord)tm.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            id = btr.AppendEntity(circle);
                            tm.AddNewlyCreatedDBObject(circle, true);
                            tr.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();
                        }

                        // Cancel from the style editor ends the command; any other result returns
                        // to the centre-point prompt.
                        if (EditEntityStyle(doc, id, true) == PromptStatus.Cancel)
                            return;
                    }
                    else
                    {
                        // On Keyword, StringResult holds the global keyword name, which selects
                        // the next branch. On Cancel or None the loop condition ends the command.
                        key = pointResult.StringResult;
                    }
                }
                else if (key == "Convert")
                {
                    nextKey = "Convert";
                    prompt = Resources.HF_SelectCircleOrHoleOr + Resources.HF_CenterPoint + "/" + Resources.HF_Diameter + "/" + Resources.HF_FillingType + "/" + Resources.HF_ShowScrew + "/" + Resources.HF_ScrewOffset + "]: ";
                    PromptEntityOptions entityOptions = new PromptEntityOptions(prompt, "Center Diameter Type Show Offset");
                    entityOptions.AllowNone = false;
                    entityOptions.SetRejectMessage(Resources.HF_EntityIsNotACircleOrAHole);
                    // The second argument requests an exact type match, so only Circle objects are
                    // accepted, not types derived from it.
                    entityOptions.AddAllowedClass(typeof(Circle), true);
                    PromptEntityResult startResult = ed.GetEntity(entityOptions);
                    status = startResult.Status;
                    if (status == PromptStatus.OK)
                    {
                        using (Transaction tr = tm.StartTransaction())
                        {
                            Circle circle = startResult.ObjectId.GetObject(OpenMode.ForWrite) as Circle;
                            if (circle != null)
                            {
                                // XData under the application name decides the direction: a plain
                                // circle becomes a hole filling, and a circle that already carries
                                // it is turned back.
                                ResultBuffer rb = circle.GetXDataForApplication(TelrarexApp.AppName);
                                if (rb == null)
                                {
                                    HoleFilling hf = new HoleFilling(circle);
                                    hf.ShowScrew = showScrew;
                                    hf.ScrewOffset = screwOffset;
                                    hf.FillingType = type;
                                    // The drawn circle size includes the overall scale, so it is
                                    // divided out before storing. Example: a circle of diameter 20
                                    // with scale 2 stores Diameter 10 and OverallScale 2.
                                    hf.Diameter = hf.Diameter / scale;
                                    hf.OverallScale = scale;
                                    hf.SaveXProp();
                                }
                                else
                                {
                                    HoleFilling hf = new HoleFilling(circle);
                                    // Reverses the division above using the scale saved with the
                                    // hole, not the current one. Example: Diameter 10 at
                                    // OverallScale 2 becomes 20.
                                    hf.Diameter = hf.Diameter * hf.OverallScale;
                                    // The circle's XData is replaced by a buffer holding only the
                                    // registered application name, with no values after it.
                                    rb = new ResultBuffer();
                                    rb.Add(new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName), TelrarexApp.RegAppName(db)));
                                    circle.XData = rb;
                                }
                            }
                            // Committed in both branches; the convert prompt then repeats with the
                            // same settings.
                            tr.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();
                        }
                    }
                    else
                    {
                        // A Keyword result switches mode or opens an option prompt. Cancel ends
                        // the loop. AllowNone is false, so an empty response is not taken as None
                        // here.
                        key = startResult.StringResult;
                    }
                }
                else if (key == "Diameter")
                {
                    // This branch and the three option branches after it never update status, so
                    // the loop runs on the Keyword status that led here. If this prompt does not
                    // return OK, key stays Diameter and the same prompt is asked again. The prompt
                    // shows and takes full diameters, and only positive values are accepted.
                    prompt = Resources.HF_SpecifyHoleDiameter;
                    PromptDoubleOptions doubleOptions = new PromptDoubleOptions(prompt);
                    doubleOptions.DefaultValue = diameter * 2.0;
                    doubleOptions.UseDefaultValue = true;
                    doubleOptions.AllowNegative = false;
                    doubleOptions.AllowZero = false;
                    doubleOptions.AllowNone = false;
                    PromptDoubleResult doubleResult = ed.GetDouble(doubleOptions);
                    if (doubleResult.Status == PromptStatus.OK)
                    {
                        // Stored halved for use as a radius. Example: entering 12 sets diameter to
                        // 6, which the next hole uses as its radius.
                        diameter = doubleResult.Value / 2.0;
                        key = nextKey;
                    }
                }
                else if (key == "Type")
                {
                    prompt = Resources.E_HoleFillingType;
                    // Each ';'-separated entry of the resource string becomes one option, numbered
                    // from 1. The numbers themselves are the keywords, so StringResult parses as
                    // an integer.
                    string[] keys = prompt.Split(new char[] { ';' });
                    int i = 1;
                    string keysinfo = "";
                    prompt = Resources.HF_SpecifyFillingType;
                    foreach (string str in keys)
                    {
                        if (i > 1)
                        {
                            prompt += "/";
                            keysinfo += " ";
                        }
                        // Builds "n=name" pairs joined by "/", while keysinfo collects the bare
                        // numbers, separated by spaces, as the global keyword list.
                        prompt += i.ToString() + "=" + str.ToLower();
                        keysinfo += i.ToString();
                        i++;
                    }
                    prompt += "]?: ";
                    PromptKeywordOptions keyOptions = new PromptKeywordOptions(prompt, keysinfo);
                    PromptResult keyResult = ed.GetKeywords(keyOptions);
                    if (keyResult.Status == PromptStatus.OK)
                    {
                        // The 1-based keyword becomes a 0-based index, and the four switches below
                        // each OR in one quarter. Index 0 leaves None, 1 to 4 are the single
                        // quarters TL, TR, BL, BR, 5 to 10 are pairs, and 11 to 15 combine three
                        // or four. Example: keyword 6 gives index 5, which is TLQuarter |
                        // TRQuarter. Any index past 15 yields None.
                        i = int.Parse(keyResult.StringResult) - 1;
                        type = HoleFillingType.None;
                        // Indexes whose set includes the top-left quarter.
                        switch (i)
                        {
                            case 1:
                            case 5:
                            case 7:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 15:
                                type |= HoleFillingType.TLQuarter;
                                break;
                        }
                        // Indexes whose set includes the top-right quarter. Together with the
                        // switch above, index 9 pairs TR with BL and index 10 pairs TL with BR.
                        switch (i)
                        {
                            case 2:
                            case 5:
                            case 8:
                            case 9:
                            case 11:
                            case 12:
                            case 14:
                            case 15:
                                type |= HoleFillingType.TRQuarter;
                                break;
                        }
                        // Indexes whose set includes the bottom-left quarter.
                        switch (i)
                        {
                            case 3:
                            case 6:
                            case 7:
                            case 9:
                            case 11:
                            case 13:
                            case 14:
                            case 15:
                                type |= HoleFillingType.BLQuarter;
                                break;
                        }
                        // Indexes whose set includes the bottom-right quarter. Index 15 is the
                        // only one present in all four lists, giving every quarter.
                        switch (i)
                        {
                            case 4:
                            case 6:
                            case 8:
                            case 10:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                                type |= HoleFillingType.BRQuarter;
                                break;
                        }
                        key = nextKey;
                    }
                }
                else if (key == "Show")
                {
                    prompt = Resources.HF_SpecifyShowScrew + Resources.Yes + "/" + Resources.No + "]?: ";
                    PromptKeywordOptions keyOptions = new PromptKeywordOptions(prompt, "Yes No");
                    PromptResult keyResult = ed.GetKeywords(keyOptions);
                    if (keyResult.Status == PromptStatus.OK)
                    {
                        // Only the global keyword Yes turns screws on; No sets it off.
                        showScrew = keyResult.StringResult.Equals("Yes");
                        key = nextKey;
                    }
                }
                else if (key == "Offset")
                {
                    prompt = Resources.HF_SpecifyScrewOffset;
                    PromptDoubleOptions doubleOptions = new PromptDoubleOptions(prompt);
                    // Pressing Enter keeps the current offset because it is the default. Zero and
                    // negative offsets are refused.
                    doubleOptions.DefaultValue = screwOffset;
                    doubleOptions.UseDefaultValue = true;
                    doubleOptions.AllowNegative = false;
                    doubleOptions.AllowZero = false;
                    doubleOptions.AllowNone = false;
                    PromptDoubleResult doubleResult = ed.GetDouble(doubleOptions);
                    if (doubleResult.Status == PromptStatus.OK)
                    {
                        screwOffset = doubleResult.Value;
                        key = nextKey;
                    }
                }
            } while (status == PromptStatus.OK || status == PromptStatus.Keyword);
        }

        /// <summary>
        /// Registered as sibLevelMark. EnteringBasePoint picks a fresh point,
        /// SelectingBaseLevelMark takes the base from an existing level mark, and
        /// CreatingWithBaseSelected keeps creating marks from the remembered basePoint and
        /// baseMeasurementScale. newState records the state to fall back to when a drag in the
        /// repeating state is not OK. Each pass that leaves the switch ends with EditEntityStyle,
        /// and a Cancel from it ends the command.
        /// </summary>
        [CommandMethod("TELRAREX", "sibLevelMark", "sibLevelMark_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void CreateLevelMark()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            double overallScale = GetOverallScale(db);
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);
            LevelMarkCreationState state = LevelMarkCreationState.EnteringBasePoint;
            LevelMarkCreationState newState = LevelMarkCreationState.EnteringBasePoint;
            double measurementScale = 0.001; // масштаб измерений - коэффициент пересчета (умножение) координат точек и длин из внутренних единиц чертежа в метры
            Point3d basePoint;
            double baseMeasurementScale;
            PromptResult jigStatus = null;
            // Only centimetre and metre drawings change the factor. Every other INSUNITS value
            // keeps 0.001.
            switch (db.Insunits)
            {
                case UnitsValue.Centimeters: // чертеж в сантиметрах
                    measurementScale = 1.0 / 100.0;
                    break;
                case UnitsValue.Meters: // чертеж в метрах
                    measurementScale = 1.0;
                    break;
            }
            // Placeholders until a base is picked or read. CreatingWithBaseSelected is entered
            // only after both have been set from a real base.
            basePoint = new Point3d(0, 0, 0);
            baseMeasurementScale = 1;
            while (true)
            {
                ObjectId levelMarkId = ObjectId.Null;
                // A drag cancelled in CreatingWithBaseSelected skips the style edit through
                // continue, so this check is where that cancel ends the command. Other non-OK
                // drags there fall back to newState instead.
                if (jigStatus != null && jigStatus.Status == PromptStatus.Cancel)
                    break;
                switch (state)
                {
                    case LevelMarkCreationState.EnteringBasePoint:
                        PromptPointOptions pointOptions = new PromptPointOptions(Resources.EnterBasePoint) { AllowNone = true };
                        PromptPointResult pointResult = ed.GetPoint(pointOptions);      // получить точку первой вершины
                        // Read right after the prompt; below it is used only for its ViewportId.
                        PointRef pointRef = SnapManager.PointRef;
                        // Text styles and the LevelMark layer are set up only once the user has
                        // given a point or keyword. Cancel or an empty response ends the command
                        // here.
                        if (pointResult.Status != PromptStatus.Cancel && pointResult.Status != PromptStatus.None)
                        {
                            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
                            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(LevelMark)));
                        }
                        else
                            return;
                        if (pointResult.Status == PromptStatus.OK)
                        {
                            // The UCS X and Y are mapped onto the UCS plane in world coordinates;
                            // the picked Z is dropped.
                            Point3d origPoint = new Point3d(plane, new Point2d(pointResult.Value.X, pointResult.Value.Y));
                            double pointMeasurementScale = measurementScale;
                            #region special - align in paper space
                            using (OpenCloseTransaction tr = new OpenCloseTransaction())
                            {
                                // Any exception in this block is swallowed, leaving
                                // pointMeasurementScale as computed so far.
                                try
                                {
                                    BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                                    // When picking in paper space through a viewport, the factor
                                    // is divided by that viewport's custom scale. Example: a
                                    // millimetre drawing seen at CustomScale 0.01 gives 0.001 /
                                    // 0.01 = 0.1.
                                    if (db.CurrentSpaceId == bt[BlockTableRecord.PaperSpace] && pointRef != null)
                                    {
                                        if (pointRef.ViewportId != ObjectId.Null)
                                        {
                                            Viewport vp = tr.GetObject(pointRef.ViewportId, OpenMode.ForRead) as Viewport;
                                            pointMeasurementScale /= vp.CustomScale;
                                        }
                                    }
                                    if (pointResult.Status == PromptStatus.Cancel)
                                        return;
                                }
                                catch (System.Exception)
                                { }
                                tr.Commit();
                            }
                            #endregion
                            // создание произвольной отметки уровня
                            LevelMarkJig jig = new LevelMarkJig(plane, origPoint, pointMeasurementScale, overallScale, 3);
                            // The same jig is dragged twice, at Step 0 and then Step 1. Any result
                            // other than OK on either drag ends the command without adding the
                            // entity.
                            jig.Step = 0;
                            jigStatus = ed.Drag(jig);
                            if (jigStatus.Status != PromptStatus.OK || jigStatus.Status == PromptStatus.Cancel)
                                return;
                            // источник
                            jig.Step = 1;
                            jigStatus = ed.Drag(jig);
                            if (jigStatus.Status != PromptStatus.OK || jigStatus.Status == PromptStatus.Cancel)
                                return;
                            // присоединение в чертеж
                            Entity e = jig.BaseEntity;
                            // The level-mark wrapper is built around the jig's entity, and
                            // SaveXProp runs before the entity is appended to the current space.
                            LevelMark levelMark = jig.GetLevelMark(e);
                            levelMark.SaveXProp();
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                levelMarkId = btr.AppendEntity(e);
                                tr.AddNewlyCreatedDBObject(e, true);
                                tr.Commit();
                                db.TransactionManager.QueueForGraphicsFlush();
                            }

                            // The new mark's point and factor become the base for the following
                            // marks. newState remembers EnteringBasePoint as the fallback state.
                            basePoint = origPoint;
                            baseMeasurementScale = pointMeasurementScale;
                            newState = state;
                            state = LevelMarkCreationState.CreatingWithBaseSelected;
                        }
                        else if (pointResult.Status == PromptStatus.Keyword)
                        {
                            // A keyword switches to picking an existing level mark, and continue
                            // skips the style edit for this pass.
                            state = LevelMarkCreationState.SelectingBaseLevelMark;
                            continue;
                        }
                        else if (pointResult.Status == PromptStatus.None)
                        {
                            return;
                        }
                        break;
                    case LevelMarkCreationState.SelectingBaseLevelMark:
                        // Enter is the only keyword and leads back to point entry. Only MLeader
                        // objects, matched by exact type, can be picked.
                        PromptEntityOptions entityOptions = new PromptEntityOptions(Resources.SelectLevelMarkOrEnterBasePoint, "Enter");
                        entityOptions.AllowNone = false;
                        entityOptions.SetRejectMessage(Resources.EntityIsNotLevelMark);
                        entityOptions.AddAllowedClass(typeof(MLeader), true);
                        PromptEntityResult entityResult = ed.GetEntity(entityOptions);  // получить выбранный объект
                        if (entityResult.Status != PromptStatus.Cancel)
                        {
                            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
                            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(LevelMark)));
                        }
                        else
                            return;
                        if (entityResult.Status == PromptStatus.OK)
                        {
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                MLeader arrow = entityResult.ObjectId.GetObject(OpenMode.ForRead) as MLeader;
                                // Only leaders that carry XData under the application name are
                                // examined. Without it, the pass ends with nothing created.
                                ResultBuffer rb = arrow.GetXDataForApplication(TelrarexApp.AppName);
                                if (rb != null)
                                {
                                    try
                                    {
                                        var rbEnu = rb.GetEnumerator();
                                        // The second XData value, after the registered application
                                        // name, must be the string LevelMark. A buffer shorter
                                        // than two values throws and is caught below, like any
                                        // other leader that is not a level mark.
                                        if (!rbEnu.MoveNext() || !rbEnu.MoveNext()) // next-ed by SibEntityType
                                            throw new System.Exception();
                                        string entType = rbEnu.Current.Value as string;
                                        if (entType != "LevelMark") // not a telrarex level mark
                                        {
                                            ed.WriteMessage(Resources.EntityIsNotLevelMark);
                                            // continue disposes the transaction without committing
                                            // and asks for a level mark again, skipping the style
                                            // edit.
                                            continue;
                                        }
                                        LevelMark lm = new LevelMark(arrow);
                                        // Base point and measurement factor come from the selected
                                        // mark, so new marks measure from it.
                                        basePoint = lm.BasePoint;
                                        baseMeasurementScale = lm.MeasurementScale;

                                        // создание произвольной отметки уровня
                                        LevelMarkJig jig = new LevelMarkJig(plane, basePoint, baseMeasurementScale, overallScale, 3);
                                        jig.Step = 0;
                                        jigStatus = ed.Drag(jig);
                                        // A non-OK drag returns from the command, and the
                                        // transaction is disposed uncommitted.
                                        if (jigStatus.Status != PromptStatus.OK)
                                            return;
                                        // источник
                                        jig.Step = 1;
                                        jigStatus = ed.Drag(jig);
                                        if (jigStatus.Status != PromptStatus.OK)
                                            return;
                                        // присоединение в чертеж
                                        Entity e = jig.BaseEntity;
                                        LevelMark levelMark = jig.GetLevelMark(e);
                                        // Here the entity is appended first and SaveXProp runs
                                        // after, inside the transaction opened to read the
                                        // selected leader.
                                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                                        levelMarkId = btr.AppendEntity(e);
                                        tr.AddNewlyCreatedDBObject(e, true);
                                        levelMark.SaveXProp();
                                        tr.Commit();
                                        db.TransactionManager.QueueForGraphicsFlush();
                                        // newState keeps SelectingBaseLevelMark, so a later non-OK
                                        // drag returns to picking a base mark.
                                        newState = state;
                                        state = LevelMarkCreationState.CreatingWithBaseSelected;
                                    }
                                    catch { } // not a telrarex level mark
                                }
                            }
                        }
                        else if (entityResult.Status == PromptStatus.Keyword)
                        {
                            // The Enter keyword returns to point entry without a style edit.
                            state = LevelMarkCreationState.EnteringBasePoint;
                            continue;
                        }
                        else if (entityResult.Status == PromptStatus.None)
                        {
                            return;
                        }
                        break;
                    case LevelMarkCreationState.CreatingWithBaseSelected:
                        // The transaction opens before dragging. A non-OK drag leaves through
                        // continue, and the transaction is disposed uncommitted.
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            // создание произвольной отметки уровня
                            LevelMarkJig jig = new LevelMarkJig(plane, basePoint, baseMeasurementScale, overallScale, 3);
                            jig.Step = 0;
                            jigStatus = ed.Drag(jig);
                            if (jigStatus.Status != PromptStatus.OK)
                            {
                                // Falls back to the state that set the base. If the drag was
                                // cancelled, the check at the top of the loop ends the command
                                // before that state runs.
                                state = newState;
                                continue;
                            }
                            // источник
                            jig.Step = 1;
                            jigStatus = ed.Drag(jig);
                            if (jigStatus.Status != PromptStatus.OK)
                            {
                                state = newState;
                                continue;
                            }
                            // присоединение в чертеж
                            Entity e = jig.BaseEntity;
                            LevelMark levelMark = jig.GetLevelMark(e);
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            levelMarkId = btr.AppendEntity(e);
                            tr.AddNewlyCreatedDBObject(e, true);
                            levelMark.SaveXProp();
                            tr.Commit();
                            db.TransactionManager.QueueForGraphicsFlush();

                            if (jigStatus.Status == PromptStatus.Cancel)
                                return;
                        }
                        break;
                }

                // Runs after every pass that reaches the end of the switch, including passes where
                // levelMarkId is still Null because nothing was created.
                if (EditEntityStyle(doc, levelMarkId, true) == PromptStatus.Cancel)
                    break;
            }
        }

        /// <summary>
        /// Registered as sibLevelMarkOnPlan. Creates a single mark per run. Any result other than a
        /// picked point ends the command before styles and layer are prepared.
        /// </summary>
        [CommandMethod("TELRAREX", "sibLevelMarkOnPlan", "sibLevelMarkOnPlan_id", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public static void CreateLevelMarkOnPlan()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            ObjectId id = ObjectId.Null;
            double overallScale = GetOverallScale(db);
            Plane plane = new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir);
            PromptPointOptions pointOptions = new PromptPointOptions(Resources.EnterInsertionPoint);
            pointOptions.AllowNone = true;
            PromptPointResult pointResult = ed.GetPoint(pointOptions); // точка вставки
            if (pointResult.Status != PromptStatus.OK) return;
            DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
            EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(LevelMarkOnPlan)));
            // The leader is configured entirely in memory before it is added: annotative MText
            // content starting as 0.000, horizontal attachment with no dogleg or landing, text
            // attached bottom-of-top for both left and right leaders, and laid in the UCS plane.
            MLeader mLeader = new MLeader();
            mLeader.SetDatabaseDefaults(db);
            mLeader.Annotative = AnnotativeStates.True;
            mLeader.ContentType = ContentType.MTextContent;
            using (MText mt = new MText())
            {
                mt.SetDatabaseDefaults();
                mt.Contents = "0.000";
                mLeader.MText = mt;
            }
            mLeader.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
            mLeader.EnableDogleg = false;
            mLeader.EnableLanding = false;
            mLeader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTop, LeaderDirectionType.LeftLeader);
            mLeader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomOfTop, LeaderDirectionType.RightLeader);
            mLeader.SetPlane(plane);
            LevelMarkOnPlan levelMark = new LevelMarkOnPlan(mLeader);
            // The picked UCS X and Y are mapped onto the UCS plane in world coordinates; the
            // picked Z is dropped.
            levelMark.ContentsPosition = new Point3d(plane, new Point2d(pointResult.Value.X, pointResult.Value.Y));
            levelMark.OverallScale = overallScale;
            Transaction tr = doc.TransactionManager.StartTransaction();
            using (tr)
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                id = btr.AppendEntity(mLeader);
                tr.AddNewlyCreatedDBObject(mLeader, true);
                // Style defaults are loaded after the leader is in the database and before
                // SaveXProp, inside the same transaction.
                levelMark.LoadDefaultsFromStyle();
                levelMark.SaveXProp();
                tr.Commit();
            }
            // The style editor's result is not checked; the command ends either way.
            EditEntityStyle(doc, id, false);
        }
    }
}
