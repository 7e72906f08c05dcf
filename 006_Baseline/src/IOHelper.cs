using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using Baseline.Localization;

namespace Baseline
{
    /// <summary>
    /// Helper class for I/O
    /// </summary>
    public class IOHelper
    {
        /// <summary>
        /// Returns the name of the directory of the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The name of the directory.</returns>
        public static string DirectoryName(string path)
        {
            // Name is the last segment of the path, for example "Run" for "C:\Out\Run"; a trailing
            // separator is ignored.
            var di = new DirectoryInfo(path);
            return di.Name;
        }

        /// <summary>
        /// Returns the name of the parent of <paramref name="path"/>.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The name of the parent directory, or an empty string if 
        /// the directory has no parent.</returns>
        public static string ParentDirectoryName(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            // A root such as "C:\" has no parent, so this gives an empty string.
            return (directoryInfo.Parent != null) ? directoryInfo.Parent.Name : "";
        }

        /// <summary>
        /// Determines whether [is directory] [the specified path].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if [is directory] [the specified path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Determines whether the specified path is a file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if the specified path is a file; otherwise, <c>false</c>.
        /// </returns>
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Creates zero, one or more subdirectories in a directory.
        /// </summary>
        /// <param name="directories"></param>
        /// <param name="directory"></param>
        public static void CreateSubDirectories(string[] directories, DirectoryInfo directory)
        {
            // Creating a subdirectory that already exists is not an error, so this call can be
            // repeated.
            for (int i = 0; i < directories.Length; i++)
                directory.CreateSubdirectory(directories[i]);
        }

