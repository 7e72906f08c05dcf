/*
 * Checks DataProtocol's static lookup of dataset properties by name, in any letter case and for an
 * unknown name, and the key and sort fields of the weir route and event datasets.
 */
using Xunit;

namespace Baseline.Core.Tests
{
    public class DataProtocolTests
    {
        [Theory]
        [InlineData("bedlevel_points", "elevation")]
        [InlineData("ELEVATED_LINE_ROUTES", "elevation")]
        [InlineData("measure_contour_polygons", "metadata")]
        public void DatasetPropertiesAreFoundByNameWhateverTheCase(string name, string featureDataset)
        {
            var properties = DataProtocol.GetDatasetPropertiesByDatasetName(name);

            // The lookup lowercases the name: for "ELEVATED_LINE_ROUTES" the dataset name is
            // "elevated_line_routes" and the full name "elevation\elevated_line_routes".
            Assert.Equal(name.ToLowerInvariant(), properties.DatasetName);
            Assert.Equal(featureDataset, properties.FeatureDatasetName);
            Assert.Equal(featureDataset + "\\" + name.ToLowerInvariant(), properties.FullName);
        }

        [Fact]
        public void UnknownDatasetGivesEmptyProperties()
        {
            // An unknown name gives properties with empty names instead of null or an exception.
            var properties = DataProtocol.GetDatasetPropertiesByDatasetName("no_such_class");

            Assert.Equal(string.Empty, properties.DatasetName);
            Assert.Equal(string.Empty, properties.FeatureDatasetName);
        }

        [Fact]
        public void RouteEventsAreKeyedOnTheRouteNumber()
        {
            Assert.Equal("NUMBER", DataProtocol.RouteFeatClsProps.RouteIdFieldName);
            Assert.Equal("elevated_line_events", DataProtocol.WeirsEvents.DatasetName);
            Assert.Equal("elevated_line_routes", DataProtocol.WeirsRoutes.DatasetName);
            // Events sort on route number and then measure, while routes sort on the number alone.
            Assert.Equal("NUMBER;MEASURE", DataProtocol.WeirsEvents.SortField);
            Assert.Equal("NUMBER", DataProtocol.WeirsRoutes.SortField);
        }
    }
}
