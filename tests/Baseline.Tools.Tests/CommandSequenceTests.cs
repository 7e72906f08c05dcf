using System;
using System.IO;
using Baseline.Commands;
using Baseline.Jobs.Tests;
using ESRI.ArcGIS.ADF.BaseClasses;
using Xunit;

namespace Baseline.Tools.Tests
{
    /// <summary>
    /// Commands clicked one after another, each through its dialog: a command that checks asks whether another function
    /// is still running only when the system log's last line shows one that never finished.
    /// </summary>
    [Collection("Tools")]
    public class CommandSequenceTests
    {
        private static bool ClickAsks(BaseCommand command, Action<Dialog.Rows> fill)
        {
            command.OnCreate(Stand.Application);
            var boxes = MessageBoxes.Answer(() => Dialog.Run(() => { command.OnClick(); return null; }, fill));
            return boxes.Contains(Localization.Baseline_UI.DlgMessageAbortFunction);
        }

        [Fact]
        public void CommandsRunWithoutAskingAfterFinishedOrRefusedFunctionsButAskAfterAnUnfinishedOne()
        {
            var system = Stand.Start();
            var dataDir = Path.GetDirectoryName(Stand.NewArea());
            // A new user's start: no active variant, and the logs as the extension's start leaves them (other tests run
            // functions without their commands).
            system.Settings.ActiveVariantPath = "";
            system.Log.FinishFunctionLogger();
            system.Log.FinishBatchLogger();
            system.Log.Info(EnumLogType.Core, "Extension initialized");

            Assert.False(ClickAsks(new CommandAddArea(), rows => rows.Text(0, dataDir).Text(1, "meuse")));
            var area = Path.Combine(dataDir, "meuse");
            Assert.False(ClickAsks(new CommandAddVariantOrMeasure(), rows => rows.Choose(0, 0).Check(1, false).Text(2, area).Text(3, "v1")));
            var variant = Path.Combine(area, "v1");
            Assert.False(ClickAsks(new CommandSetActiveVariant(), rows => rows.Text(0, variant + "\\").Check(1, false).Check(2, true)));
            Assert.Equal(variant, system.Settings.ActiveVariantPath.TrimEnd('\\'));
            // A refused area (it exists) ends its function too.
            Assert.False(ClickAsks(new CommandAddArea(), rows => rows.Text(0, dataDir).Text(1, "meuse")));
            Assert.False(ClickAsks(new CommandSetActiveVariant(), rows => rows.Text(0, variant + "\\").Check(1, false).Check(2, true)));

            system.Log.Info(EnumLogType.File, "Command Clip activated");
            Assert.True(ClickAsks(new CommandSetActiveVariant(), rows => rows.Text(0, variant + "\\").Check(1, false).Check(2, true)));
        }
    }
}
