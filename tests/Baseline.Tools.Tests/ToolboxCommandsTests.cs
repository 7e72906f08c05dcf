/*
 * Clicks each toolbox command as the host would, then checks what it opened through the recording
 * tool dialog and which message boxes it showed. Clicked ties these together: it installs
 * ToolDialogs for the length of one click and answers message boxes while OnClick runs. It then
 * reduces the one opened tool to the toolbox file name and the tool name.
 */
using System;
using System.IO;
using System.Linq;
using Baseline.Commands;
using ESRI.ArcGIS.ADF.BaseClasses;
using Baseline.Jobs.Tests;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// The commands of the Preparation and Advanced Tools menus and the netCDF command: clicked in the host, each opens
    /// its named tool of the install folder's toolbox in the host's tool dialog; those that check a licence first show
    /// their refusal on this machine and open nothing.
    /// </summary>
    [Collection("Tools")]
    public class ToolboxCommandsTests
    {
        /// <summary>
        /// Returns null when nothing was opened; SingleOrDefault makes a second opened tool fail
        /// the test. boxes receives the texts of the message boxes that were clicked away.
        /// </summary>
        private static string Clicked(Type command, out System.Collections.Generic.List<string> boxes)
        {
            Stand.Start();
            // Disposing ToolDialogs puts the previous dialog host back, so each click is recorded
            // apart from the others.
            using (var dialogs = new ToolDialogs())
            {
                var item = (BaseCommand)Activator.CreateInstance(command);
                item.OnCreate(Stand.Application);
                // Every command must report itself enabled before the click, including those that
                // then refuse.
                Assert.True(item.Enabled);
                boxes = MessageBoxes.Answer(item.OnClick);
                var opened = dialogs.Opened.SingleOrDefault();
                return opened == null ? null : Path.GetFileName(opened.Item1) + "/" + opened.Item2;
            }
        }

        [Theory]
        [InlineData(typeof(CommandToolboxInput1), "routes2lines")]
        [InlineData(typeof(CommandToolboxInput2), "pointsonline")]
        [InlineData(typeof(CommandToolboxInput2a), "pointsonbridge")]
        [InlineData(typeof(CommandToolboxInput3), "getcrest")]
        [InlineData(typeof(CommandToolboxInput4), "gettoe")]
        [InlineData(typeof(CommandToolboxInput5), "breaklineInsidePolygon")]
        [InlineData(typeof(CommandToolboxInput6), "lines2routes")]
        [InlineData(typeof(CommandToolboxInput6a), "numberroutes")]
        [InlineData(typeof(CommandToolboxInput7), "restructurepoints")]
        [InlineData(typeof(CommandToolboxInput8), "createbounds")]
        [InlineData(typeof(CommandToolboxInput9), "updatekenmerk")]
        [InlineData(typeof(CommandToolboxInput11), "cleandatabase")]
        [InlineData(typeof(CommandToolboxInput10), "createlists")]
        [InlineData(typeof(CommandPreparationCreateLandUsePolygons), "createlanduse")]
        [InlineData(typeof(CommandToolboxFetch), "Strijklengtetool")]
        [InlineData(typeof(CommandToolboxInput12), "calibrationsections")]
        [InlineData(typeof(CommandBas2FmInput), "bas2fm2")]
        public void ToolboxCommandOpensItsToolOfBaselineToolsInTheToolDialog(Type command, string tool)
        {
            System.Collections.Generic.List<string> boxes;
            // Only the file name of the toolbox path is compared, so the install folder does not
            // matter.
            Assert.Equal("BaselineTools.tbx/" + tool, Clicked(command, out boxes));
            Assert.Empty(boxes);
        }

        [Theory]
        [InlineData(typeof(CommandToolboxInitialWaterLevel), "ArcInfo/Advanced license AND 3D Analyst are required for this function")]
        [InlineData(typeof(CommandToolboxSpecialElevation), "3D Analyst license required for this function")]
        [InlineData(typeof(CommandToolboxConverter), "3D Analyst license required for this function")]
        [InlineData(typeof(CommandBas2Fm), "3D Analyst license required for this function")]
        public void LicensedToolboxCommandShowsItsRefusalAndOpensNoTool(Type command, string refusal)
        {
            System.Collections.Generic.List<string> boxes;
            // The refusal is the only message box, and no tool dialog is opened.
            Assert.Null(Clicked(command, out boxes));
            Assert.Equal(new[] { refusal }, boxes);
        }
    }
}
