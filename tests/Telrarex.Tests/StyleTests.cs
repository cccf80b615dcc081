using System.IO;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Telrarex.Common;
using Telrarex.Common.TechnicalDictionary;
using Telrarex.Entities;
using Telrarex.Styles;
using Xunit;

namespace Telrarex.Tests
{
    // The styles dialog, the options, the technical dictionary and the remaining commands, each run from its command.
    public class StyleTests
    {
        const string PredefinedMark = "Node mark\\Node mark [Predefined]";

        // The add-in is loaded (and the options pointed at the test's folder) before a style type is first touched.
        static StyleTests() => _ = AddIn.Db;

        static NodeMark[] Marks() => AddIn.ModelSpace<MLeader>().Select(m => (NodeMark)EntityWrapper.GetWrapper(m)).ToArray();

        [Fact]
        public void StylesDialogCreatesEditsAndDeletesStylesAndUpdatesTheirEntities()
        {
            AddIn.Run("sibStyles\ntreeView=" + PredefinedMark + ";toolStripButton_New\nName=Test mark;TextHeight=5;button_Save\nyes\nsetDefaultToolStripMenuItem\nok\n" +
                      "sibNodeMark\n10,10\n\n" +
                      "sibStyles\ntreeView=Node mark\\Test mark;TextHeight=7;button_Save\nyes\n" +
                      // A copy can't take a name in use: it keeps its own, and is deleted.
                      "toolStripButton_New\nName=Test mark;treeView=Node mark\\Test mark(1);toolStripButton_Delete\nok\n" +
                      "treeView=" + PredefinedMark + ";setDefaultToolStripMenuItem\nok\n");
            var mark = Marks().Single();
            Assert.Equal("Test mark", mark.Style.Name);
            Assert.Equal(7, mark.TextHeight);
            var names = StyleManager.Instance.GetStyles(typeof(NodeMark)).Select(s => s.Name).ToList();
            Assert.Single(names, "Test mark");
            Assert.DoesNotContain("Test mark(1)", names);
            Assert.Contains(StyleManager.Instance.GetDatabaseStyles(AddIn.Db, typeof(NodeMark)), s => s.Name == "Test mark");
            Assert.Contains("<Name>Test mark</Name>", File.ReadAllText(UserProfile.CurrentPath));
            Assert.True(StyleManager.GetDefaultStyle(typeof(NodeMark)).IsPredefined);
        }

        [Fact]
        public void StylesDialogKeptOpenAtTheSaveQuestionAsksAgainAtTheNextClose()
        {
            AddIn.Run("sibStyles\ntreeView=" + PredefinedMark + ";toolStripButton_New\nName=Kept mark;TextHeight=6;cancel\ncancel\ncancel\nyes\n");
            Assert.Equal(6, ((NodeMarkStyle)StyleManager.Instance.GetStyles(typeof(NodeMark)).Single(s => s.Name == "Kept mark")).TextHeight);
        }

        [Fact]
        public void PurgeStylesRemovesTheDrawingsUnusedStyles()
        {
            AddIn.Run("sibNodeMark\n10,10\n\n");
            var unused = StyleManager.GetPredefinedStyle(typeof(NodeMark)).Clone();
            StyleManager.Instance.UseStyle(AddIn.Db, unused);
            var used = Marks().Single().Style.Id;
            AddIn.Continue("sibPurgeStyles\n");
            var left = StyleManager.Instance.GetDatabaseStyles(AddIn.Db, typeof(NodeMark)).Select(s => s.Id).ToList();
            Assert.DoesNotContain(unused.Id, left);
            Assert.Contains(used, left);
        }

        [Fact]
        public void StyleNamesTakeTheNextFreeSuffix()
        {
            var styles = new Style[] { new PredefinedNodeMarkStyle(), new NodeMarkStyle { Name = "Mark(1)" }, new NodeMarkStyle { Name = "Mark(3)" } };
            Assert.Equal("Mark(4)", StyleManager.GetUnusedStyleName("Mark", styles, false));
            Assert.Equal("Node mark", StyleManager.GetUnusedStyleName("Node mark", styles.Take(1), true));
            Assert.Equal("Node mark(1)", StyleManager.GetUnusedStyleName("Node mark", styles.Take(1), false));
        }

