using System.Configuration;
using System.IO;
using Baseline.Logic.Util;

namespace Baseline.Logic.Helpers;

/// <summary>
/// Installs template and executable archives from the install folder into per-user folders.
/// </summary>
public static class UserDataHelper
{
    /// <summary>
    /// This methods should be called *only* when logic has been configured.
    /// </summary>
    /// <exception cref="ConfigurationErrorsException"></exception>
    public static void InstallUserData()
    {
        PrepareFolders();
        // When user data is out of date every archive is extracted again, overwriting existing
        // files.
        InstallDirectories(LocalSettings.Instance.IsUserDataUpToDate());
    }

    #region Folders

    /// <summary>
    /// Prepare user files at common known places (e.g. %appdata%)
    /// </summary>
    public static void PrepareFolders()
    {
        var userQuarovanPath = LocalSettings.UserQuarovanPath;
        var userDataPath = LocalSettings.UserDataPath;

        if (!Directory.Exists(userQuarovanPath))
        {
            Directory.CreateDirectory(userQuarovanPath);
        }

        if (!Directory.Exists(userDataPath))
        {
            Directory.CreateDirectory(userDataPath);
        }
    }

    /// <summary>
    /// The same templates archive is extracted into both the user and the default templates
    /// folders.
    /// </summary>
    public static void InstallDirectories(bool upToDate)
    {
        // Get installedPath (i.e. lastInstallPath)
        var installPath = LocalSettings.Instance.InstalledTemplatesPath;

        // Copy this updated BaslineTools- install to user data dir
        var userPath = LocalSettings.TemplatesPath;
        InstallIfNeeded(installPath, userPath, !upToDate);

        // Copy this updated BaslineTools- install to user data dir
        var defTemplatesPath = LocalSettings.DefaultTemplatesPath;
        InstallIfNeeded(installPath, defTemplatesPath, !upToDate);

        // Get installedPath (i.e. lastInstallPath)
        var installExPath = LocalSettings.Instance.InstalledExecutablesPath;

        // Copy this updated BaslineTools- install to user data dir
        var userExPath = LocalSettings.ExecutablesPath;
        InstallIfNeeded(installExPath, userExPath, !upToDate);

        // The version is recorded even if one of the extractions failed, because InstallIfNeeded
        // only logs failures.
        if (!upToDate)
        {
            // Write current version to disk
            LocalSettings.Instance.UpdateConfig();
        }
    }

    /// <param name="zipPath">Source, for example [InstallDir]/templates.zip</param>
    /// <param name="targetPath">Target, for example, %appdata/Quarovan/BaselineTools/templates"</param>
    /// <param name="force">Install, even when targetpath exists</param>
    private static void InstallIfNeeded(string zipPath, string targetPath, bool force = false)
    {
        // A missing archive is logged and skipped, so the other installs still run.
        if (!File.Exists(zipPath))
        {
            LogLogic.Instance.Error("Failed to find " + zipPath + ". Please check your installation");
            
            return;
        }

        // Create targetPath if it doesn't exist
        if (!Directory.Exists(targetPath))
        {
            Directory.CreateDirectory(targetPath);
        }

        // The directory was just created, so the existence test never triggers here; extraction
        // happens when forced or when any archive file is missing on disk.
        if (force || !Directory.Exists(targetPath) || !ZipHelper.CompareZipContent(zipPath, targetPath))
        {
            if (ZipHelper.UnZipTo(zipPath, targetPath, true, LogLogic.Instance))
            {
                LogLogic.Instance.Info("Copied " + zipPath + " to " + targetPath);
            }
            else
            {
                LogLogic.Instance.Error("Failed to copy " + zipPath + " to " + targetPath);
            }
        }
    }

    #endregion
}
