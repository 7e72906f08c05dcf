/*
 * Reads and writes per-variant metadata as JSON files under a variant's meta info directory: a
 * status record and a batch list, plus a plain text list of variant paths for the batch tool. Each
 * loader falls back to a new default object when the file is missing, unreadable or deserialises
 * to null, and each saver logs failures instead of throwing. The Refresh methods load the status,
 * change a field and save it again. RequiresProtocolCheck compares the stored edit and check
 * timestamps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ArcGIS.Desktop.Internal.Framework.Controls;
using Baseline.Logic.Data;
using Baseline.Logic.Data.Batch;
using Baseline.Logic.Extensions;
using Baseline.Logic.Protocol;

namespace Baseline.Logic.Helpers;

public static class MetainfoHelper
{
    public static string GetStatusPath(string variantPath)
    {
        return Path.Join(VariantDataHelper.GetMetaInfoPath(variantPath), DataProtocol.Files.StatusFile);
    }

    /// <summary>
    /// A missing file, a JSON "null" or a parse error all give GetNewStatus(); that default is
    /// returned but not written to disk.
    /// </summary>
    public static VariantStatus GetVariantStatus(string variantPath)
    {
        var statusFilePath = GetStatusPath(variantPath);

        if (File.Exists(statusFilePath))
        {
            try
            {
                using var statusStreamReader = File.OpenText(statusFilePath);
                
                var status = JsonSerializer.Deserialize<VariantStatus>(
                    statusStreamReader.ReadToEnd()
                );
                
                if (status != null)
                {
                    return status;
                }
            }
            catch (Exception ex)
            {
                LogLogic.Instance.Error("Failed to load status, returned a new status");
                LogLogic.Instance.Error(ex);
            }
        }

        return GetNewStatus();
    }

    public static void SaveVariantStatus(string variantPath, VariantStatus status)
    {
        try
        {
            var statusFilePath = GetStatusPath(variantPath);

            if (!File.Exists(statusFilePath))
            {
                File.Create(statusFilePath).Close();    
            }
            
            var json = JsonSerializer.Serialize(status);
            // WriteAllText replaces the whole file, so the serialized status is the complete new
            // content.
            File.WriteAllText(statusFilePath, json);
        }
        catch (Exception e)
        {
            LogLogic.Instance.Error("Failed to save status");
            LogLogic.Instance.Error(e);
        }
    }

    public static void RefreshVariantStatus(string variantPath)
    {
        var status = GetVariantStatus(variantPath);
        
        // Stamping LastEdit makes RequiresProtocolCheck return true until the protocol is recorded
        // again.
        status.LastEdit = DateTime.Now;
        
        SaveVariantStatus(variantPath, status);
    }

    public static void RefreshProtocolSatus(string variantPath, bool protocolPassed)
    {
        var status = GetVariantStatus(variantPath);

        status.LastProtocolResult = protocolPassed;
        status.LastProtocolCheckDate = DateTime.Now;
        
        SaveVariantStatus(variantPath, status);
    }

    public static bool RequiresProtocolCheck(string variantPath)
    {
        var status = GetVariantStatus(variantPath);

        // Example: an edit at 10:00 followed by a passed check at 10:05 gives false, and a new
        // edit at 10:10 gives true. A failed last check always gives true, which includes a fresh
        // status, whose result is false.
        return status.LastEdit >= status.LastProtocolCheckDate || !status.LastProtocolResult;
    }

    public static VariantStatus GetNewStatus()
    {
        // Each timestamp comes from its own DateTime.Now call, so LastEdit can be a tick later
        // than CreationDate.
        return new VariantStatus()
        {
            CreationDate = DateTime.Now,
            BaselineVersion = SystemLogic.GetVersionInfo(),
            LastEdit = DateTime.Now,
            LastProtocolCheckDate = DateTime.Now,
            LastProtocolResult = false
        };
    }

    public static string GetBatchFilePath(string variantPath)
    {
        // The batch file sits in the Lijsten subdirectory of the meta info directory.
        return Path.Join(
            VariantDataHelper.GetMetaInfoPath(variantPath), DataProtocol.Directories.Lijsten,
            DataProtocol.Files.BatchFile
        );
    }

    public static BatchList GetBatchList(string variantPath)
    {
        var batchFilePath = GetBatchFilePath(variantPath);
        
        if (File.Exists(batchFilePath))
        {
            try
            {
                using var fileReader = File.OpenText(batchFilePath);
            
                var batchList = JsonSerializer.Deserialize<BatchList>(fileReader.ReadToEnd());

                if (batchList != null)
                {
                    return batchList;
                }
            }
            catch (Exception ex)
            {
                LogLogic.Instance.Message(
                    "Failed to load batch list",
                    MessageType.OK
                );
                LogLogic.Instance.Error(ex);
            }
        }
        
        // The same fallback as for status: an empty BatchList is returned and not saved.
        return new BatchList();
    }

    public static void SaveBatchList(string variantPath, BatchList list)
    {
        try
        {
            var batchFilePath = GetBatchFilePath(variantPath);

            if (!File.Exists(batchFilePath))
            {
                File.Create(batchFilePath).Close();
            }

            var json = JsonSerializer.Serialize(list);

            File.WriteAllText(batchFilePath, json);
        }
        catch (Exception ex)
        {
            LogLogic.Instance.Message(
                "Faield to save batch list",
                MessageType.OK
            );
            LogLogic.Instance.Error(ex);
        }
    }

    /// <summary>
    /// Writes the current selected variants in the batch tool to a file
    /// </summary>
    public static string? SaveVariantList(List<string> variantPaths)
    {
        // An empty list writes nothing and returns null.
        if (!variantPaths.Any()) return null;

        try
        {
            // The list file goes into the parent of the first variant, one path per line; for
            // example, variants under C:\proj give C:\proj plus the batch file name. Null is
            // returned when there is no parent or when writing fails.
            var sourceDirectory = Directory.GetParent(variantPaths[0]);

            if (sourceDirectory != null)
            {
                var targetPath = Path.Join(
                    sourceDirectory.FullName,
                    DataProtocol.Files.VariantBatchFile
                );
            
                if (!File.Exists(targetPath))
                {
                    File.Create(targetPath).Close();
                }
            
                File.WriteAllLines(targetPath, variantPaths);
            
                return targetPath;
            }
        }
        catch (Exception ex)
        {
            LogLogic.Instance.Message(
                "Faield to save variant list",
                MessageType.OK
            );
            LogLogic.Instance.Error(ex);
        }

        return null;
    }

    public static List<string> GetVariantsToBatch(string path)
    {
        // Accepts either a variant batch file, which is read line by line, or one variant
        // directory that contains the baseline geodatabase folder; any other input gives an empty
        // list.
        if (path == null || path == string.Empty) return new List<string>();
        
        if (path.EndsWith(DataProtocol.Files.VariantBatchFile) && File.Exists(path))
        {
            return VariantDataHelper.ReadVariantBatchFile(path);
        }
        
        if (Directory.Exists(path))
        {
            if (Directory.Exists(Path.Join(path, DataProtocol.Files.BaselineGdb)))
            {
                return new List<string>() { path };
            }
        }

        return new List<string>();
    }

    public static string BatchFileFullName(string variantPath)
    {
        // Builds the path from the directory returned by VariantSubDirectory instead of from
        // GetMetaInfoPath, as GetBatchFilePath does.
        return Path.Combine(
            VariantDataHelper.VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName,
            DataProtocol.Files.BatchFile
        );
    }
}
