/*
 * Maps a private key enum to fixed bare file names and exposes each one through a read-only
 * property. Every getter does a dictionary lookup on a table the constructor builds, so all
 * instances return identical names. None of the strings holds a directory part, so callers must
 * combine them with a folder themselves. Two property names do not match their key: AddList and
 * Bas2FmInputParametersList.
 */
using System.Collections.Generic;

namespace Baseline.Logic.Protocol
{
  public class FileNameTypes
  {
    /// <summary>
    /// There are 22 keys and 22 dictionary entries, and each key is read by exactly one property.
    /// </summary>
    private enum FileNames
    {
      BaselineGdb,
      BatchFile,
      VariantBatchFile,
      SwanList,
      EraseList,
      RgfList,
      AppendList,
      AssimilateMeasuresParametersList,
      MeasureList,
      ProtocolCheckLogFile,
      ContentCheckLogFile,
      SobekResultsCsvFile,
      SobekSchematizationCsvFile,
      SobekRoughnessFile,
      Sobek3RoughnessFile,
      SobekRoughnessMatrixFile,
      SobekGdbFile,
      SobekAfvoerFile,
      Bas2FmParametersList,
      InitialWaterLevelParametersList,
      NetCdfParams,
      StatusFile
    }
    /// <summary>
    /// Only the field reference is readonly; the dictionary stays private, so nothing outside the
    /// class can add or change entries.
    /// </summary>
    private readonly Dictionary<FileNames, string> _fileNames;
    /// <summary>
    /// A key added to the enum without an entry here makes its getter throw KeyNotFoundException on
    /// first access.
    /// </summary>
    public FileNameTypes()
    {
      _fileNames = new Dictionary<FileNames, string>
                   {
                     {
                       FileNames.BaselineGdb, "baseline.gdb"
                     },
                     {
                       FileNames.BatchFile, "batch_list.json"
                     },
                     {
                       FileNames.VariantBatchFile, "variant_list.txt"
                     },
                     {
                       FileNames.SwanList, "swan_list.txt"
                     },
                     {
                       FileNames.EraseList, "erase_list.txt"
                     },
                     {
                       FileNames.RgfList, "rgf_list.txt"
                     },
                     {
                       FileNames.AppendList, "append_list.txt"
                     },
                     {
                       FileNames.AssimilateMeasuresParametersList, "assim_measures_params.txt"
                     },
                     {
                       FileNames.MeasureList, "measure_list.txt" 
                     },
                     {
                       FileNames.ProtocolCheckLogFile, "ProtocolCheck.log"
                     },
                     {
                       FileNames.ContentCheckLogFile, "ContentCheck.log"
                     },
                     {
                       FileNames.SobekResultsCsvFile, "weirs.csv"
                     },
                     {
                       FileNames.SobekSchematizationCsvFile, "schematics.csv"
                     },
                     {
                       FileNames.SobekRoughnessFile, "deffrc.1"
                     },
                     {
                       FileNames.Sobek3RoughnessFile, "roughnesses.csv"
                     },
                     {
                       FileNames.SobekRoughnessMatrixFile, "vmatrix.1"
                     },
                     {
                       FileNames.SobekGdbFile, "basis.gdb"
                     },
                     {
                       FileNames.SobekAfvoerFile, "branch_discharge.csv"
                     },
                     {
                       FileNames.Bas2FmParametersList, "bas2fm_params.txt"
                     },
                     {
                       FileNames.InitialWaterLevelParametersList, "initialwaterlevel_params.txt"
                     },
                     {
                       FileNames.NetCdfParams, "netcdf_params.txt"
                     },
                     {
                       FileNames.StatusFile, "status.json"
                     }
                   };
    }

    public string BaselineGdb
    {
      get { return _fileNames[FileNames.BaselineGdb]; }
    }

    /// <summary>
    /// This is the only list name here with a .json extension; VariantBatchFile and the other lists
    /// use .txt.
    /// </summary>
    public string BatchFile
    {
      get { return _fileNames[FileNames.BatchFile]; }
    }

    public string VariantBatchFile
    {
      get { return _fileNames[FileNames.VariantBatchFile]; }
    }

    public string SwanList
    {
      get { return _fileNames[FileNames.SwanList]; }
    }

    public string EraseList
    {
      get { return _fileNames[FileNames.EraseList]; }
    }

    public string RgfList
    {
      get { return _fileNames[FileNames.RgfList]; }
    }

    /// <summary>
    /// The property name differs from the key: AddList reads the AppendList entry and returns
    /// "append_list.txt".
    /// </summary>
    public string AddList
    {
      get { return _fileNames[FileNames.AppendList]; }
    }

    public string AssimilateMeasuresParametersList
    {
      get { return _fileNames[FileNames.AssimilateMeasuresParametersList]; }
    }

    public string Bas2FmParametersList
    {
      get { return _fileNames[FileNames.Bas2FmParametersList]; }
    }
    
    /// <summary>
    /// This reads the NetCdfParams key, so it returns "netcdf_params.txt" and not the
    /// bas2fm_params.txt name that Bas2FmParametersList returns.
    /// </summary>
    public string Bas2FmInputParametersList
    {
      get { return _fileNames[FileNames.NetCdfParams]; }
    }

    public string InitialWaterLevelParametersList
    {
      get { return _fileNames[FileNames.InitialWaterLevelParametersList]; }
    }

    public string MeasureList
    {
      get { return _fileNames[FileNames.MeasureList]; }
    }

    /// <summary>
    /// Both log names use mixed case, unlike the other entries, which matters on case-sensitive
    /// file systems.
    /// </summary>
    public string ProtocolCheckLogFile
    {
      get { return _fileNames[FileNames.ProtocolCheckLogFile]; }
    }

    public string ContentCheckLogFile
    {
      get { return _fileNames[FileNames.ContentCheckLogFile]; }
    }

    public string SobekResultsCsvFile
    {
      get { return _fileNames[FileNames.SobekResultsCsvFile]; }
    }

    public string SobekSchematizationCsvFile
    {
      get { return _fileNames[FileNames.SobekSchematizationCsvFile]; }
    }

    /// <summary>
    /// Three roughness names differ in format: SobekRoughnessFile gives "deffrc.1",
    /// Sobek3RoughnessFile gives "roughnesses.csv" and SobekRoughnessMatrixFile gives "vmatrix.1".
    /// </summary>
    public string SobekRoughnessFile
    {
      get { return _fileNames[FileNames.SobekRoughnessFile]; }
    }

    public string Sobek3RoughnessFile
    {
      get { return _fileNames[FileNames.Sobek3RoughnessFile]; }
    }

    public string SobekRoughnessMatrixFile
    {
      get { return _fileNames[FileNames.SobekRoughnessMatrixFile]; }
    }

    public string SobekGdbFile
    {
      get { return _fileNames[FileNames.SobekGdbFile]; }
    }

    public string SobekAfvoerFile
    {
      get { return _fileNames[FileNames.SobekAfvoerFile]; }
    }

    /// <summary>
    /// The status file is JSON, like BatchFile, and the rest of the names are plain list or data
    /// files.
    /// </summary>
    public string StatusFile
    {
      get { return _fileNames[FileNames.StatusFile]; }
    }
  }
}