        [Fact]
        public void StyleSurvivesSerializationRoundTrip()
        {
            var style = new NodeMarkStyle { Name = "Round trip", TextHeight = 4.25, TextHeightSmall = 1.5 };
            var xml = new StringWriter();
            using (var writer = XmlWriter.Create(xml)) new StyleSerializer().Serialize(writer, style);
            var read = (NodeMarkStyle)new StyleSerializer().Deserialize(XmlReader.Create(new StringReader(xml.ToString())));
            Assert.Equal((style.Id, style.Name, 4.25, 1.5), (read.Id, read.Name, read.TextHeight, read.TextHeightSmall));
        }

        [Fact]
        public void PropertiesPaletteEditsTheSelectedEntitysStyleThroughItsConverters()
        {
            // Twice: the style made for the entity the first time is edited the second time.
            AddIn.Run("sibNodeMark\n10,10\n\nsibProperties\nSELECT\nlast\nPALETTE\nTextHeight=5;button_Save\nSELECT\nlast\nPALETTE\nTextHeight=6;LayerName=Marks;button_Save\nPALETTE\ncancel\n");
            var mark = Marks().Single();
            var style = (NodeMarkStyle)mark.Style;
            Assert.Equal((6.0, 6.0, "Marks"), (mark.TextHeight, style.TextHeight, style.LayerName));
            Assert.False(style.IsPredefined);
        }

        [Fact]
        public void PaletteLetsGoOfTheStylesWhenOnlyUnstyledEntitiesAreSelectedNext()
        {
            AddIn.Run("sibNodeMark\n10,10\n\nsibProperties\nSELECT\nlast\n");
            var line = AddIn.Add(new Line(new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), new Autodesk.AutoCAD.Geometry.Point3d(10, 0, 0)))[0];
            AddIn.Continue($"SELECT\n{line}\nPALETTE\nTextHeight=9;button_Save\nPALETTE\ncancel\n");
            Assert.Equal(3.5, Marks().Single().TextHeight);
        }

        [Fact]
        public void ANewEntitysStyleIsEditedInThePaletteBeforeTheCommandGoesOn()
        {
            AddIn.Run("sibOptions\nUseNewEntityStyleEditing=1;UseNewEntityStyleEditingWithPoint=1;ok\nsibProperties\n" +
                      "sibNodeMark\n10,10\n'PALETTE\nTextHeight=6;button_Save\n\n30,30\n\n\n" +
                      "sibOptions\nUseNewEntityStyleEditing=0;ok\nPALETTE\ncancel\n");
            Assert.Equal(new[] { 6.0, 3.5 }, Marks().Select(m => m.TextHeight));
        }

        [Fact]
        public void OptionsDialogSavesTheOptionsReadAtTheNextStart()
        {
            AddIn.Run("sibOptions\nTraceSelectedEntityStyle=0;ok\n");
            var next = new UserOptions();
            next.Load();
            Assert.False(next.TraceSelectedEntityStyle);
        }

        [Fact]
        public void DictionaryDialogAddsEditsAndRemovesFoldersAndTexts()
        {
            AddIn.Run("sibEditDictionary\ntoolAddFolder\nnameTextBox=Test folder;ok\n" +
                      // A text without a name is refused.
                      "dictionaryTree=Test folder;toolNewText\ntbName=;tbContent=x;ok\ntbName=Test text;tbContent=Weld all seams;ok\n" +
                      "textItemsListBox=Test text;editItem\ntbName=Test text 2;ok\nok\n");
            var folder = TechnicalDictionary.Nodes.Single(n => n.Name == "Test folder");
            var text = TechnicalDictionary.Nodes.Single(n => n.ParentID == folder.ID).Text;
            Assert.Equal(("Test text 2", "Weld all seams"), (text.DisplayText, text.MTextContent));

            var path = Path.GetTempFileName();
            TechnicalDictionary.Save(path);
            Assert.Contains(TechnicalDictionary.LoadDictionary(path).NodeList, n => n.Text == text);

            AddIn.Run("sibEditDictionary\ndictionaryTree=Test folder;textItemsListBox=Test text 2;toolRemoveText\nyes\ntoolRemoveFolder\nyes\nok\n");
            Assert.DoesNotContain(TechnicalDictionary.Nodes, n => n.Name == "Test folder" || n.Text == text);
        }

