using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Telrarex.Entities;
using Xunit;

namespace Telrarex.Tests
{
    // Marks, symbols and axes, each run from its command on scripted input.
    public class MarkTests
    {
        [Fact]
        public void NodeMarkPlacesNumberedMarksUntilEnter()
        {
            AddIn.Run("sibNodeMark\n10,10\n20,20\n\n");
            var marks = AddIn.ModelSpace<MLeader>().Select(m => (NodeMark)EntityWrapper.GetWrapper(m)).ToArray();
            Assert.Equal(2, marks.Length);
            Assert.Equal(new[] { 10.0, 20.0 }, marks.Select(m => m.BaseEntity.MText.Location.X));
            Assert.Equal(int.Parse(marks[0].NodeName) + 1, int.Parse(marks[1].NodeName));
        }
    }
}
