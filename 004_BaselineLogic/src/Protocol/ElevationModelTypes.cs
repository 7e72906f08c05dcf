/*
 * Holds the string names of the elevation model kinds and fixed settings for the terrain model.
 * The constructor sets everything once, and the get-only properties cannot be changed afterwards.
 */
using System.Collections.Generic;

namespace Baseline.Logic.Protocol
{
  public class ElevationModelTypes
  {
    private readonly Dictionary<Elevationmodels, string> _elevationmodels;
    public enum Elevationmodels
    {
      None,
      Terrain,
    }

    public ElevationModelTypes()
    {
      _elevationmodels = new Dictionary<Elevationmodels, string>
                         {
                           {
                             Elevationmodels.None, "none"
                           },
                           {
                             Elevationmodels.Terrain, "terrain"
                           }
                         };

      // definitions of terrain elevation model
      TerrainFeatureDatasetname = "elevation";
      TerrainElevationmodelName = "elevation_model_terrain";
      // Kept as one literal of four quoted, semicolon-separated pairs; nothing here parses it, and
      // it shares the value 160 with MaxResolutionWindowSize only as a separate literal.
      TerrainWindowSizePyramidLevels = "'160 100001';'80 50001';'40 25001';'20 10001'";
      MaxResolutionWindowSize = 160;
      TerrainAveragePointSpacing = 10.0;
    }

    /// <summary>
    /// The enum is public, but its names are only available as text through these two getters.
    /// </summary>
    public string None
    {
      get { return _elevationmodels[Elevationmodels.None]; }
    }

    public string Terrain
    {
      get { return _elevationmodels[Elevationmodels.Terrain]; }
    }

    public string TerrainFeatureDatasetname { get; }

    public string TerrainElevationmodelName { get; }

    public string TerrainWindowSizePyramidLevels { get; }

    public int MaxResolutionWindowSize { get; }

    public double TerrainAveragePointSpacing { get; }
  }
}
