/*
 * Drives the Data management jobs end to end on the ArcMap host that Stand starts. Each test fills
 * a job's dialog through Dialog.Run, passes the returned values to the job's function, and checks
 * the resulting folders, geodatabase, settings and map. AddVariant and SetActiveVariant are shared
 * steps, and the merge tests also call AddVariant. Layers walks the map's layer tree so a test can
 * find the layers a variant adds. Activation compares a land variant's geodatabase with the
 * projection stored in the settings, so several tests set that projection first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace Baseline.Jobs.Tests
{
    /// <summary>
    /// The Data management menu's jobs, each from the values its dialog returns through its function, as the command
    /// does once the extension's check has let it through.
    /// </summary>
    [Collection("Jobs")]
    public class DataManagementJobsTests
    {
        /// <summary>
        /// The map that is checked is the focus map of the host's current document.
        /// </summary>
        private static IMap Map { get { return ((IMxDocument)Stand.Application.Document).FocusMap; } }

        internal static string AddVariant(string area, string name, bool measure = false, bool sea = false)
        {
            // Row 0 picks variant or measure by option index, row 1 is the sea box, and rows 2 and
            // 3 hold the area and the name. Dialog.Run returns what Execute hands to the command.
            var input = Dialog.Run(() => new FunctionAddVariantOrMeasureUI().Execute(),
                rows => rows.Choose(0, measure ? 1 : 0).Check(1, sea).Text(2, area).Text(3, name));
            new FunctionAddVariantOrMeasure().Execute(input);
            // Spaces are stripped from the name, matching the folder the function makes; for
            // example, "v 1" becomes v1.
            return Path.Combine(area, name.Replace(" ", ""));
        }

        internal static void SetActiveVariant(string variant, bool refresh = false, bool indices = true)
        {
            // The folder is typed with a trailing backslash, yet the settings later hold
            // ActiveVariantPath without one.
            var input = Dialog.Run(() => new FunctionSetActiveVariantUI().Execute(),
                rows => rows.Text(0, variant + "\\").Check(1, refresh).Check(2, indices));
            new FunctionSetActiveVariant().Execute(input);
        }

        [Fact]
        public void AddAreaMakesTheAreaFolderAndTakesOverTheDataDirectory()
        {
            var system = Stand.Start();
            var dataDir = Path.GetDirectoryName(Stand.NewArea());

            // The dialog itself strips the space, so its result already holds meusewest.
            var input = Dialog.Run(() => new FunctionAddAreaUI().Execute(), rows => rows.Text(0, dataDir).Text(1, "meuse west"));
            Assert.Equal(new List<string> { dataDir, "meusewest" }, input);
            new FunctionAddArea().Execute(input);

            Assert.True(Directory.Exists(Path.Combine(dataDir, "meusewest")));
            Assert.Equal(dataDir, system.Settings.DataDirectory);
        }

        [Fact]
        public void AddAreaRefusesAnExistingAreaAndADataDirectoryNotNamedBaseline()
        {
            Stand.Start();
            var area = Stand.NewArea("waal");
            var other = Stand.NewFolder("data");

            // An area that already exists is refused, and its path appears in the message.
            var exists = Assert.Throws<BaselineException>(() => new FunctionAddArea().Execute(new List<string> { Path.GetDirectoryName(area), "waal" }));
            Assert.Contains(area, exists.Message);
            // The same area name under a data directory not named baseline is refused, and no area
            // folder is made there.
            Assert.Throws<BaselineException>(() => new FunctionAddArea().Execute(new List<string> { other, "waal" }));
            Assert.False(Directory.Exists(Path.Combine(other, "waal")));
        }

        [Fact]
        public void AddVariantOrMeasureBuildsTheFolderTreeTheTemplateGeodatabaseAndAMeasuresEmptyLists()
        {
            Stand.Start();
            var area = Stand.NewArea();

            var variant = AddVariant(area, "v 1");
            var measure = AddVariant(area, "m1", measure: true);
            var sea = AddVariant(area, "s1", sea: true);

            Assert.Equal(Path.Combine(area, "v1"), variant);
            Assert.Equal(VariantDirState.Exists, VariantDataHelper.CheckStateVariantDir(variant));
            // The land variant's geodatabase gets the terrain from the template, under elevation.
            Assert.True(File.Exists(Path.Combine(variant, "baseline.gdb", "elevation", "elevation_model_terrain.terrain")));
            Assert.Equal(VariantType.Measure, VariantDataHelper.DetermineVariantType(measure));
            var lists = VariantDataHelper.VariantSubDirectory(measure, DataProtocol.Directories.Lijsten).FullName;
            // A new measure starts with empty erase and add lists.
            Assert.Equal("", File.ReadAllText(Path.Combine(lists, DataProtocol.Files.EraseList)));
            Assert.Equal("", File.ReadAllText(Path.Combine(lists, DataProtocol.Files.AddList)));
            Assert.True(VariantDataHelper.IsSeaVariant(sea));
            Assert.False(VariantDataHelper.IsSeaVariant(variant));
        }

        [Fact]
        public void AddSchematizationMakesItsFoldersInTheVariantAndNeedsAGridName()
        {
            Stand.Start();
            var area = Stand.NewArea();
            var variant = AddVariant(area, "v1");

            // Row 0, the model choice, stays at its default; the swan folder checked below shows
            // which model it selects.
            var input = Dialog.Run(() => new FunctionAddSchematizationUI().Execute(), rows => rows.Text(1, variant).Text(2, "grid a"));
            new FunctionAddSchematization().Execute(input);

            Assert.True(VariantDataHelper.IsSchematization(Path.Combine(variant, "models", "swan", "grida"), variant, ModelType.Swan));
            // An empty grid name is refused, and so is an area folder given in place of a variant.
            // The last assertion shows that no models folder was made in the area.
            Assert.Throws<BaselineException>(() => new FunctionAddSchematization().Execute(new List<string> { "Swan", variant, "" }));
            Assert.Throws<BaselineException>(() => new FunctionAddSchematization().Execute(new List<string> { "Swan", area, "gridb" }));
            Assert.False(Directory.Exists(Path.Combine(area, "models")));
        }
    
        [Fact]
        public void SetActiveVariantOpensItsGeodatabaseSetsIndicesAndAddsItsLayersFromTheTemplateLayerFile()
        {
            var system = Stand.Start();
            // Activation compares a land variant's geodatabase with this stored projection, as the
            // projection-rule test shows.
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = AddVariant(area, "v1");

            SetActiveVariant(variant);

            Assert.Equal(variant, system.Settings.ActiveVariantPath);
            var workspace = GdbWorkspaceHelper.OpenBaselineGdb(variant);
            var routes = ((IFeatureWorkspace)workspace).OpenFeatureClass("bridge_routes");
            // Activating with indices on leaves an index on NUMBER in bridge_routes.
            Assert.NotNull(routes.Indexes.FindIndexesByFieldName("NUMBER").Next());
            Assert.True(system.MapHelper.IsVariantOrMeasureInMap(variant));
            var layers = Layers(Map).ToList();
            // At least one feature layer must read from a workspace inside the variant folder,
            // which shows the added layers point at this variant.
            Assert.Contains(layers, l => l is IFeatureLayer && ((IFeatureLayer)l).FeatureClass != null
                && ((IDataset)((IFeatureLayer)l).FeatureClass).Workspace.PathName.StartsWith(variant));
        }

        [Fact]
        public void SetActiveVariantHoldsTheProjectionRule()
        {
            var system = Stand.Start();
            var area = Stand.NewArea();
            var land = AddVariant(area, "land");
            var sea = AddVariant(area, "sea", sea: true);

            system.Settings.Projection = "32631";
            // The land variant keeps its own projection while the settings move to another
            // projected code, so activation is refused.
            Assert.Throws<BaselineException>(() => SetActiveVariant(land));

            system.Settings.Projection = "28992";
            // The sea variant passes even though the settings hold 28992, because a sea variant is
            // held to 4326 instead.
            SetActiveVariant(sea);
            Assert.Equal(sea, system.Settings.ActiveVariantPath);

            // Once the sea geodatabase is given the settings' projected code, it breaks that rule,
            // so activation is refused.
            GdbWorkspaceHelper.SetGdbProjection(Path.Combine(sea, "baseline.gdb"), 28992);
            Assert.Throws<BaselineException>(() => SetActiveVariant(sea));
        }

        [Fact]
        public void SetActiveVariantClearsTheTemporaryMergedMeasuresUnlessItIsTheOneChosen()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = AddVariant(area, "v1");
            // A variant given the merged-measure directory name, made like any other.
            var merged = AddVariant(area, DataProtocol.Directories.MergedMeasure);

            SetActiveVariant(merged);
            Assert.True(VariantDataHelper.ExistsBaselineGdb(merged));
            SetActiveVariant(variant);
            // Activating another variant deletes the merged-measure geodatabase, which survived
            // while it was the variant chosen.
            Assert.False(VariantDataHelper.ExistsBaselineGdb(merged));
        }

        [Fact]
        public void SetActiveVariantRefusesAFolderWithSpacesOrWithoutGeodatabase()
        {
            Stand.Start();
            var area = Stand.NewArea();
            var spaced = Path.Combine(area, "with space");
            Directory.CreateDirectory(spaced);
            var empty = Path.Combine(area, "empty");
            Directory.CreateDirectory(empty);

            // The four values are the folder and three flags as text. A folder with a space and a
            // folder without a geodatabase are both refused.
            Assert.Throws<BaselineException>(() => new FunctionSetActiveVariant().Execute(new List<string> { spaced, "False", "false", "True" }));
            Assert.Throws<BaselineException>(() => new FunctionSetActiveVariant().Execute(new List<string> { empty, "False", "false", "True" }));
        }

        [Fact]
        public void SetProjectionStoresAProjectedSystemReprojectsTheTemplatesAndClearsAVariantInAnotherOne()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var variant = AddVariant(area, "v1");
            SetActiveVariant(variant);

            var chosen = ChooseProjection(32631);
            // Storing a new projected code reprojects the land templates and leaves the sea
            // template at 4326. It also clears the active variant, whose geodatabase is still in
            // the old projection.
            new FunctionSetProjection().Execute(chosen);

            Assert.Equal("32631", system.Settings.Projection);
            Assert.Equal("", system.Settings.ActiveVariantPath);
            var template = GdbWorkspaceHelper.OpenGdb(Path.Combine(system.Settings.UserTemplateVariantGdbPath));
            Assert.True(GdbWorkspaceHelper.CompareWorkspaceProjection(template, 32631));
            var seaTemplate = GdbWorkspaceHelper.OpenGdb(system.Settings.UserTemplateVariantSeaGdbPath);
            Assert.True(GdbWorkspaceHelper.CompareWorkspaceProjection(seaTemplate, 4326));

            var geographic = ChooseProjection(4326);
            // A geographic code is refused, and the stored projection stays as it was.
            Assert.Throws<BaselineException>(() => new FunctionSetProjection().Execute(geographic));
            Assert.Equal("32631", system.Settings.Projection);
            // Puts back 28992, because the settings are shared by every test in the collection.
            new FunctionSetProjection().Execute(ChooseProjection(28992));
        }

        /// <summary>The projection dialog with its button clicked and the code picked in the host's coordinate-system dialog.</summary>
        private static object ChooseProjection(int code)
        {
            // Picker becomes the host only while this dialog runs, so the code it returns answers
            // only this projection dialog.
            return new Picker { Code = code }.Run(() => new FunctionSetProjectionUI().Execute(), rows => rows.Click(0));
        }

        internal static IEnumerable<ILayer> Layers(IMap map)
        {
            // Walks the top-level layers in map order, each one followed depth-first by the layers
            // inside it.
            for (int i = 0; i < map.LayerCount; i++)
                foreach (var l in Flatten(map.get_Layer(i))) yield return l;
        }

        private static IEnumerable<ILayer> Flatten(ILayer layer)
        {
            // A group layer is yielded before its children, so both a group and its members can be
            // matched.
            yield return layer;
            var group = layer as ICompositeLayer;
            if (group != null)
                for (int i = 0; i < group.Count; i++)
                    foreach (var l in Flatten(group.get_Layer(i))) yield return l;
        }
    }
}
