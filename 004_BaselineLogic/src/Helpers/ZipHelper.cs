/*
 * Zip utilities: listing archive entries, checking whether the files of an archive exist under a
 * directory, extracting one archive with checks and logging, and extracting every zip under a
 * folder into the folder that holds it. Only file existence is compared; file content and size are
 * not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using log4net;

namespace Baseline.Logic.Helpers;

public static class ZipHelper
{
    public static List<ZipArchiveEntry> GetZipContent(string path)
    {
        using var archive = ZipFile.OpenRead(path);
        
        return archive.Entries.ToList();
    }

    /// <summary>
    /// Checks if all the content in the zipped file exists in the specified directory 
    /// </summary>
    public static bool CompareZipContent(string zipPath, string comparePath)
    {
        // Directory entries have an empty Name, so only file entries are checked.
        var zipContentPaths = GetZipContent(zipPath)
            .FindAll(zip => zip.Name != "")
            .ToList();
        var zipDirectoryContent = Directory.GetFiles(comparePath, "*", SearchOption.AllDirectories);

        foreach (var zipFile in zipContentPaths)
        {
            // Each entry is mapped to the absolute path where it would be extracted, for example
            // "a/b.txt" under C:\t becomes C:\t\a\b.txt, and matched against the files found on
            // disk. Extra files on disk do not affect the result.
            var zipFilePath = Path.GetFullPath(Path.Combine(comparePath, zipFile.FullName));

            if (!zipDirectoryContent.ToList().Contains(zipFilePath))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false, with a log entry, when the zip or the target directory is missing or when
    /// extraction throws; it never throws itself.
    /// </summary>
    public static bool UnZipTo(string zipPath, string targetDirectory, bool overwrite, ILog log)
    {
        if (!File.Exists(zipPath))
        {
            log.Error($"Could not unzip {zipPath} to {targetDirectory}, zip file does not exists");
            
            return false;
        }

        if (!Directory.Exists(targetDirectory))
        {
            log.Error($"Could not unzip {zipPath} to {targetDirectory}, directory does not exists");
            
            return false;
        }

        try
        {
            ZipFile.ExtractToDirectory(zipPath, targetDirectory, overwrite);
            
            return true;
        }
        catch (Exception e)
        {
            log.Error("Failed to unzip " + zipPath + " to " + targetDirectory, e);
            
            return false;
        }
    }

    /// <summary>
    /// This method can copy all zip files to its respective directory
    /// </summary>
    /// <param name="templatesPath">File directory path for .zip files</param>
    /// <param name="overwriteFiles">Overwrites already extracted files</param>
    public static void UnzipGdbFiles(string templatesPath, bool overwriteFiles = false)
    {
        LogLogic.Instance.Debug("Extracting files to " + templatesPath);

        try
        {
            // Each archive is extracted into the directory that contains it, and all subfolders
            // are searched.
            Directory.GetFiles(templatesPath, "*.zip", SearchOption.AllDirectories)
                .ToList().ForEach(zipFilePath =>
                {
                    var fileDirectory = Path.GetDirectoryName(zipFilePath);

                    if (fileDirectory != null)
                    {
                        var fullPath = Path.GetFullPath(fileDirectory);

                        if (!Directory.Exists(fullPath))
                        {
                            LogLogic.Instance.Debug("Creating directory " + fullPath);

                            Directory.CreateDirectory(fullPath);
                        }
                        
                        ZipFile.ExtractToDirectory(zipFilePath, fullPath, overwriteFiles);
                    }
                });
        }
        catch (IOException ex)
        {
            // Only IOException is caught and logged as a warning; archives after the failing one
            // are not extracted, and other exceptions reach the caller.
            LogLogic.Instance.Warn("UnzipGdbFiles warning", ex);
        }
    }
}
