/*
 * Implements four AutoCAD commands: inserting a drawing sheet format with optional title blocks,
 * placing a fragment mark interactively, choosing a GOST linetype as current, and opening the help
 * file. The format command reads Template\Formats.xml beside the assembly and shows a cached tree
 * dialog. It then parses the chosen item's semicolon-separated Command string, creates a Format,
 * and clones title blocks from Template\BasicNotes.dwg, linking each block to the format. The
 * fragment mark command drives an in-memory MLeader through a three-stage jig and appends it only
 * after the text location is picked. The linetype command loads the GOST file for the dialog in an
 * aborted transaction, then loads the chosen type if it is missing and makes it current.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using Telrarex.Entities;
using Telrarex.Properties;
using Telrarex.Styles;
using Telrarex.UI;


namespace Telrarex.Commands
{
  public partial class SibCommands
  {
    /// <summary>
    /// Dialog cached for the process. It is built and given its tree only on the first sibFormat
    /// call, so later calls reuse that tree even if Formats.xml has changed.
    /// </summary>
    private static Telrarex.UI.FormatForm form;

    /// <summary>
    /// Value written as the FragmentName of the next mark. It starts at 0, is shared by every
    /// document in the process, and grows only when a mark is actually committed.
    /// </summary>
    private static int _fragmentMarkNumber;

    [CommandMethod("TELRAREX", "sibFormat", "sibFormat_id", CommandFlags.Modal)]
    public static void CreateFormat()
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Editor editor = doc.Editor;
      Database db = doc.Database;
      EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(Format)));

      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = tm.StartTransaction())
      {
        var path = Assembly.GetExecutingAssembly().Location;
        // The template is located relative to the assembly's folder, not the drawing's folder.
        string xmlSource = System.IO.Path.GetDirectoryName(path) + @"\Template\Formats.xml";

        Format.UpdateLayoutInfo();

        DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");

        // The style gives the starting values. When Format.Layout is set after UpdateLayoutInfo,
        // the number and orientation may then be replaced from the plot limits.
        FormatStyle style = (FormatStyle)StyleManager.GetDefaultStyle(typeof(Format));
        int defFormat = style.Number;
        bool defLandscape = style.IsLandscape;
        int dfMult = style.Multiplicity;
        bool dfByShortSide = style.ByShortSide;

        PromptPointResult ppr = null;

        if (Format.Layout != null)
        {
          Format.GetDefaultParams(db.Plimmin, db.Plimmax, ref defFormat, ref defLandscape);
        }

        XmlDocument xDoc = new XmlDocument();
        System.IO.FileStream fs = new System.IO.FileStream(xmlSource, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        xDoc.Load(fs);
        fs.Close();
        Dictionary<int, string> parentKey = new Dictionary<int, string>();
        Dictionary<int, string[]> dcItem = new Dictionary<int, string[]>();
        List<string> rowItem = new List<string>();
        string[] rowItemArr = null;
        int countRow = 0;

        // Each item element becomes a five-string row [idParentKey, idKey, Type, DisplayText,
        // Command], keyed by document order. A missing attribute throws here. An idKey that is not
        // an integer, or that repeats, makes parentKey.Add throw.
        foreach (XmlNode xNode in xDoc.GetElementsByTagName("item"))
        {
          rowItem.Add(xNode.Attributes["idParentKey"].InnerText);
          rowItem.Add(xNode.Attributes["idKey"].InnerText);
          rowItem.Add(xNode.Attributes["Type"].InnerText);
          rowItem.Add(xNode.Attributes["DisplayText"].InnerText);
          rowItem.Add(xNode.Attributes["Command"].InnerText);

          rowItemArr = rowItem.ToArray();
          rowItem.Clear();
          parentKey.Add(Convert.ToInt32(xNode.Attributes["idKey"].InnerText), xNode.Attributes["Command"].InnerText);
          dcItem.Add(countRow++, rowItemArr);          
        }
                
        String[] split = null;
        string basicParam = null;
        string[] autoParam = null;

        // The string returned by the dialog is matched against the idKey column (index 1), and the
        // Command column (index 4) of the matching row is split. The loop does not stop at the
        // first match, so the last matching row wins.
        if (bGetSelectedFormat(editor, dcItem, out string selectedSize))
        {
          foreach (KeyValuePair<int, string[]> item in dcItem)
          {
            if (selectedSize.Equals(item.Value[1]))
            {
              split = dcItem[item.Key][4].Split(new char[] { ';' });
            }
          }

          // Command layout is number;orientation;mode;extra keys. For example, "4;P;Auto;T1;;T2"
          // gives format 4, portrait, mode Auto and autoParam ["T1","T2"], because empty fields
          // are dropped.
          defFormat = Convert.ToInt32(split[0]);
          // Only "P" changes the orientation. Any other value keeps defLandscape as it came from
          // the style or the limits; it does not force landscape.
          if (split[1].Equals("P"))
          {
            defLandscape = false;
          }

          basicParam = split[2];
          // Modes: "Basic" lets the user pick each title block, "Auto" inserts the listed keys in
          // order, and "Clear" or any other value inserts no title block.
          if (basicParam.Equals("Auto"))
          {
            List<string> temp = new List<string>();
            for (int i = 3; i < split.Length; i++)
            {
              if (!string.IsNullOrEmpty(split[i]))
              {
                temp.Add(split[i]);
              }
            }
            autoParam = temp.ToArray();
          }

          PromptPointOptions ppo = new PromptPointOptions(Resources.SpecifyInsertionPoint);
          // Pressing Enter returns None instead of OK, so no format is created. The outer
          // transaction still commits.
          ppo.AllowNone = true;
          ppr = editor.GetPoint(ppo);

          if (ppr.Status == PromptStatus.OK)
          {
            // Multiplicity and the short-side flag come straight from the style; the selected item
            // never changes them.
            FormatData formatData = new FormatData(defFormat, defLandscape, dfMult, dfByShortSide);
            formatData.Surname = style.Surname;

            Format newFormat = Format.Create(formatData);

            if (ppr != null && ppr.Status == PromptStatus.OK)
            {
              newFormat.Origin = ppr.Value;
            }

            if (basicParam != null && !basicParam.Equals("Clear"))
            {
              if (basicParam.Equals("Basic") || basicParam.Equals("Auto")) //вставка основной надписи
              {
                // A side database with no document behind it, opened only to read the template
                // blocks. It is disposed when this block ends.
                using (Database sourceDatabase = new Database(false, true))
                {
                string path_items = System.IO.Path.GetDirectoryName(path) + @"\Template\BasicNotes.dwg";
                sourceDatabase.ReadDwgFile(path_items, FileShare.Read, true, "");
                Autodesk.AutoCAD.DatabaseServices.TransactionManager tm_items = sourceDatabase.TransactionManager;

                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans_items = tm_items.StartTransaction())
                {

                  BlockTable sourceBlockTable = trans_items.GetObject(sourceDatabase.BlockTableId, OpenMode.ForRead, false) as BlockTable;

                  BlockTableRecord sourceBlockTableRecord = trans_items.GetObject(sourceBlockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead, false) as BlockTableRecord;

                  double height = 0;
                  int j = 0;

                  // Each pass inserts one title block. Basic mode stops when the user's choice
                  // yields a null id. Auto mode stops once j has passed every entry in autoParam.
                  while (true)
                  {
                    ObjectId sourceObjId;
                    string loopKey = string.Empty;
                    if (basicParam.Equals("Basic"))
                    {
                      sourceObjId = GetSelectedTable(FormType.BasicInscription, editor, sourceBlockTableRecord, out loopKey);
                    }
                    else if (basicParam.Equals("Auto"))
                    {
                      string tempsf = string.Empty;
                      if (autoParam.Length > 0 && j < autoParam.Length)
                      {
                        tempsf = autoParam[j];
                        sourceObjId = GetSelectedTable(editor, sourceBlockTableRecord, tempsf, out loopKey);
                      }
                      else
                      {
                        sourceObjId = ObjectId.Null;
                        loopKey = string.Empty;
                      }
                    }
                    else
                    {
                      sourceObjId = ObjectId.Null;
                      loopKey = string.Empty;
                    }

                    if (sourceObjId.IsNull)
                    {
                      break; //Выбран элемент "Очистить"
                    }

                    // Only the last three fields of the key are used: inscription type, base
                    // anchor and attachment anchor. For example, "x;Main;0;2" gives type "Main",
                    // BasePoint 0 and AttachmentPoint 2. A key with fewer than three fields makes
                    // the indexing below throw.
                    string[] install_param = loopKey.Split(new char[] { ';' });
                    Point3d basePoint = Point3d.Origin;

                    IdMapping idmap = new IdMapping();
                    ObjectIdCollection targetObjects = new ObjectIdCollection();
                    targetObjects.Add(sourceObjId);

                    // Copies the source entity into the drawing's current space. Ignore keeps any
                    // same-named layers, blocks or styles already in the target. The IdMapping
                    // then turns the source id into the new copy's id.
                    sourceDatabase.WblockCloneObjects(targetObjects, db.CurrentSpaceId,
                      idmap, DuplicateRecordCloning.Ignore, false);

                    IdPair sourceIdPair = idmap.Lookup(sourceObjId);
                    ObjectId targetObjId = sourceIdPair.Value;

                    // The copy belongs to the target database, so it is opened through the outer
                    // transaction. It is put on the current layer and scaled about the WCS origin
                    // by the overall drawing scale.
                    Entity newMLeader = trans.GetObject(targetObjId, OpenMode.ForWrite) as Entity;
                    newMLeader.LayerId = db.Clayer;

                    newMLeader.TransformBy(Matrix3d.Scaling(GetOverallScale(db), basePoint));

                    // The link is two-way. The format records the copy here, and the inscription
                    // below records the format's base entity; each side saves its own extended
                    // properties.
                    newFormat.AddRelation(targetObjId);
                    newFormat.SaveXProp();
                    newFormat.InitActionRelation();

                    //Сохранить все св-ва в блок

                    BasicInscription bi = new BasicInscription(newMLeader);
                    // Order matters: the style overrides the built-in defaults, and the fields
                    // parsed from the key then override both.
                    bi.SetToDefault();
                    bi.LoadDefaultsFromStyle();

                    bi.InscriptionType = install_param[install_param.Length - 3];
                    bi.BasePoint = (BasicInscriptionAnchorType)int.Parse(install_param[install_param.Length - 2]);
                    bi.AttachmentPoint = (BasicInscriptionAnchorType)int.Parse(install_param[install_param.Length - 1]);
                    bi.Position = basePoint;
                    bi.AddRelation(newFormat.BaseEntity.Id);
                    bi.SaveXProp();

                    if (bi.AttachmentPoint == BasicInscriptionAnchorType.BottomLeft) //если вторая ось основной надписи то учесть ее высоту
                    {
                      height = bi.Height;
                    }

                    j++;
                  }
                  // Only the read transaction on the template database ends here. The new entities
                  // belong to the outer transaction.
                  trans_items.Commit();
                }
                }
              }
            }
          }
        }
        // This commit runs on every path, including a cancelled dialog or an empty point prompt.
        trans.Commit();
      }
    }

    /// <summary>
    /// Returns true when the dialog closes with OK and a non-empty selection. On cancel,
    /// strDescription stays empty and the result is false.
    /// </summary>
    private static bool bGetSelectedFormat(Editor ed, Dictionary<int, string[]> dcItem, out string strDescription)
    {
      if (form == null)
      {
        // ShowTree runs only when the form is first built, so the dcItem passed on later calls
        // does not reach the dialog.
        form = new Telrarex.UI.FormatForm();
        form.Text = Resources.FormatFormTitle;
        form.ShowTree(dcItem);
      }

      strDescription = string.Empty;
      if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form) == DialogResult.OK)
      {
        strDescription = form.SelectedItem;
      }

      if (!string.IsNullOrEmpty(strDescription) || !string.IsNullOrWhiteSpace(strDescription))
      {
        return true;
      }
      return false;
    }

    #region CreateFragmentMark
    [CommandMethod("TELRAREX", "sibFragmentMark", "sibFragmentMark_id", CommandFlags.Modal)]
    public static void CreateFragmentMark()
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Editor ed = doc.Editor;
      Database db = doc.Database;
      ObjectId objId = ObjectId.Null;

      DWGTemplateManager.Instance.UseTemplateStyles(db, DWGStyleType.TextStyle, "*");
      EntityWrapper.InitLayer(doc.Database, StyleManager.GetDefaultStyle(typeof(FragmentMark)));

      // The leader exists only in memory until the text stage succeeds. Cancelling at any earlier
      // stage leaves the database untouched.
      MLeader mleader = new MLeader();
      mleader.SetDatabaseDefaults(db);
      mleader.Annotative = AnnotativeStates.True;

      using (MText text = new MText())
      {
        text.SetDatabaseDefaults(db);
        mleader.MText = text;
      }

      mleader.TextHeight = 2.5;
      mleader.EnableDogleg = false;
      mleader.EnableLanding = false;
      // The leader plane is the current UCS XY plane, so picked points and the brace lie in that
      // plane.
      mleader.SetPlane(new Plane(db.Ucsorg, db.Ucsxdir, db.Ucsydir));

      FragmentMark fm = new FragmentMark(mleader);
      fm.SetToDefault();
      fm.LoadDefaultsFromStyle();
      double scale = GetOverallScale(db);
      fm.OverallScale = scale;
      // The preview end point is 4 × scale × BraceRadius along the UCS X axis. For example, scale
      // 100 and radius 1 place it 400 units from the start.
      fm.EndPoint = fm.StartPoint + 4 * scale * ((IFragmentMarkStyle)fm.Style).BraceRadius * db.Ucsxdir;
      fm.UseLeader_Smart = false;
      fm.FragmentName = _fragmentMarkNumber.ToString();

      fm.SaveXProp();

      var worker = new FragmentMarkJig(mleader);
      // Snap references for the start and end points, captured after each drag and passed to
      // Associate when the mark is committed.
      PointRef[] pr = new PointRef[2];
      PromptResult pres;

      // Each pass sets the prompt for the current stage, drags, records the snap and advances on
      // OK. The loop ends on Cancel, or on None because the prompts accept an empty response.
      do
      {
        bool doTransForText = false;

        switch (worker.Stage)
        {
          case FragmentMarkJig.FKJStage.eStartPoint:
            // Only the first stage offers the Convert keyword.
            worker.PromptOptions = new JigPromptPointOptions(Resources.PickFirstPoint)
            {
              UserInputControls = UserInputControls.NullResponseAccepted
                  | UserInputControls.Accept3dCoordinates,
              Keywords = { "Convert" }
            };
            break;
          case FragmentMarkJig.FKJStage.eEndPoint:
            // A rubber band is drawn from the start point while the end point is picked; the text
            // stage uses the brace's middle point instead.
            worker.PromptOptions = new JigPromptPointOptions(Resources.PickSecondPoint)
            {
              UserInputControls = UserInputControls.NullResponseAccepted
                  | UserInputControls.Accept3dCoordinates,
              BasePoint = worker.GetEntity().StartPoint,
              UseBasePoint = true
            };
            break;
          case FragmentMarkJig.FKJStage.eText:
            worker.PromptOptions = new JigPromptPointOptions(Resources.PickTextLocation)
            {
              UserInputControls = UserInputControls.NullResponseAccepted
                  | UserInputControls.Accept3dCoordinates,
              BasePoint = worker.GetEntity().BraceMiddlePoint,
              UseBasePoint = true
            };
            break;
        }
        // Taken before Drag, so the commit branch follows the stage that was actually prompted.
        doTransForText = worker.Stage == FragmentMarkJig.FKJStage.eText;
        pres = ed.Drag(worker);

        // The stage has not advanced yet, so the snap state is stored for the point just picked.
        if (worker.Stage == FragmentMarkJig.FKJStage.eStartPoint)
        {
          pr[0] = SnapManager.PointRef;
        }
        else if (worker.Stage == FragmentMarkJig.FKJStage.eEndPoint)
        {
          pr[1] = SnapManager.PointRef;
        }

        if (doTransForText && pres.Status == PromptStatus.OK)
        {
          using (Transaction trans = db.TransactionManager.StartTransaction())
          {
            BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
            // The entity has an ObjectId only after it is appended and registered, which Associate
            // needs.
            objId = btr.AppendEntity(mleader);
            trans.AddNewlyCreatedDBObject(mleader, true);

            SnapManager.Associate(mleader.ObjectId, pr);

            trans.Commit();
            // The counter grows only after a successful commit, so cancelled or converted marks do
            // not use up a number.
            _fragmentMarkNumber++;
          }
          // Called after the transaction has closed, with the id of the committed leader.
          EditEntityStyle(doc, objId, false);
          break;
        }
        else if (pres.Status == PromptStatus.Keyword)
        {
          string resultKeyword = pres.StringResult;
          if (resultKeyword == "Convert")
          {
            // Conversion replaces this command's work; the in-memory leader is never added to the
            // drawing.
            ConvertFragmentMark();
            break;
          }
        }
        else if (pres.Status == PromptStatus.OK &&
            !doTransForText)
        {
          // Advancing relies on the enum values for start point, end point and text being
          // consecutive integers in that order.
          worker.Stage = (FragmentMarkJig.FKJStage)((int)worker.Stage + 1);
        }
      } while (pres.Status != PromptStatus.Cancel &&
        pres.Status != PromptStatus.None);
    }
    #endregion

    #region ConvertFragmentMark
    /// <summary>
    /// Not registered as a command. It is reached from the Convert keyword of sibFragmentMark and
    /// hands off to ConvertSDDCLeader.
    /// </summary>
    public static void ConvertFragmentMark()
    {
        ConvertSDDCLeader();
    }
    #endregion

    [CommandMethod("TELRAREX", "sibGOSTLinetype", "sibGOSTLinetype_id", CommandFlags.Modal, null, "SPDSExtension.chm", @"Html\Linetypes by GOST")]
    public static void SelectGOSTLinetype()
    {
      Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      Editor ed = doc.Editor;
      Database db = doc.Database;

      Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
      const string gostLinetypeFile = "Russia-GOST_Topo.lin";
      // "*" asks the load to take every linetype in the file. It also serves as the value meaning
      // that no linetype was chosen.
      string selectedTypeLinName = "*";
      using (Transaction trans = tm.StartTransaction())
      {
        //Загрузка типов линий из файла, если их не было
        try
        {
          // Any AutoCAD exception from the load, for example when records already exist, is
          // ignored. The dialog then lists whatever the table holds.
          db.LoadLineTypeFile(selectedTypeLinName, gostLinetypeFile);
        }
        catch (Autodesk.AutoCAD.Runtime.Exception)
        {
        }

        Autodesk.AutoCAD.Windows.LinetypeDialog lineDialog = new Autodesk.AutoCAD.Windows.LinetypeDialog();
        lineDialog.IncludeByBlockByLayer = false;

        DialogResult dlgResult = lineDialog.ShowDialog();
        if (dlgResult == DialogResult.OK)
        {
          LinetypeTableRecord ltrSelected =
              trans.GetObject(lineDialog.Linetype, OpenMode.ForRead) as LinetypeTableRecord;
          // Only the name leaves this transaction, since the transaction is aborted instead of
          // committed.
          selectedTypeLinName = ltrSelected.Name;
        }
        trans.Abort();
      }

      // Проверка, если тип линии отличается от "*" то выполнить замену:
      if (!selectedTypeLinName.Equals("*"))
      {
        using (Transaction trans = tm.StartTransaction())
        {
          LinetypeTable lt = db.LinetypeTableId.GetObject(OpenMode.ForRead) as LinetypeTable;
          // The second transaction loads the chosen name again if the table lacks it after the
          // abort.
          if (!lt.Has(selectedTypeLinName))
          {
            //Загрузка типов линий из файла, если их не было
            try
            {
              db.LoadLineTypeFile(selectedTypeLinName, gostLinetypeFile);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
          }

          LinetypeTable ltNew = db.LinetypeTableId.GetObject(OpenMode.ForRead) as LinetypeTable;
          // The table is searched by name for the id to set as current. If the load failed and the
          // name is absent, the current linetype stays as it was.
          foreach (ObjectId objId in ltNew)
          {
            LinetypeTableRecord ltr = trans.GetObject(objId, OpenMode.ForRead) as LinetypeTableRecord;
            if (selectedTypeLinName.Equals(ltr.Name))
            {
              db.Celtype = objId;
              break;
            }
          }
          trans.Commit();
        }
      }
    }

    [CommandMethod("TELRAREX", "sibHelp", "sibHelp_id", CommandFlags.Modal, null, "SPDSExtension.chm", @"Html\Introduction")]
    public static void ShowHelp()
    {
      try
      {
        // The path is the assembly folder plus Resources.HelpPath plus the .chm name, and the help
        // opens at the Introduction topic. Any failure is only written to the trace output.
        System.Windows.Forms.Help.ShowHelp(null, System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
            + "\\" + Telrarex.Properties.Resources.HelpPath + "\\SPDSExtension.chm", "Html\\Introduction.htm");
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine("Error during help invocation\n");
      }
    }
  }
}
