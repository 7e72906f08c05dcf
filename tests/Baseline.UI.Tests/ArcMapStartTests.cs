using System;
using System.Collections.Generic;
using System.Linq;
using ArcMap;
using Baseline;
using Baseline.Localization;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using Xunit;

namespace Baseline.UI.Tests
{
    /// <summary>
    /// The host's start path through the real classes: the extension is registered and loaded,
    /// enabling it is refused on this machine (no ArcGIS licence), the toolbar and its menus resolve,
    /// and only the commands without an extension check are enabled.
    /// </summary>
    public class ArcMapStartTests
    {
        /// <summary>The commands that open a toolbox tool and do not ask whether the extension is enabled.</summary>
        private static readonly string[] CommandsWithoutExtensionCheck =
        {
            "CommandToolboxInput1", "CommandToolboxInput2", "CommandToolboxInput2a", "CommandToolboxInput3",
            "CommandToolboxInput4", "CommandToolboxInput5", "CommandToolboxInput6", "CommandToolboxInput6a",
            "CommandToolboxInput7", "CommandToolboxInput8", "CommandToolboxInput9", "CommandToolboxInput10",
            "CommandToolboxInput11", "CommandToolboxInput12", "CommandPreparationCreateLandUsePolygons",
            "CommandToolboxFetch", "CommandToolboxInitialWaterLevel", "CommandToolboxSpecialElevation",
            "CommandToolboxConverter", "CommandBas2FmInput", "CommandBas2Fm"
        };

        [Fact]
        public void ExtensionStartsIsRefusedForWantOfLicenceAndItsToolbarResolves()
        {
            using (var window = new MainWindow())
            {
                var host = new ArcMapHost(window);
                window.Host = host;
                IntPtr handle = window.Handle;

                host.RegisterComponents(typeof(ArcMapExtension).Assembly);
                host.LoadExtensions();

                IExtension extension = host.Application.FindExtensionByName("BaselineArcMapExtension");
                Assert.IsType<ArcMapExtension>(extension);

                IList<string> refusals = host.EnableExtensions();
                Assert.Equal(new[] { Baseline_UI.Extension_ActivationError }, refusals);
                Assert.NotEqual(esriExtensionState.esriESEnabled, ((IExtensionConfig)extension).State);

                BaseToolbar toolbar = Assert.Single(host.CreateToolbars());
                Assert.IsType<ArcMapToolbar>(toolbar);
                var commands = new List<ICommand>();
                CollectCommands(host, toolbar.Items, commands);

                string[] enabled = commands.Where(c => c.Enabled).Select(c => c.GetType().Name).OrderBy(n => n).ToArray();
                Assert.Equal(CommandsWithoutExtensionCheck.OrderBy(n => n).ToArray(), enabled);
                Assert.Contains(commands, c => c is ToolShowCoordinates);
            }
        }

        /// <summary>Creates every item of a toolbar or menu as the host does; a ProgID that does not resolve throws.</summary>
        private static void CollectCommands(ArcMapHost host, IEnumerable<CommandBarItem> items, List<ICommand> commands)
        {
            foreach (CommandBarItem entry in items)
            {
                object item = host.CreateItem(entry.ProgId);
                var menu = item as BaseMenu;
                if (menu != null)
                    CollectCommands(host, menu.Items, commands);
                else
                    commands.Add((ICommand)item);
            }
        }
    }
}