        /// <summary>
        /// Determines whether all sub directories of the passed directory are in the given list.
        /// </summary>
        /// <param name="subDirectories"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static bool HasSubDirectories(string[] subDirectories, DirectoryInfo directory)
        {
            // This checks only that every subdirectory found is in the list; listed names that do
            // not exist do not matter, and an empty directory gives true.
            DirectoryInfo[] foundSubDirectories = directory.GetDirectories();
            List<string> subDirectoriesToCheck = new List<string>(subDirectories);
            for (int i = 0; i < foundSubDirectories.Length; i++)
            {
                // The name comparison here is case-sensitive, unlike the Windows file system.
                if (subDirectoriesToCheck.IndexOf(foundSubDirectories[i].Name) == -1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether [has sub directories with prefix] [the specified path].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>
        ///   <c>true</c> if [has sub directories with prefix] [the specified path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasSubDirectoriesWithPrefix(string path, string prefix)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (!directory.Exists)
                return false;
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                // StartsWith without a StringComparison compares with the current culture and is
                // case-sensitive; an empty prefix matches any subdirectory.
                if (subDirectory.Name.StartsWith(prefix))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Subs the directories with prefix.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns></returns>
        public static List<string> SubDirectoriesWithPrefix(string path, string prefix)
        {
            List<string> res = new List<string>();
            DirectoryInfo directory = new DirectoryInfo(path);
            // A missing directory gives null, while an existing directory with no matches gives an
            // empty list, so callers must tell the two apart.
            if (!directory.Exists)
                return null;
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                if (subDirectory.Name.StartsWith(prefix))
                    res.Add(subDirectory.Name);
            }
            return res;
        }


        /// <summary>
        /// Copies the complete source directory to the destinationdirectory. 
        /// </summary>
        /// <param name="source">The source directory</param>
        /// <param name="destination">The destination directory</param>
        /// <param name="overwrite">If the file has to be overwritten</param>
        /// <param name="renameListDictionary">key: source filename; value: destination filename</param>
        public static void CopyDirectory(string source, string destination, bool overwrite, IDictionary<string,string> renameListDictionary)
        {
            DirectoryInfo sourceDir = (new DirectoryInfo(source));
            DirectoryInfo destDir = (new DirectoryInfo(destination));

            if (!sourceDir.Exists)
                throw new BaselineException(Baseline_Util.ErrorSourceDirNotExist);
            if (!destDir.Exists)
                destDir.Create();

            // copy all files
            FileInfo[] files = sourceDir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                // The rename map is keyed on the file name alone and applies at every depth of the
                // recursion, so a name listed in it is renamed in every folder.
                if (renameListDictionary == null || !renameListDictionary.ContainsKey(files[i].Name))
                    files[i].CopyTo(Path.Combine(destDir.FullName, files[i].Name), overwrite);
                else if (renameListDictionary.ContainsKey(files[i].Name))
                    files[i].CopyTo(Path.Combine(destDir.FullName, renameListDictionary[files[i].Name]), overwrite);
            }

            // copy all directories (recursively)
            DirectoryInfo[] dirs = sourceDir.GetDirectories();
            for (int i = 0; i < dirs.Length; i++)
            {
                string newPath = Path.Combine(destDir.FullName, dirs[i].Name);
                // Each subdirectory is copied to a folder of the same name under the destination
                // and created there if needed.
                CopyDirectory(dirs[i].FullName, newPath, overwrite, renameListDictionary);
            }
        }

        /// <summary>
        /// Copies the complete source directory to the destinationdirectory. 
        /// </summary>
        /// <param name="source">The source directory</param>
        /// <param name="destination">The destination directory</param>
        /// <param name="overwrite">If the file has to be overwritten</param>
        public static void CopyDirectory(string source, string destination, bool overwrite)
        {
            CopyDirectory(source, destination, overwrite, null);
        }
        
        /// <summary>
        /// Creates a new text file.
        /// </summary>
        /// <param name="path"></param>
        public static void CreateFile(string path)
        {
            FileInfo fi = new FileInfo(path);
            // Create returns an open stream, which is closed at once so the file is not held open;
            // an existing file is cut to zero length.
            fi.Create().Close();
        }

        /// <summary>
        /// Copies the specified file from the source directory to the destination directory.
        /// </summary>
        /// <param name="sourcePath">The full filepath from the source.</param>
        /// <param name="destinationPath">The full filepath to the destination.</param>
        public static void CopyFile(string sourcePath, string destinationPath)
        {
            new FileInfo(sourcePath).CopyTo(destinationPath, false);
        }

        /// <summary>
        /// Moves the specified file from source to destination.
        /// </summary>
        /// <param name="sourcePath">The full filepath from the source.</param>
        /// <param name="destinationPath">The full filepath to the destination.</param>
        public static void MoveFile(string sourcePath, string destinationPath)
        {
            System.IO.File.Move(sourcePath, destinationPath);
        }

        /// <summary>
        /// Copies the specified file from the source directory to the destination directory.
        /// </summary>
        /// <param name="sourcePath">The full filepath from the source.</param>
        /// <param name="destinationPath">The full filepath to the destination.</param>
        /// <param name="overwrite">If the file has to be overwritten</param>
        /// <returns>If the file has been copied successfully</returns>
        public static bool CopyFile(string sourcePath, string destinationPath, bool overwrite)
        {
            try 
            { 
                FileInfo fi = new FileInfo(sourcePath);
                // Any failure, including a missing source, a missing target folder or an existing
                // target when overwrite is false, gives false and the reason is lost.
                fi.CopyTo(destinationPath, overwrite);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the directory contents.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="deleteContainingDirectory">If true, the path is also deleted</param>
        public static void DeleteDirectoryContents(string path, bool deleteContainingDirectory)
        {
            DeleteDirectoryContents((new DirectoryInfo(path)), deleteContainingDirectory);
        }

        /// <summary>
        /// Returns the last line of a text file
        /// </summary>
        /// <param name="textFilename"></param>
        public static string LastLine(string textFilename)
        {
            if (false == FileExists(textFilename))
            {
                return "";
            }

            string returnString;
            // The file is read as bytes, and only byte 10 (line feed) is treated as a line break,
            // which works for ASCII and UTF-8.
            using (FileStream fs = new FileStream(textFilename, FileMode.Open, FileAccess.Read))
            {
                fs.Seek(0, SeekOrigin.End);

                // It stops at the second line feed from the end, so a final line ending in a line
                // feed still counts as the last line. For "a\nb\n" the position lands just after
                // the first line feed, and the result is "b".
                int count = 0;
                long foundPosition = 0;
                //start at the end of the file
                while (count < 2)
                {
                    // If fewer than two line feeds are found, the start position stays 0 and the
                    // first line of the file is returned.
                    if (fs.Position == 0)
                    {
                        break;
                    }
                    fs.Position--;

                    //Read out the next 2 characters
                    int curChar = fs.ReadByte();
                    fs.Position--;

                    if (curChar == 10)
                    {
                        if (fs.Position + 1 < fs.Length)
                            foundPosition = fs.Position + 1;
                        count++;
                    }
                }

                // The StreamReader takes ownership of fs; the position is set before the first
                // read, so the reader has no buffered data yet.
                using (StreamReader sr = new StreamReader(fs) { BaseStream = { Position = foundPosition } })
                {
                    returnString = sr.ReadLine();
                    sr.Close();
                }
            }

            return returnString;
        }

        /// <summary>
        /// Determine if a directory is accesible and therefore deletable.
        /// </summary>
        /// <param name="path">The path.</param>
        public static bool CanDeleteDirectory(string path)
        {
            try
            {
                // This check deletes the directory in full when it can; on failure part of it may
                // already be gone.
                DeleteDirectoryContents(path, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the first following filepath which does not exist in the passed folderpath.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns></returns>
        public static string FindFollowingNonExistingPath(string folderPath)
        {
            int i = 1;
            string returnString = folderPath;
            do
            {
                // The number is joined straight onto the path, for example "C:\Out\Run" becomes
                // "C:\Out\Run1", then "Run2", until a name is found for which no directory exists.
                // An existing file with that name is not counted.
                returnString = String.Format("{0}{1}", folderPath, i);
                i++;
            } while (System.IO.Directory.Exists(returnString));
            return returnString;
        }

        /// <summary>
        /// Deletes the directory contents.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <param name="deleteContainingDirectory">If true, the containing directory is also deleted</param>
        /// <exception cref="IOException">Locked files can throw an IO exception</exception>
        private static void DeleteDirectoryContents(DirectoryInfo directory, bool deleteContainingDirectory)
        {
            if (!directory.Exists)
            {
                return;
            }

            if (deleteContainingDirectory)
            {
                // Delete(true) removes the whole tree at once; read-only files make it throw.
                directory.Delete(true);
                return;
            }

            // Empty out all the files
            foreach (FileInfo curFile in directory.GetFiles())
            {
                curFile.Delete();
            }

            // Clear out all the subdirectories
            foreach (DirectoryInfo curSubdir in directory.GetDirectories())
            {
                // Subdirectories are first emptied and then removed, because a plain Delete needs
                // an empty directory.
                DeleteDirectoryContents(curSubdir, deleteContainingDirectory);
                curSubdir.Delete();
            }
        }

        /// <summary>
        /// Deletes the file with path <paramref name="path"/>.
        /// </summary>
        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Returns the path of the specified file/directory path <paramref name="fileName"/>;
        /// </summary>
        /// <param name="fileName">the file or directory path name.</param>
        /// <returns></returns>
        public static string FilePath(string fileName)
        {
            // This gives the containing folder, for example "C:\Out" for "C:\Out\a.txt", and null
            // for a root path.
            return Path.GetDirectoryName(fileName);
        }

    }
}
