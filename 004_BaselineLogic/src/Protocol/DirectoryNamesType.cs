/*
 * Maps a private set of directory keys to fixed lower-case folder names and exposes each one as a
 * read-only string property. Each getter looks its key up in a dictionary that the constructor
 * fills, so any instance returns the same names. MetaInfoLijsten is the only member that joins two
 * names into a nested relative path.
 */
using System.Collections.Generic;
using System.IO;

namespace Baseline.Logic.Protocol
{
  public class DirectoryNamesType
  {
    /// <summary>
    /// The enum is private, so callers only ever see the folder strings through the properties,
    /// never the keys.
    /// </summary>
    private enum DirectoryName
    {
      Baseline,
      Data,
      Bas2Fm,
      Export,
      Import,
      Invoer,
      Layers,
      Lijsten,
      CompareLijsten,
      Logs,
      MetaInfo,
      MergedMeasure,
      Modellen,
      Sobek,
      Source,
      Swan
    }
    /// <summary>
    /// Every enum member has an entry, so no getter can throw KeyNotFoundException; a new enum
    /// member needs a matching entry here or its getter will throw.
    /// </summary>
    private readonly Dictionary<DirectoryName, string> _directoryNames;
    public DirectoryNamesType()
    {
      // Several keys map to names that differ from the key: Bas2Fm gives "dflowfm", Invoer gives
      // "geometry", Lijsten gives "lists", CompareLijsten gives "regressietest" and Modellen gives
      // "models".
      _directoryNames = new Dictionary<DirectoryName,string>
                          {
          {
           DirectoryName.Baseline, "baseline"
          },
          {
           DirectoryName.Data, "data"
          },
          {
           DirectoryName.Bas2Fm, "dflowfm"
          },
          {
           DirectoryName.Export, "export"
          },
          {
           DirectoryName.Import, "import"
          },
          {
           DirectoryName.Invoer, "geometry"
          },
          {
           DirectoryName.Layers, "layers"
          },
          {
           DirectoryName.Lijsten, "lists"
          },
          {
           DirectoryName.CompareLijsten, "regressietest"
          },
          {
           DirectoryName.Logs, "logs"
          },
          {
            DirectoryName.MetaInfo, "metainfo"
          },
          {
            DirectoryName.MergedMeasure, "merged_measures"
          },
          {
            DirectoryName.Modellen, "models"
          },
          {
            DirectoryName.Sobek, "sobek"
          },
          {
            DirectoryName.Source, "source"
          },
          {
            DirectoryName.Swan, "swan"
          }
      };
    }

    public string Baseline
    {
      get { return _directoryNames[DirectoryName.Baseline]; }
    }

    public string Data
    {
      get { return _directoryNames[DirectoryName.Data]; }
    }

    public string Bas2Fm
    {
      get { return _directoryNames[DirectoryName.Bas2Fm]; }
    }

    public string Export
    {
      get { return _directoryNames[DirectoryName.Export]; }
    }

    public string Import
    {
      get { return _directoryNames[DirectoryName.Import]; }
    }

    public string Invoer
    {
      get { return _directoryNames[DirectoryName.Invoer]; }
    }

    public string Layers
    {
      get { return _directoryNames[DirectoryName.Layers]; }
    }

    public string Lijsten
    {
      get { return _directoryNames[DirectoryName.Lijsten]; }
    }

    public string CompareLijsten
    {
      get { return _directoryNames[DirectoryName.CompareLijsten];}
    }

    public string Logs
    {
      get { return _directoryNames[DirectoryName.Logs]; }
    }

    public string MetaInfo
    {
      get { return _directoryNames[DirectoryName.MetaInfo]; }
    }

    /// <summary>
    /// Path.Combine inserts the platform separator, so on Windows this yields "metainfo\lists" and
    /// on Unix "metainfo/lists". The result is relative and has no leading separator.
    /// </summary>
    public string MetaInfoLijsten
    {
      get { return Path.Combine( _directoryNames[DirectoryName.MetaInfo], _directoryNames[DirectoryName.Lijsten]); }
    }

    public string MergedMeasure
    {
      get { return _directoryNames[DirectoryName.MergedMeasure]; }
    }

    public string Modellen
    {
      get { return _directoryNames[DirectoryName.Modellen]; }
    }

    public string Sobek
    {
      get { return _directoryNames[DirectoryName.Sobek]; }
    }

    public string Source
    {
      get { return _directoryNames[DirectoryName.Source]; }
    }

    public string Swan
    {
      get { return _directoryNames[DirectoryName.Swan]; }
    }
  }
}
