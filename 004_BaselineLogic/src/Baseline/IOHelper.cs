/*
 * Static file-system helpers that work directly on disk and share no state. They cover finding a
 * variant folder from a path, name-only comparison of folder contents, and recursive copy with
 * per-file renaming and skipped folders. They also cover recursive deletion, reading a file's last
 * line, and logging or reading whole text files. CopyDirectory and the private
 * DeleteDirectoryContents recurse through subfolders, and the public DeleteDirectoryContents only
 * wraps the private one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Baseline.Logic;
using Baseline.Logic.Helpers;

namespace Baseline
{
    public static class IOHelper
    {
        /// <summary>
        /// If the path contains "baseline.gdb" (case-sensitive), returns everything before it minus
        /// the separator just before it, so "C:\v1\baseline.gdb\x" gives "C:\v1". Otherwise it
        /// returns the input unchanged when the folder from
        /// GeodatabaseHelper.GetPathToBaselineDatabase exists for it, and null when it does not.
        /// </summary>
        public static string FindVariantPath(string inputPath)
        {
            if (inputPath.Contains("baseline.gdb"))
                return inputPath.Substring(0, inputPath.IndexOf("baseline.gdb") - 1);
            if (Directory.Exists(GeodatabaseHelper.GetPathToBaselineDatabase(inputPath))) return inputPath;
            return null;
        }

        public static bool ComparePaths(string path1, string path2)
        {
            // Both paths are made absolute before an ordinal, case-sensitive string comparison, so
            // a relative and an absolute form of one folder match. Differences in letter case or a
            // trailing separator do not match.
            return Path.GetFullPath(path1) == Path.GetFullPath(path2);
        }

        /// <summary>
        /// Compares only one level and one way: every subfolder and file name directly under
        /// basePath must also appear under comparePath. Extra entries in comparePath, nested levels
        /// and file contents are not checked. A missing folder makes GetDirectories throw.
        /// </summary>
        public static bool CompareDirectories(string basePath, string comparePath)
        {
            var dirInfo1 = new DirectoryInfo(basePath);
            var dirInfo2 = new DirectoryInfo(comparePath);

            var dirs1 = dirInfo1.GetDirectories().ToList();
            var dirs2 = dirInfo2.GetDirectories().ToList();

            //Check for missing directories.
            foreach (var baseSub in dirs1)
            {
                if (!dirs2.Exists(dir => dir.Name == baseSub.Name))
                    return false;
            }

            var files1 = dirInfo1.GetFiles().ToList();
            var files2 = dirInfo2.GetFiles().ToList();

            //Check for missing files.
            foreach (var baseFile in files1)
            {
                if (!files2.Exists(file => file.Name == baseFile.Name))
                    return false;
            }

            return true;
        }

        public static string DirectoryName(string path)
        {
            return new DirectoryInfo(path).Name;
        }

        public static string ParentDirectoryName(string path)
        {
            var parent = new DirectoryInfo(path).Parent;
            // A root folder has no parent, so an empty string is returned instead of null.
            if (parent == null) return "";
            return parent.Name;
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static void CreateSubDirectories(string[] directories, DirectoryInfo directory)
        {
            for (var i = 0; i < directories.Length; i++)
                directory.CreateSubdirectory(directories[i]);
        }

        /// <summary>
        /// Checks the reverse direction to the name suggests: every subfolder actually on disk must
        /// be in the list, while listed names absent on disk are ignored. An empty folder therefore
        /// yields true, and names are compared case-sensitively.
        /// </summary>
        public static bool HasSubDirectories(string[] subDirectories, DirectoryInfo directory)
        {
            var subDirectoriesInDirectory = directory.GetDirectories();
            var subDirectoriesList = new List<string>(subDirectories);

            for (var i = 0; i < subDirectoriesInDirectory.Length; i++)
                if (subDirectoriesList.IndexOf(subDirectoriesInDirectory[i].Name) == -1)
                    return false;
            return true;
        }

        public static bool HasSubDirectoriesWithPrefix(string path, string prefix)
        {
            var info = new DirectoryInfo(path);
            if (!info.Exists)
                return false;
            var directories = info.GetDirectories();
            foreach (var t in directories)
                if (t.Name.StartsWith(prefix))
                    return true;
            return false;
        }

        /// <summary>
        /// Returns null rather than an empty list when the path does not exist, so callers must
        /// tell the two apart.
        /// </summary>
        public static List<string> SubDirectoriesWithPrefix(string path, string prefix)
        {
            var result = new List<string>();
            var info = new DirectoryInfo(path);
            if (!info.Exists)
                return null;
            var directories = info.GetDirectories();
            result.AddRange(from DirectoryInfo dir in directories where dir.Name.StartsWith(prefix) select dir.Name);
            return result;
        }

        /// <summary>
        /// Copies all files of a directory and its subdirectories to a new location. 
        /// </summary>
        /// <param name="source">directory being copied, e.g. "c:/input/blahblah/specificDirectory".</param>
        /// <param name="destination">final destination, e.g. "c:/output/location/specific Directory".</param>
        /// <param name="overwrite">overwrite if subfiles/folders already exist at the destination location</param>
        public static bool CopyDirectory(ILog log, string source, string destination, bool overwrite = true,
            IDictionary<string, string> renameListDictionary = null, List<string> ignoreDirectories = null)
        {
            var dir = new DirectoryInfo(source);
            // The source must exist and must not be a drive root, since its parent is used in the
            // nesting check below.
            if (!dir.Exists || dir.Parent == null)
            {
                log.Error("Could not copy file, source folder is invalid");
                return false;
            }
            var destinationFolder = new DirectoryInfo(destination);
            if (destinationFolder.Parent == null)
            {
                log.Error("Could not copy file " + dir.Name + ", destination folder is invalid");
                return false;
            }
            // Refuses a copy onto itself (same parent and name, ignoring case) or into a folder
            // inside the source. For source "C:\a" and destination "C:\a\b", "C:\a\" is found in
            // the destination path, and copying would otherwise recurse into its own output.
            if (dir.Parent.FullName.Equals(destinationFolder.Parent.FullName, StringComparison.OrdinalIgnoreCase) &&
                dir.Name.Equals(destinationFolder.Name, StringComparison.OrdinalIgnoreCase)
            || destinationFolder.FullName.IndexOf(dir.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                log.Error("Could not copy file, source " + dir.FullName + " is a parent folder of the destination folder " + destinationFolder.FullName);
                return false;
            }
            // Matched against the source string exactly as passed; recursive calls pass each
            // subfolder's FullName, so nested entries must be full paths. A skipped folder still
            // counts as success.
            if (ignoreDirectories != null && ignoreDirectories.Contains(source))
            {
                log.Info($"Skipped copying {source} to {destination}, directory is ignored!");
                return true;
            }
            if (!destinationFolder.Exists)
            {
                destinationFolder.Create();
            }

            var files = dir.GetFiles();
            for (var i = 0; i < files.Length; i++)
            {
                // Rename keys are bare file names and apply at every depth of the tree. With
                // overwrite false, an existing target file makes CopyTo throw.
                if (renameListDictionary == null || !renameListDictionary.ContainsKey(files[i].Name))
                {
                    files[i].CopyTo(Path.Combine(destinationFolder.FullName, files[i].Name), overwrite);
                }
                else if (renameListDictionary.ContainsKey(files[i].Name))
                {
                    files[i].CopyTo(Path.Combine(destinationFolder.FullName, renameListDictionary[files[i].Name]), overwrite);
                }
            }

            var dirs = dir.GetDirectories();
            for (var i = 0; i < dirs.Length; i++)
            {
                var subpath = Path.Combine(destinationFolder.FullName, dirs[i].Name);
                // The result of each recursive call is ignored, so a subfolder that fails
                // validation only logs an error and the top-level call still returns true.
                CopyDirectory(log, dirs[i].FullName, subpath, overwrite, renameListDictionary, ignoreDirectories);
            }

            return true;
        }

        public static void CreateFile(string path)
        {
            var fi = new FileInfo(path);
            // Create opens a stream that is closed at once, leaving an empty (or truncated) file
            // with no open handle.
            fi.Create().Close();
        }

        public static void MoveFile(string sourcePath, string destinationPath)
        {
            File.Move(sourcePath, destinationPath);
        }

        public static bool CopyFile(string sourcePath, string destinationPath, bool overwrite = false)
        {
            try
            {
                var sourceFileInfo = new FileInfo(sourcePath);
                sourceFileInfo.CopyTo(destinationPath, overwrite);
            }
            catch (Exception)
            {
                // Every exception, including a missing source or an existing target without
                // overwrite, is reported only as false.
                return false;
            }
            return true;
        }

        public static void DeleteDirectoryContents(string path, bool deleteContainingDirectory = false)
        {
            DeleteDirectoryContents(new DirectoryInfo(path), deleteContainingDirectory);
        }

        public static string LastLine(string textFilename)
        {
            if (!FileExists(textFilename)) return "";

            string lastLine;
            using (var fileStream = new FileStream(textFilename, FileMode.Open, FileAccess.Read))
            {
                // Scans backward one byte at a time from the end until two '\n' bytes are seen or
                // the start is reached. Offset marks the byte after a newline, except a newline
                // that is the very last byte. For "ab\ncd\n" the final newline is passed over, the
                // one at index 2 sets offset 3, and "cd" is returned. Without the trailing newline
                // the result is the same.
                fileStream.Seek(0, SeekOrigin.End);
                var countOfReturns = 0;
                long offsetFromBeginning = 0;
                while (countOfReturns < 2)
                {
                    if (fileStream.Position == 0) break;
                    fileStream.Position--;
                    var c = fileStream.ReadByte();
                    fileStream.Position--;
                    if (c == '\n') // read toward first \n
                    {
                        if (fileStream.Position + 1 < fileStream.Length)
                            offsetFromBeginning = fileStream.Position + 1;
                        countOfReturns++;
                    }
                }
                var reader = new StreamReader(fileStream) {BaseStream = {Position = offsetFromBeginning}};
                // An empty file leaves offset 0 and ReadLine returns null, giving an empty string;
                // a '\r' before the newline is dropped by ReadLine.
                lastLine = reader.ReadLine() ?? "";
                reader.Close();
            }
            return lastLine;
        }

        /// <summary>
        /// Finds the following non existing path for given folder path
        /// </summary>
        public static string FindFollowingNonExistingPath(string folderPath)
        {
            var number = 1;
            string resultPath;
            do
            {
                // The counter is appended directly, so "C:\out\run" yields "C:\out\run1", then
                // "run2" if that folder exists. Only folders are checked, not files of the same
                // name.
                resultPath = $"{folderPath}{number}";
                number++;
            } while (Directory.Exists(resultPath));

            return resultPath;
        }

        private static void DeleteDirectoryContents(DirectoryInfo directory, bool deleteContainingDirectory)
        {
            if (!directory.Exists) return;
            if (deleteContainingDirectory)
            {
                // Recursive delete removes the folder itself along with everything in it.
                directory.Delete(true);
            }
            else
            {
                // Files go first, then each subfolder is emptied recursively before its own
                // non-recursive Delete, which would fail on a non-empty folder. The top folder is
                // kept.
                foreach (var fileInfo in directory.GetFiles()) fileInfo.Delete();
                foreach (var dirInfo in directory.GetDirectories())
                {
                    DeleteDirectoryContents(dirInfo, deleteContainingDirectory);
                    dirInfo.Delete();
                }
            }
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public static string FilePath(string fileName)
        {
            return Path.GetDirectoryName(fileName);
        }

        public static void FileToBaselineLog(string textfileFullname, string prefix, int maxNumberOfLines)
        {
            if (!string.IsNullOrEmpty(textfileFullname) && File.Exists(textfileFullname))
            {
                try
                {
                    using (var streamReader = new StreamReader(textfileFullname))
                    {
                        string line;
                        // A negative limit means no limit: l starts below the limit and is never
                        // incremented (e.g. -1 gives l = -2). A non-negative limit counts lines up
                        // from 0, so 0 logs nothing and 5 logs at most five lines.
                        var l = (maxNumberOfLines < 0) ? maxNumberOfLines - 1 : 0;
                        while (((line = streamReader.ReadLine()) != null) && l < maxNumberOfLines)
                        {
                            LogLogic.Instance.Info(prefix + line);
                            if (l > -1) l++;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only running out of memory is downgraded to a warning; any other read error
                    // propagates to the caller.
                    if (e is OutOfMemoryException)
                    {
                        LogLogic.Instance.Warn("Not enough memory to process file " + textfileFullname +
                                               ". Function will continue without adding entire file to the baseline log");
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        public static string FileToString(string filename)
        {
            var text = string.Empty;

            // Null, empty or missing file names give an empty string rather than an error.
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                using (var sr = File.OpenText(filename))
                {
                    text = sr.ReadToEnd();
                    sr.Close();
                }
            }

            return text;
        }
    }
}
