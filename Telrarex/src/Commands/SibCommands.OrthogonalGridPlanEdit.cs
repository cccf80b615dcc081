/*
 * Edits one axis of an orthogonal grid plan that is stored as a block reference carrying this
 * application's xdata. EditOGPAxis first reads the pre-selected block in a read-only transaction
 * to get the axis counts and a GPCache of limits. It then prompts in a fixed order: axis
 * direction, Start or End, axis index, and one of nine edit options. Each option opens the block
 * for write in its own transaction, rebuilds an OrthogonalGridPlan from it, changes the axis data,
 * maps that data back onto the block and saves it with SaveXProp before committing.
 * EditCommandBreakException ends the command quietly at any step, and the finally block restores
 * the original pick set; AskYesNo and ChooseAxis serve the naming, suffix and marker options,
 * while PromptOGPValues collects axis counts and steps.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using static Telrarex.Entities.GridPlan;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Telrarex.Commands
{
    public partial class SibCommands
    {
        [Autodesk.AutoCAD.Runtime.CommandMethod("TELRAREX", "sibOGPEdit", "sibOGPEdit_id", Autodesk.AutoCAD.Runtime.CommandFlags.Modal | Autodesk.AutoCAD.Runtime.CommandFlags.UsePickSet)]
        public static void EditOGPAxis()
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Database database = mdiActiveDocument.Database;
            // The command uses the pick-first set, so the grid must be selected before the command
            // starts; with nothing pre-selected SelectImplied does not return OK and the method
            // returns before any prompt.
            PromptSelectionResult selection = editor.SelectImplied();
            if (selection.Status != PromptStatus.OK)
            {
                return;
            }
            try
            {
                // The first selected object is read before the count check; if more than one
                // object is selected the command stops after a message, so only a single grid is
                // ever edited.
                ObjectId item = selection.Value[0].ObjectId;
                if (selection.Value.Count > 1)
                {
                    editor.WriteMessage(Properties.Resources.OGPSelectOneEntity);
                    throw new EditCommandBreakException();
                }
                // The cache and the two counts are filled from a read-only snapshot inside the
                // first transaction and used after it closes, to validate the axis index and to
                // read marker counts and limits.
                Telrarex.Entities.GridPlan.GPCache cache = null;
                int hAxisCount = 0;
                int vAxisCount = 0;
                // An open-close transaction is enough here because the block is only read; every
                // edit below opens its own regular transaction and reopens the block for write.
                using (Transaction transaction = mdiActiveDocument.TransactionManager.StartOpenCloseTransaction())
                {
                    // If the selected object is not a block reference, entity is null and the
                    // command ends below. Only EditCommandBreakException is caught here.
                    BlockReference entity = transaction.GetObject(item, OpenMode.ForRead) as BlockReference;
                    // GetXDataForApplication returns null when the object has no xdata for this
                    // application, so a plain block reference without the grid's xdata is rejected
                    // with the same message as a non-block object.
                    ResultBuffer xDataForApplication = (entity == null) ? null : entity.GetXDataForApplication(TelrarexApp.AppName);
                    if (xDataForApplication == null)
                    {
                        editor.WriteMessage(Properties.Resources.OGPSelect);
                        throw new EditCommandBreakException();
                    }
                    Telrarex.Entities.OrthogonalGridPlan plan = new Telrarex.Entities.OrthogonalGridPlan(entity);
                    cache = new Telrarex.Entities.GridPlan.GPCache(plan);
                    hAxisCount = plan.Data.GetAxisCount(AxisOrientation.Horizontal);
                    vAxisCount = plan.Data.GetAxisCount(AxisOrientation.Vertical);
                    transaction.Commit();
                }
                // Keyword answers come back as the keyword name, so the check below needs only the
                // first letter: "Horizontalaxisedit" selects horizontal axes and anything else
                // selects vertical ones.
                PromptKeywordOptions PromptKeywordOptions = new PromptKeywordOptions(Properties.Resources.OGPEnterOption, "Horizontalaxisedit Verticalaxisedit");
                PromptResult result = editor.GetKeywords(PromptKeywordOptions);
                if (result.Status != PromptStatus.OK)
                {
                    throw new EditCommandBreakException();
                }
                AxisOrientation orient;
                if (result.StringResult.StartsWith("H"))
                {
                    orient = AxisOrientation.Horizontal;
                }
                else
                {
                    orient = AxisOrientation.Vertical;
                }
                // result is overwritten with the Start or End answer; options 03 and 04 later test
                // result.StringResult for "S" to pick which end of the axis their
                // orientation-marker offset applies to.
                PromptKeywordOptions = new PromptKeywordOptions(Properties.Resources.PGPEnterTip, "Start End");
                result = editor.GetKeywords(PromptKeywordOptions);
                if (result.Status != PromptStatus.OK)
                {
                    throw new EditCommandBreakException();
                }
                int num = 0;
                PromptIntegerOptions options = new PromptIntegerOptions(Properties.Resources.OGPAxisNumber);
                PromptIntegerResult result2 = editor.GetInteger(options);
                if (result2.Status != PromptStatus.OK)
                {
                    throw new EditCommandBreakException();
                }
                num = result2.Value;
                // The index is zero-based and is checked against the snapshot count for the chosen
                // direction; with 5 horizontal axes only 0 to 4 pass, and a negative or larger
                // number ends the command without a message.
                if ((num < 0) || (num >= ((orient == AxisOrientation.Horizontal) ? hAxisCount : vAxisCount)))
                {
                    throw new EditCommandBreakException();
                }
                // The marker count of the chosen axis is read from the cache before any edit;
                // options 07, 08 and 09 pass it to ChooseAxis to decide whether a marker must be
                // picked.
                int markersCount = cache.GetMarkersCount(orient, num);
                string axisNextValue = Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue;
                Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue = axisNextValue;
                // Options 01 to 09 are handled by the separate if blocks below, and only the block
                // whose code equals the answer runs. On cancel the drawing is regenerated before
                // the command ends.
                PromptKeywordOptions = new PromptKeywordOptions(Properties.Resources.GPEnterAxisOption, "01 02 03 04 05 06 07 08 09");
                PromptResult result3 = editor.GetKeywords(PromptKeywordOptions);
                if (result3.Status != PromptStatus.OK)
                {
                    editor.Regen();
                    throw new EditCommandBreakException();
                }
                // Option 01 sets the distance from the previous axis to the chosen one and moves
                // every later axis by the same amount.
                if (result3.StringResult == "01")
                {
                    PromptDoubleResult result5;
                    PromptDoubleOptions options4 = new PromptDoubleOptions(Properties.Resources.OGPEnterDistance)
                    {
                        AllowNegative = false,
                        AllowZero = false,
                        AllowNone = false
                    };
                    // The loop repeats until the user enters a value no smaller than
                    // cache.MinAxisStep or cancels; zero, negative and empty input are already
                    // refused by the prompt options.
                    while (true)
                    {
                        result5 = editor.GetDouble(options4);
                        if (result5.Status != PromptStatus.OK)
                        {
                            throw new EditCommandBreakException();
                        }
                        if (!(result5.Value < cache.MinAxisStep))
                        {
                            break;
                        }
                        editor.WriteMessage(string.Format(Properties.Resources.OGPMinAxisStep, cache.MinAxisStep));
                    }
                    using (Transaction transaction2 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference2 = (BlockReference)transaction2.GetObject(item, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan2 = new Telrarex.Entities.OrthogonalGridPlan(reference2);
                        // The distance is measured from axis num - 1, so axis 0 has nothing to
                        // measure from: for num 0 no position changes, but the block is still
                        // remapped and saved.
                        if ((plan2.Data.GetAxisCount(orient) > 0) && (num > 0))
                        {
                            AxisProps props = plan2.Data.GetAxis(orient, num - 1);
                            AxisProps props2 = plan2.Data.GetAxis(orient, num);
                            // num3 is how far the chosen axis moves, and adding it to every later
                            // axis keeps their spacings. Example: positions 0, 6000, 12000 with
                            // num 1 and distance 4500 give num3 = 4500 - 6000 = -1500, so axis 1
                            // moves to 4500 and axis 2 to 10500.
                            double num3 = result5.Value - (props2.Position - props.Position);
                            props2.Position = props.Position + result5.Value;
                            plan2.Data.SetAxis(orient, num, props2);
                            for (int i = num + 1; i < plan2.Data.GetAxisCount(orient); i++)
                            {
                                AxisProps props3 = plan2.Data.GetAxis(orient, i);
                                props3.Position += num3;
                                plan2.Data.SetAxis(orient, i, props3);
                            }
                        }
                        cache = new Telrarex.Entities.GridPlan.GPCache(plan2);
                        // The edited axis data is applied to the block reference at the plan's
                        // overall scale and then stored by SaveXProp; every option performs these
                        // two steps before Commit.
                        plan2.Data.MapToBlock(reference2, plan2.OverallScale);
                        plan2.SaveXProp();
                        transaction2.Commit();
                    }
                }
                // Option 02 changes how many markers the chosen axis carries.
                if (result3.StringResult == "02")
                {
                    // The prompt limits the count to 1 through 3, so the ushort cast below cannot
                    // lose anything.
                    PromptIntegerOptions options5 = new PromptIntegerOptions(Properties.Resources.OGPInputNumberOfMarkers)
                    {
                        LowerLimit = 1,
                        UpperLimit = 3
                    };
                    PromptIntegerResult result6 = editor.GetInteger(options5);
                    if (result6.Status != PromptStatus.OK)
                    {
                        throw new EditCommandBreakException();
                    }
                    using (Transaction transaction3 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference3 = (BlockReference)transaction3.GetObject(item, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan3 = new Telrarex.Entities.OrthogonalGridPlan(reference3);
                        AxisProps data = plan3.Data.GetAxis(orient, num);
                        data.NumberOfMarkers = (ushort) result6.Value;
                        plan3.Data.SetAxis(orient, num, data);
                        cache = new Telrarex.Entities.GridPlan.GPCache(plan3);
                        plan3.Data.MapToBlock(reference3, plan3.OverallScale);
                        plan3.SaveXProp();
                        transaction3.Commit();
                    }
                }
                // Option 03 gives the chosen end of the axis an orientation-marker offset.
                if (result3.StringResult == "03")
                {
                    using (Transaction transaction4 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference4 = (BlockReference)transaction4.GetObject(item, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan4 = new Telrarex.Entities.OrthogonalGridPlan(reference4);
                        AxisProps props5 = plan4.Data.GetAxis(orient, num);
                        // The end follows the Start/End answer: Start sets the first offset and
                        // End sets the second. An offset that is already non-zero is kept, and a
                        // zero offset is set to the cache's MinOrientationMarkerOffset.
                        if (result.StringResult.StartsWith("S"))
                        {
                            if (props5.OrientationMarkerOffsetFirst == 0.0)
                            {
                                props5.OrientationMarkerOffsetFirst = cache.MinOrientationMarkerOffset;
                            }
                        }
                        else if (props5.OrientationMarkerOffsetSecond == 0.0)
                        {
                            props5.OrientationMarkerOffsetSecond = cache.MinOrientationMarkerOffset;
                        }
                        plan4.Data.SetAxis(orient, num, props5);
                        plan4.Data.MapToBlock(reference4, plan4.OverallScale);
                        plan4.SaveXProp();
                        transaction4.Commit();
                    }
                }
                // Option 04 sets the offset of the chosen end back to 0.0, which is the value
                // option 03 treats as unset.
                if (result3.StringResult == "04")
                {
                    using (Transaction transaction5 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference5 = (BlockReference)transaction5.GetObject(item, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan5 = new Telrarex.Entities.OrthogonalGridPlan(reference5);
                        AxisProps props8 = plan5.Data.GetAxis(orient, num);
                        if (result.StringResult.StartsWith("S"))
                        {
                            props8.OrientationMarkerOffsetFirst = 0.0;
                        }
                        else
                        {
                            props8.OrientationMarkerOffsetSecond = 0.0;
                        }
                        plan5.Data.SetAxis(orient, num, props8);
                        plan5.Data.MapToBlock(reference5, plan5.OverallScale);
                        plan5.SaveXProp();
                        transaction5.Commit();
                    }
                }
                // Option 05 adds a copy of the chosen axis positioned after it, then rebuilds the
                // block for the new axis count.
                if (result3.StringResult == "05")
                {
                    using (Transaction transaction6 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference6 = (BlockReference)transaction6.GetObject(item, OpenMode.ForWrite);
                        // The block definition is opened for write too, because it is rebuilt
                        // below for the changed number of axes and dimensions.
                        BlockTableRecord recordInit = (BlockTableRecord)transaction6.GetObject(reference6.BlockTableRecord, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan6 = new Telrarex.Entities.OrthogonalGridPlan(reference6);
                        // The count for the direction may not exceed GetMaxAxesCount; when it has
                        // already reached the maximum, the command ends without a change.
                        if (plan6.Data.GetAxisCount(orient) >= plan6.Data.GetMaxAxesCount(orient))
                        {
                            throw new EditCommandBreakException();
                        }
                        // The style, dimension style name, text height and text style are read
                        // before CleanBlock and written back after the block is rebuilt, so the
                        // grid keeps these settings across the rebuild.
                        Telrarex.Styles.Style style = plan6.Style;
                        string dimensionsStyleName = plan6.DimensionsStyleName;
                        double textHeight = plan6.TextHeight;
                        ObjectId textStyle = plan6.TextStyle;
                        plan6.Data.CleanBlock(reference6, transaction6);
                        // The new axis starts as a copy of the chosen one, so it keeps that axis's
                        // names, suffixes and markers; only DimIsModified is cleared on the copy.
                        AxisProps data = plan6.Data.GetAxis(orient, num);
                        data.DimIsModified = false;
                        // Between two axes the copy is placed halfway, so positions 6000 and 12000
                        // give 9000. After the last axis there is no neighbour, so the copy goes
                        // 10 times OverallScale beyond it, for example 1000 beyond with a scale of
                        // 100.
                        if (num < (plan6.Data.GetAxisCount(orient) - 1))
                        {
                            AxisProps props11 = plan6.Data.GetAxis(orient, num + 1);
                            data.Position = (data.Position + props11.Position) / 2.0;
                        }
                        else
                        {
                            data.Position += 10.0 * plan6.OverallScale;
                        }
                        plan6.Data.InsertAxis(orient, data, num);
                        // The definition is rebuilt for the new counts, passing the vertical count
                        // first and the horizontal second, on the XY plane at the origin. Axes are
                        // built first and dimensions second, and only then is the data mapped onto
                        // the block.
                        Telrarex.Entities.GridPlan.GridPlanData.InitBlockWithAxes(transaction6, recordInit, plan6.Data.GetAxisCount(AxisOrientation.Vertical), plan6.Data.GetAxisCount(AxisOrientation.Horizontal), new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                        Telrarex.Entities.OrthogonalGridPlan.OrthogonalGridPlanData.InitBlockWithDimensions(transaction6, recordInit, plan6.Data.GetAxisCount(AxisOrientation.Vertical), plan6.Data.GetAxisCount(AxisOrientation.Horizontal), new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                        plan6.Data.MapToBlock(reference6, plan6.OverallScale);
                        plan6.DimensionsStyleName = dimensionsStyleName;
                        plan6.Style = style;
                        plan6.TextHeight = textHeight;
                        plan6.TextStyle = textStyle;
                        plan6.SaveXProp();
                        transaction6.Commit();
                    }
                }
                // Option 06 removes the chosen axis and rebuilds the block for the smaller count.
                if (result3.StringResult == "06")
                {
                    using (Transaction transaction7 = mdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        BlockReference reference7 = (BlockReference)transaction7.GetObject(item, OpenMode.ForWrite);
                        BlockTableRecord record2 = (BlockTableRecord)transaction7.GetObject(reference7.BlockTableRecord, OpenMode.ForWrite);
                        Telrarex.Entities.OrthogonalGridPlan plan7 = new Telrarex.Entities.OrthogonalGridPlan(reference7);
                        // Deletion is refused when the direction is already at GetMinAxesCount,
                        // and also when the whole grid has at most one axis, so at least one axis
                        // always remains after a deletion.
                        if (plan7.Data.GetAxisCount(orient) <= plan7.Data.GetMinAxesCount(orient))
                        {
                            throw new EditCommandBreakException();
                        }
                        if ((plan7.Data.GetAxisCount(AxisOrientation.Vertical) + plan7.Data.GetAxisCount(AxisOrientation.Horizontal)) <= 1)
                        {
                            throw new EditCommandBreakException();
                        }
                        Telrarex.Styles.Style style2 = plan7.Style;
                        string styleName = plan7.DimensionsStyleName;
                        double double2 = plan7.TextHeight;
                        ObjectId textStyle2 = plan7.TextStyle;
                        // This follows the same capture, clean, rebuild and restore sequence as
                        // insertion; Normalize runs after the definition is rebuilt and before the
                        // data is mapped onto the block.
                        plan7.Data.CleanBlock(reference7, transaction7);
                        plan7.Data.DeleteAxis(orient, num);
                        Telrarex.Entities.GridPlan.GridPlanData.InitBlockWithAxes(transaction7, record2, plan7.Data.GetAxisCount(AxisOrientation.Vertical), plan7.Data.GetAxisCount(AxisOrientation.Horizontal), new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                        Telrarex.Entities.OrthogonalGridPlan.OrthogonalGridPlanData.InitBlockWithDimensions(transaction7, record2, plan7.Data.GetAxisCount(AxisOrientation.Vertical), plan7.Data.GetAxisCount(AxisOrientation.Horizontal), new Plane(new Point3d(0.0, 0.0, 0.0), Vector3d.ZAxis));
                        plan7.Normalize();
                        plan7.Data.MapToBlock(reference7, plan7.OverallScale);
                        plan7.DimensionsStyleName = styleName;
                        plan7.Style = style2;
                        plan7.TextHeight = double2;
                        plan7.TextStyle = textStyle2;
                        plan7.SaveXProp();
                        transaction7.Commit();
                    }
                }
                // Option 07 renames one marker of the chosen axis, or the first marker of it and
                // of every later axis.
                if (result3.StringResult == "07")
                {
                    // ChooseAxis returns the marker slot from 1 to 3, or -1 on cancel. The name is
                    // written only when the prompt succeeds, IsStringAcceptable accepts the text
                    // and the slot is at least 1.
                    int index = ChooseAxis(editor, markersCount);
                    PromptResult result8 = editor.GetString(Properties.Resources.OGPInputAxisName);
                    if ((result8.Status == PromptStatus.OK) && Telrarex.Commands.SibCommands.SeparateAxisJig.IsStringAcceptable(result8.StringResult) && (index >= 1))
                    {
                        bool flag = false;
                        // The Yes/No question about the following axes is asked only for the first
                        // marker; for slots 2 and 3 flag stays false and only the chosen axis
                        // changes.
                        if (index == 1)
                        {
                            PromptResult result9 = AskYesNo(editor);
                            if ((result9.Status == PromptStatus.OK) && (result9.StringResult == "Yes"))
                            {
                                flag = true;
                            }
                        }
                        using (Transaction transaction8 = mdiActiveDocument.TransactionManager.StartTransaction())
                        {
                            BlockReference reference8 = (BlockReference)transaction8.GetObject(item, OpenMode.ForWrite);
                            Telrarex.Entities.OrthogonalGridPlan plan8 = new Telrarex.Entities.OrthogonalGridPlan(reference8);
                            if (!flag)
                            {
                                Telrarex.Entities.GridPlan.AxisProps props13 = plan8.Data.GetAxis(orient, num);
                                if (index == 1)
                                {
                                    props13.Name1 = result8.StringResult;
                                }
                                else if (index == 2)
                                {
                                    props13.Name2 = result8.StringResult;
                                }
                                else
                                {
                                    props13.Name3 = result8.StringResult;
                                }
                                // The entered name is also written to the static
                                // SeparateAxisJig.AxisNextValue.
                                Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue = result8.StringResult;
                                string nextValue = Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue;
                                plan8.Data.SetAxis(orient, num, props13);
                            }
                            else
                            {
                                // With Yes, AxisNextValue is set to the entered name and read
                                // again for each axis from num to the last, and each of those axes
                                // takes that value as its Name1.
                                Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue = result8.StringResult;
                                for (int k = num; k < plan8.Data.GetAxisCount(orient); k++)
                                {
                                    Telrarex.Entities.GridPlan.AxisProps props14 = plan8.Data.GetAxis(orient, k);
                                    props14.Name1 = Telrarex.Commands.SibCommands.SeparateAxisJig.AxisNextValue;
                                    plan8.Data.SetAxis(orient, k, props14);
                                }
                            }
                            plan8.Data.MapToBlock(reference8, plan8.OverallScale);
                            plan8.SaveXProp();
                            transaction8.Commit();
                        }
                    }
                }
                // Option 08 sets a suffix on one marker of the chosen axis, or on the first marker
                // of it and of every later axis.
                if (result3.StringResult == "08")
                {
                    int num5 = ChooseAxis(editor, markersCount);
                    // Unlike a name, the suffix text is not passed through IsStringAcceptable; any
                    // string the prompt returns with an OK status is written.
                    PromptResult result10 = editor.GetString(Properties.Resources.GPEnterIndex);
                    if ((result10.Status == PromptStatus.OK) && (num5 >= 1))
                    {
                        bool flag2 = false;
                        if (num5 == 1)
                        {
                            PromptResult result11 = AskYesNo(editor);
                            if ((result11.Status == PromptStatus.OK) && (result11.StringResult == "Yes"))
                            {
                                flag2 = true;
                            }
                        }
                        using (Transaction transaction9 = mdiActiveDocument.TransactionManager.StartTransaction())
                        {
                            BlockReference reference9 = (BlockReference)transaction9.GetObject(item, OpenMode.ForWrite);
                            Telrarex.Entities.OrthogonalGridPlan plan9 = new Telrarex.Entities.OrthogonalGridPlan(reference9);
                            if (!flag2)
                            {
                                Telrarex.Entities.GridPlan.AxisProps props15 = plan9.Data.GetAxis(orient, num);
                                if (num5 == 1)
                                {
                                    props15.Suffix1 = result10.StringResult;
                                }
                                else if (num5 == 2)
                                {
                                    props15.Suffix2 = result10.StringResult;
                                }
                                else
                                {
                                    props15.Suffix3 = result10.StringResult;
                                }
                                plan9.Data.SetAxis(orient, num, props15);
                            }
                            else
                            {
                                // With Yes, Suffix1 of every axis from num to the last receives
                                // the same entered text.
                                for (int m = num; m < plan9.Data.GetAxisCount(orient); m++)
                                {
                                    Telrarex.Entities.GridPlan.AxisProps props16 = plan9.Data.GetAxis(orient, m);
                                    props16.Suffix1 = result10.StringResult;
                                    plan9.Data.SetAxis(orient, m, props16);
                                }
                            }
                            plan9.Data.MapToBlock(reference9, plan9.OverallScale);
                            plan9.SaveXProp();
                            transaction9.Commit();
                        }
                    }
                }
                // Option 09 sets the decoration of one marker of the chosen axis.
                if (result3.StringResult == "09")
                {
                    int num6 = ChooseAxis(editor, markersCount);
                    PromptKeywordOptions options8 = new PromptKeywordOptions(Properties.Resources.SAEnterDecorationType, "01 02");
                    PromptResult result12 = editor.GetKeywords(options8);
                    SAMarkerDecoration simple = SAMarkerDecoration.Simple;
                    // Keyword 01 keeps Simple and any other accepted answer selects TwoCircles. On
                    // cancel nothing is written, because the block below also requires an OK
                    // status.
                    if ((result12.Status == PromptStatus.OK) && !result12.StringResult.StartsWith("01"))
                    {
                        simple = SAMarkerDecoration.TwoCircles;
                    }
                    if ((result12.Status == PromptStatus.OK) && (num6 >= 1))
                    {
                        using (Transaction transaction10 = mdiActiveDocument.TransactionManager.StartTransaction())
                        {
                            BlockReference reference10 = (BlockReference)transaction10.GetObject(item, OpenMode.ForWrite);
                            Telrarex.Entities.OrthogonalGridPlan plan10 = new Telrarex.Entities.OrthogonalGridPlan(reference10);
                            Telrarex.Entities.GridPlan.AxisProps props17 = plan10.Data.GetAxis(orient, num);
                            if (num6 == 1)
                            {
                                props17.MarkerType1 = simple;
                            }
                            else if (num6 == 2)
                            {
                                props17.MarkerType2 = simple;
                            }
                            else
                            {
                                props17.MarkerType3 = simple;
                            }
                            plan10.Data.SetAxis(orient, num, props17);
                            plan10.Data.MapToBlock(reference10, plan10.OverallScale);
                            plan10.SaveXProp();
                            transaction10.Commit();
                        }
                    }
                }
                // The drawing is regenerated after the chosen option has run, so the changed block
                // is redrawn.
                editor.Regen();
            }
            catch (EditCommandBreakException)
            {
            }
            finally
            {
                // The finally block runs after normal completion and after any exception in the
                // try, putting every originally selected object back into the pick-first set. It
                // is not reached when SelectImplied failed, because that return comes before the
                // try.
                ObjectIdCollection objects = new ObjectIdCollection();
                foreach (ObjectId id2 in selection.Value.GetObjectIds())
                {
                    objects.Add(id2);
                }
                ObjectId[] array = new ObjectId[objects.Count];
                objects.CopyTo(array, 0);
                editor.SetImpliedSelection(array);
            }
        }

        /// <summary>
        /// Asks whether the change should also be applied to the following axes. No is set as the
        /// default keyword, and callers treat only an OK result equal to "Yes" as consent.
        /// </summary>
        private static PromptResult AskYesNo(Editor ed)
        {
            PromptKeywordOptions options = new PromptKeywordOptions(Properties.Resources.OGPPerformIteration, "Yes No");
            options.Keywords.Default = "No";
            return ed.GetKeywords(options);
        }

        /// <summary>
        /// Returns which marker of the axis to edit, counting from 1. With fewer than two markers
        /// no prompt is shown and 1 is returned. With exactly two markers the choices are 01 and
        /// 02, and with three or more they are 01 to 03. A cancelled prompt gives -1, which callers
        /// reject.
        /// </summary>
        private static int ChooseAxis(Editor ed, int numberOfMarkers)
        {
            int index = 1;
            if (numberOfMarkers >= 2)
            {
                PromptKeywordOptions options;
                if (numberOfMarkers == 2)
                {
                    options = new PromptKeywordOptions(Properties.Resources.SAChooseMarker2, "01 02");
                }
                else
                {
                    options = new PromptKeywordOptions(Properties.Resources.SAChooseMarker3, "01 02 03");
                }
                PromptResult result = ed.GetKeywords(options);
                if (result.Status == PromptStatus.OK)
                {
                    if (result.StringResult == "01")
                    {
                        index = 1;
                    }
                    else if (result.StringResult == "02")
                    {
                        index = 2;
                    }
                    else
                    {
                        // Only the three-marker prompt can reach this branch, and it offers 03 as
                        // its last keyword.
                        index = 3;
                    }
                }
                else
                {
                    index = -1;
                }
            }
            return index;
        }

        /// <summary>
        /// Collects the vertical and horizontal axis counts and their steps. Each count is limited
        /// to 0 through 90, and a step is asked for only when a count is above 1, because one axis
        /// has no spacing; otherwise the step stays 0.0. Any cancel returns false. Example: 1
        /// vertical axis and 3 horizontal axes at a step of 6000 give vStep 0.0, hStep 6000 and
        /// true.
        /// </summary>
        private bool PromptOGPValues(out double hStep, out double vStep, out int VCount, out int HCount)
        {
            PromptDoubleResult stepResult;
            // The out values are zeroed first so that they hold defined values on every early
            // return.
            hStep = 0.0;
            vStep = 0.0;
            VCount = 0;
            HCount = 0;
            Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
            Editor editor = mdiActiveDocument.Editor;
            PromptIntegerResult result = editor.GetInteger(new PromptIntegerOptions(Properties.Resources.VerticalCount)
            {
                LowerLimit = 0,
                UpperLimit = 90
            });
            if (result.Status != PromptStatus.OK)
            {
                return false;
            }
            VCount = result.Value;
            // The same options object is used for both steps: the value must be positive, and zero
            // and empty input are refused.
            PromptDoubleOptions options = new PromptDoubleOptions(Properties.Resources.Step)
            {
                AllowNegative = false,
                AllowZero = false,
                AllowNone = false
            };
            if (VCount > 1)
            {
                stepResult = editor.GetDouble(options);
                if (stepResult.Status != PromptStatus.OK)
                {
                    return false;
                }
                vStep = stepResult.Value;
            }
            result = editor.GetInteger(new PromptIntegerOptions(Properties.Resources.HorizontalCount)
            {
                LowerLimit = 0,
                UpperLimit = 90
            });
            if (result.Status != PromptStatus.OK)
            {
                return false;
            }
            HCount = result.Value;
            if (HCount > 1)
            {
                stepResult = editor.GetDouble(options);
                if (stepResult.Status != PromptStatus.OK)
                {
                    return false;
                }
                hStep = stepResult.Value;
            }
            // Returns true only when at least one direction has an axis; counts of 0 and 0 give
            // false even though every prompt succeeded.
            return ((HCount > 0) || (VCount > 0));
        }
    }
}
