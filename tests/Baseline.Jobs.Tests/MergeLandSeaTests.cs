/*
 * Runs merge land and sea from its dialog, with the clip polygon class picked through Picker, and
 * checks how far the job gets without Spatial Analyst. In a land-into-sea merge, the WGS84 polygon
 * is projected to the settings' projection and the sea variant's land use is clipped into
 * sea_CLIPPED_ls. The job then stops at the raster clip with a licensing refusal. The other test
 * checks refusals that come before any clipping: a land variant given as the sea variant, a
 * polygon in the wrong system for the direction, and land data in another projection.
 */
using System;
using System.IO;
using System.Linq;
using Baseline.Functions;
using NetTopologySuite.IO;
using Xunit;

namespace Baseline.Jobs.Tests
{
    /// <summary>
    /// Merge land and sea from the values its dialog returns through its function, as the command does once the
    /// extension's and its own licence checks have let it through.
    /// </summary>
    [Collection("Jobs")]
    public class MergeLandSeaTests
    {
        // The Amersfoort tower: 155000, 463000 in Amersfoort / RD New (28992), 5.38720621 E 52.15517440 N in WGS 84.
        private const string SeaPolygon = "POLYGON((5.38720621 52.1551744, 5.4 52.1551744, 5.4 52.17, 5.38720621 52.17, 5.38720621 52.1551744))";

        /// <summary>
        /// Rows 0 and 1 hold the land and sea variants, and row 2 picks the direction, with option
        /// 0 for land into sea. Row 3's button opens the catalog, which Picker answers with the
        /// polygon class.
        /// </summary>
        private static object MergeDialog(string land, string sea, bool landToSea, string clipClass)
        {
            return new Picker { Dataset = clipClass }.Run(() => new FunctionMergeLandAndSeaUI().Execute(),
                rows => rows.Text(0, land).Text(1, sea).Choose(2, landToSea ? 0 : 1).Click(3));
        }

        /// <summary>
        /// Builds a sea variant with one land-use polygon, sand, that overlaps the clip polygon.
        /// </summary>
        private static string SeaVariant(string area, string name)
        {
            var sea = DataManagementJobsTests.AddVariant(area, name, sea: true);
            Data.Add(sea, "roughness/land_use_polygons.fc", "1|POLYGON ((5.3 52.16, 5.5 52.16, 5.5 52.2, 5.3 52.2, 5.3 52.16))|sand");
            return sea;
        }

        [Fact]
        public void MergeLandIntoSeaProjectsThePolygonClipsTheSeaVariantAndStopsAtItsRasterClipWithoutSpatialAnalyst()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var land = ToolsJobsTests.LandVariant(area, "land");
            var sea = SeaVariant(area, "sea");

            // When land is merged into sea, the clip class is given in 4326.
            var input = MergeDialog(land, sea, true, Data.PolygonClass(4326, SeaPolygon + "|sea"));
            var refusal = Assert.Throws<BaselineException>(() => new FunctionMergeLandSea().Execute(input));

            Assert.Contains("ExtractByMask is not licensed", refusal.Message);
            // The projected copy lands in a clipping geodatabase under the area. Its first line is
            // the header with the srid, and its third line is the first row, whose second
            // tab-separated field is the WKT.
            var projected = File.ReadAllLines(Path.Combine(area, "clipping.gdb", "clip_polygons_PROJ.fc"));
            Assert.Contains("srid=28992", projected[0]);
            var corner = new WKTReader().Read(projected[2].Split('\t')[1]).Coordinates[0];
            // The polygon's first corner is the tower, so after projection it must round to the RD
            // coordinates in whole units.
            Assert.Equal(155000, corner.X, 0);
            Assert.Equal(463000, corner.Y, 0);
            var clipped = Path.Combine(area, "sea_CLIPPED_ls");
            // The single clipped row contains the clip polygon's corner 5.4 52.17, which shows the
            // sand polygon was cut by the clip polygon.
            Assert.Contains("5.4 52.17", Assert.Single(Data.Rows(clipped, "roughness/land_use_polygons.fc")));
            // The job stopped before the land variant was clipped.
            Assert.False(Directory.Exists(Path.Combine(area, "land_CLIPPED_ls")));
        }

        [Fact]
        public void MergeRefusesASeaVariantWithoutRasterAndAPolygonOrLandVariantInAnotherProjectionBeforeClipping()
        {
            var system = Stand.Start();
            system.Settings.Projection = "28992";
            var area = Stand.NewArea();
            var land = ToolsJobsTests.LandVariant(area, "land");
            var sea = SeaVariant(area, "sea");
            var wgs = Data.PolygonClass(4326, SeaPolygon + "|sea");
            // This polygon is in RD, which is used below where WGS84 is expected.
            var rd = Data.PolygonClass(28992, "POLYGON((155000 463000, 156000 463000, 156000 464000, 155000 463000))|land");

            // Passing the land variant as the sea variant is refused, and the message names that
            // folder.
            var notSea = Assert.Throws<BaselineException>(() => new FunctionMergeLandSea().Execute(MergeDialog(land, land, true, wgs)));
            Assert.Contains(land + " doesn't seem to be a sea variant", notSea.Message);
            // Merging land into sea needs the polygon in WGS84, while the other direction needs
            // the settings' code, 28992.
            Assert.Contains("WGS84", Assert.Throws<BaselineException>(() => new FunctionMergeLandSea().Execute(MergeDialog(land, sea, true, rd))).Message);
            Assert.Contains("28992", Assert.Throws<BaselineException>(() => new FunctionMergeLandSea().Execute(MergeDialog(land, sea, false, wgs))).Message);
            // Overwriting the roughness dataset's spatial reference file puts the land variant's
            // data in another projection.
            File.WriteAllText(Path.Combine(land, "baseline.gdb", "roughness", "_dataset.sr"), "3857");
            var otherProjection = Assert.Throws<BaselineException>(() => new FunctionMergeLandSea().Execute(MergeDialog(land, sea, true, wgs)));
            Assert.Contains("roughness spatial reference id: 3857", otherProjection.Message);

            // None of these refusals leaves a clipped variant folder in the area.
            Assert.Empty(Directory.GetDirectories(area, "*_CLIPPED_*"));
        }
    }
}