        [Fact]
        public void AnOlderDictionaryKeepsItsTextsUnderTheirFoldersAndLeavesTheUserFileAlone()
        {
            // The older layout: two roots 1 and 2, ordinary nodes from 3 (the reader needs a blank between elements).
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<TechnicalDictionary><NodeList>" +
                "<Node><ID>1</ID> <ParentID>0</ParentID> <Name>Specs</Name> <Type>TechnicalSpecificationsRoot</Type> </Node>" +
                "<Node><ID>2</ID> <ParentID>0</ParentID> <Name>Conditions</Name> <Type>TechnicalConditionsRoot</Type> </Node>" +
                "<Node><ID>3</ID> <ParentID>1</ParentID> <Name>Welds</Name> <Type>GenericNode</Type> </Node>" +
                "<Node><ID>4</ID> <ParentID>3</ParentID> <Name>Text</Name> <Type>TextNode</Type> <Text><DisplayText>Seams</DisplayText> </Text></Node>" +
                "</NodeList> <NextNodeID>5</NextNodeID></TechnicalDictionary>");
            var user = TechnicalDictionary.DefaultUserDictionaryPath;
            var userText = File.Exists(user) ? File.ReadAllText(user) : null;
            var dictionary = TechnicalDictionary.LoadDictionary(path);
            var text = dictionary.NodeList.Single(n => n.Type == NodeType.TextNode);
            Assert.Equal(new[] { "Specs", "Welds" }, text.Path.Select(n => n.Name).Skip(1));
            Assert.Equal(userText, File.Exists(user) ? File.ReadAllText(user) : null);
        }

        [Fact]
        public void ToggleOverruleDrawsEntitiesPlainUntilToggledBack()
        {
            var on = AddIn.Run("sibNodeMark\n10,10\n\nREGEN\n");
            var off = AddIn.Continue("sibToggleOverrule\nREGEN\n");
            var back = AddIn.Continue("sibToggleOverrule\nREGEN\n");
            Assert.Contains("circle", on);
            Assert.DoesNotContain("circle", off);
            Assert.Contains("circle", back);
        }

        [Fact]
        public void AboutAndNotImplementedYetShowTheirMessages()
        {
            var output = AddIn.Run("sibAbout\nok\nsibNotImplementedYet\n");
            Assert.Contains("Dialog About Telrarex", output);
            Assert.Contains("not implemented yet", output);
        }

        [Fact]
        public void RegisterWritesTheLoaderKeyAndUnregisterRemovesIt()
        {
            var key = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey + @"\Applications\Autodesk SPDS Extension";
            AddIn.Run("SpdsExtSysRegister\n");
            using (var k = Registry.LocalMachine.OpenSubKey(key))
                Assert.Equal(typeof(TelrarexApp).Assembly.Location, k.GetValue("LOADER"));
            var output = AddIn.Continue("SpdsExtSysUnregister\nSpdsExtSysUnregister\n");
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
            Assert.Contains("unregistered successfully", output);
            Assert.Contains("is not registered", output);
        }

        [Fact]
        public void HintChosenWhileTheNotesAreTypedGoesIntoTheirText()
        {
            // The hints stay open beside the text editor; 'DIALOG works in them at the text prompt.
            AddIn.Run("sibTechnicalNotes\n10,10\n30,0\n\n'DIALOG\n" +
                      "dataTreeView1=Technical requirements;hintsListBox=Weld seams per GOST 5264-80.;hintsListBox\n\n");
            Assert.Equal("\\pxi-2,l2;1.\t\\PWeld seams per GOST 5264-80.", AddIn.ModelSpace<MText>().Single().Contents);
        }
    }
}
