using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace Zalnodor.Tests
{
    public class FormResourceTests
    {
        // The layout of the localizable forms comes from pre-serialized .resources; under Mono they must
        // come back as the typed values ApplyResources assigns.
        [Fact]
        public void MainFrameFormResourcesGiveTypedLayoutValues()
        {
            var resources = new ResourceManager("Zalnodor.MainFrameForm", Assembly.Load("Zalnodor"));

            Assert.Equal(new Size(1000, 700), resources.GetObject("$this.ClientSize"));
            Assert.Equal(DockStyle.Fill, resources.GetObject("splitContainer_MainFrame.Dock"));
            Assert.Equal(4, resources.GetObject("tableLayoutPanelToolBar.ColumnCount"));
            Assert.Equal("&File", resources.GetString("mainMenu_FileMenu.Text"));
        }
    }
}
