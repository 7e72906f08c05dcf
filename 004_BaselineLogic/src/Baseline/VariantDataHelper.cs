using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Baseline.Logic;
using Baseline.Logic.Data;
using Baseline.Logic.Exceptions;
using Baseline.Logic.Protocol;
using Baseline.Logic.Util;

namespace Baseline
{
    /// <summary>
    /// Helper class for working with variant directories and their subdirectories
    /// </summary>
    public static class VariantDataHelper
    {
        #region Private properties

        /// <summary>
        /// Variant data structure with directories that should be present in directory
        /// </summary>
        private static Tree<string> _variantDataStructure;

        /// <summary>
        /// Measure data structure with directories that should be present in directory
        /// </summary>
        private static Tree<string> _measureDataStructure;

        /// <summary>
        /// WAQUA/SWAN schematization data structure with directories that should be present in directory
        /// </summary>
        private static Tree<string> _waquaSwanSchematization;

        /// <summary>
        /// Sobek schematization data structure with directories that should be present in directory
        /// </summary>
        private static Tree<string> _sobekSchematization;

        #endregion

        #region Static constructor/destructor

        /// <summary>
        /// Builds the folder templates once per process; every lookup below walks these trees, so
        /// they must be filled before any path is resolved.
        /// </summary>
        static VariantDataHelper()
        {
            _variantDataStructure = new Tree<string>();
            _measureDataStructure = new Tree<string>();
            _waquaSwanSchematization = new Tree<string>();
            _sobekSchematization = new Tree<string>();
            // A failure while filling the trees is only logged, so later lookups may then find
            // nothing and return null or an empty path instead of throwing.
            try
            {
                InitVariantDataStructure();
                InitWaquaSwanSchematization();
            }
            catch (Exception e)
            {
                LogLogic.Instance.Error(e.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Initialisation of object
        /// </summary>
        public static void InitVariantDataStructure()
        {
            // Variants and measures share the data and metainfo branches; only variants get the
            // model branch.
            AddChildrenToTree(_variantDataStructure, true);
            AddChildrenToTree(_measureDataStructure, false);
        }

        /// <summary>
        /// Adds the standard subfolders under the given root; isVariant also adds the model
        /// folders, so measure trees never contain them.
        /// </summary>
        private static void AddChildrenToTree(Tree<string> treeDataStructure, bool isVariant)
        {
            var data = treeDataStructure.Children.Add(DataProtocol.Directories.Data);
            data.Children.Add(DataProtocol.Directories.Export);
            data.Children.Add(DataProtocol.Directories.Import);
            data.Children.Add(DataProtocol.Directories.Layers);
            data.Children.Add(DataProtocol.Directories.Source);

            var metainfo = treeDataStructure.Children.Add(DataProtocol.Directories.MetaInfo);
            // CompareLijsten sits below Lijsten, so a path search for it resolves one level deeper
            // than Lijsten.
            metainfo.Children.Add(DataProtocol.Directories.Lijsten).Children.Add(DataProtocol.Directories.CompareLijsten);
            metainfo.Children.Add(DataProtocol.Directories.Logs);

            if (isVariant)
            {
                var modellen = treeDataStructure.Children.Add(DataProtocol.Directories.Modellen);
                modellen.Children.Add(DataProtocol.Directories.Sobek);
                modellen.Children.Add(DataProtocol.Directories.Swan);
            }
        }

        /// <summary>
        /// Initialisation of object
        /// </summary>
        public static void InitWaquaSwanSchematization()
        {
            // A WAQUA schematization gets an Invoer folder holding output_locations; this is the
            // only schematization template filled.
            _waquaSwanSchematization.Children.Add(DataProtocol.Directories.Invoer)
                .Children.Add("output_locations");
        }

        /// <summary>
        /// Create data structure on given path
        /// </summary>
        /// <param name="directory">Variant directory</param>
        /// <param name="variantType">Type of variant</param>
        public static void CreateDataStructure(DirectoryInfo directory, VariantType variantType)
        {
            // Any type other than Variant, including Any, gets the measure layout.
            if (variantType == VariantType.Variant)
            {
                CreateDirectoryStructure(_variantDataStructure.Children, directory);
            }
            else
            {
                CreateDirectoryStructure(_measureDataStructure.Children, directory);
            }
        }

        /// <summary>
        /// Create directory structure on given path
        /// </summary>
        /// <param name="directories">Child directories</param>
        /// <param name="parentDirectory">Parent directory</param>
        private static void CreateDirectoryStructure(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (var child in directories)
            {
                // CreateSubdirectory succeeds when the folder already exists, so running this on a
                // partly built variant only fills in the missing folders.
                var newDirectory = parentDirectory.CreateSubdirectory(child.Value);
                CreateDirectoryStructure(child.Children, newDirectory);
            }
        }

        /// <summary>
        /// Create directory for schematization of given type
        /// </summary>
        /// <param name="variantDirectory">Variant directory where schematization directory should be created</param>
        /// <param name="gridName">Name of schematization</param>
        /// <param name="modelType">Type of schematization model</param>
        public static bool CreateSchematization(DirectoryInfo variantDirectory, string gridName, ModelType modelType)
        {
            // The model folder is found by matching the enum name to a tree node
            // case-insensitively, so only model types named like a folder in the variant tree
            // resolve to a real subfolder.
            var modelDirectory = ModelDirectory(variantDirectory, modelType);
            var currentPath = Path.Combine(modelDirectory.FullName, gridName);

            // An existing grid folder is left untouched and reported as false.
            if (Directory.Exists(currentPath)) return false;

            // WAQUA and SWAN share the template; other types (SFINCS) have no model folder in the
            // variant tree and no template, so no folder is created and the call returns false.
            switch (modelType)
            {
                case ModelType.WAQUA:
                case ModelType.SWAN:
                    CreateSchematization(_waquaSwanSchematization.Children, modelDirectory.CreateSubdirectory(gridName));
                    break;
                default:
                    return false;
            }
            return true;
        }

        private static void CreateSchematization(
            TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (var child in directories)
            {
                var newDirectory = parentDirectory.CreateSubdirectory(child.Value);
                CreateSchematization(child.Children, newDirectory);
            }
        }

        /// <summary>
        /// Check if schematization directory in variant
        /// </summary>
        /// <param name="pathToCheck">Directory that needs to be checked</param>
        /// <param name="variantPath">Path of variant directory</param>
        /// <param name="modelType">Type of schematization model</param>
        /// <returns></returns>
        public static bool IsSchematization(string pathToCheck, string variantPath, ModelType modelType)
        {
            DirectoryInfo modelDirectory = ModelDirectory(new DirectoryInfo(variantPath), modelType);
            DirectoryInfo parentCheck = new DirectoryInfo(pathToCheck);

            // True only when the checked folder is a direct child of the model folder; deeper
            // folders and the model folder itself give false.
            return string.Compare(
                       parentCheck.Parent?.FullName,
                       modelDirectory.FullName,
                       StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Get path for layers directory of given variant
        /// </summary>
        /// <param name="variantDirectory"></param>
        /// <returns></returns>
        public static string LayersDirectory(string variantDirectory)
        {
            // Example: with Layers under Data this yields "Data\Layers" (separator per platform),
            // joined onto the variant path.
            string layers = ModelPath(_variantDataStructure.Children, DataProtocol.Directories.Layers);
            return Path.Combine(variantDirectory, layers);
        }

        /// <summary>
        /// Gives path for one of Sobek or Swan directories in the given variant
        /// </summary>
        /// <param name="variantDirectory">Variant directory</param>
        /// <param name="modelType">Type of schematization model</param>
        private static DirectoryInfo ModelDirectory(DirectoryInfo variantDirectory, ModelType modelType)
        {
            string modelPath = ModelPath(_variantDataStructure.Children, modelType.ToString());
            return new DirectoryInfo(Path.Combine(variantDirectory.FullName, modelPath));
        }

        /// <summary>
        /// Create path for given directory
        /// </summary>
        /// <param name="directories">Child directories</param>
        /// <param name="directoryToSearch">Directory for which path needs to be created</param>
        /// <returns></returns>
        private static string ModelPath(TreeNodeList<string> directories, string directoryToSearch)
        {
            // Returns the path of the first node matching the name, relative to the tree root, or
            // an empty string when no node matches.
            string result = "";
            foreach (var child in directories)
            {
                if (string.Compare(child.Value, directoryToSearch, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    TreeNode<string> currentChild = child;
                    // Walks up to the root, prefixing each node; the node directly under the root
                    // is added without a leading separator, so the result is relative.
                    while (currentChild.Parent != null)
                    {
                        if (currentChild.Parent.Parent == null)
                        {
                            result = currentChild.Value + result;
                            break;
                        }

                        result = Path.DirectorySeparatorChar + currentChild.Value + result;
                        currentChild = currentChild.Parent;
                    }

                    return result;
                }

                // Depth-first: a match deeper in an earlier branch wins over a later sibling.
                result = ModelPath(child.Children, directoryToSearch);
                if (!string.IsNullOrEmpty(result))
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Check if all directories in correct data structure are present in the entered variant directory
        /// Doesn't check measure directories
        /// </summary>
        /// <param name="directory">Variant directory</param>
        public static bool DataStructureExists(DirectoryInfo directory)
        {
            // Only the variant template is checked, so a measure folder without the model folders
            // counts as missing.
            return DataStructureExists(_variantDataStructure.Children, directory);
        }

        private static bool DataStructureExists(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (var child in directories)
            {
                // Every template folder must exist, recursively; the first missing one ends the
                // check with false.
                var newDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (newDirectory.Exists)
                {
                    if (!DataStructureExists(child.Children, newDirectory))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        #region Checks and logging

        /// <summary>
        /// Checks active variant basic stuff to determine if throw, early terminate or continue by logging the results
        /// </summary>
        /// <param name="activeVariant"></param>
        /// <exception cref="BaselineException"></exception>
        public static void CheckActiveVariant(string activeVariant)
        {
            // Null or empty is rejected before the state check, which would otherwise report it as
            // Empty and only warn.
            if (string.IsNullOrEmpty(activeVariant))
            {
                throw new BaselineException(Logic.Properties.Messages.ErrorActiveVariantNotSpecified);
            }

            // Invalid and Empty only warn and continue, but the baseline.gdb check below still
            // throws when that folder is absent.
            switch (VariantDataHelper.CheckStateVariantDir(activeVariant))
            {
                case VariantDirState.Invalid:
                case VariantDirState.Empty:
                    LogLogic.Instance.Warn("If a measure was selected, it won't be possible to perform most functions on it");
                    break;
                case VariantDirState.NotExists:
                    throw new BaselineException(string.Format(
                            Logic.Properties.Messages.ErrorDirIsNotVariant, activeVariant));
                case VariantDirState.ContainsWhiteSpaces:
                    throw new BaselineException(string.Format(
                        Logic.Properties.Messages.ErrorDirContainsSpaces,
                        activeVariant));
            }

            if (!VariantDataHelper.ExistsBaselineGdb(activeVariant))
            {
                throw new BaselineException(string.Format(
                    Logic.Properties.Messages.ErrorBaselineGdbNotPresent, activeVariant));
            }
        }

        /// <summary>
        /// Determines the type of variant (RGF Measureload based measure or RGF normal)
        /// </summary>
        /// <param name="variantPath">Variant directory</param>
        public static VariantType DetermineVariantType(string variantPath)
        {
            // Lijsten is resolved from the template, not searched on disk, so a missing folder
            // means the type cannot be told.
            var directory = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten);

            bool containsAddList = false;
            bool containsEraseList = false;

            if (!directory.Exists)
            {
                return VariantType.Any;
            }

            foreach (var file in directory.GetFiles())
            {
                if (string.Compare(file.Name, DataProtocol.Files.EraseList, StringComparison.OrdinalIgnoreCase) == 0)
                    containsEraseList = true;
                if (string.Compare(file.Name, DataProtocol.Files.AddList, StringComparison.OrdinalIgnoreCase) == 0)
                    containsAddList = true;
                // Measure needs both the erase and add lists; either one alone still yields
                // Variant.
                if (containsAddList && containsEraseList)
                {
                    return VariantType.Measure;
                }
            }
            return VariantType.Variant;
        }

        /// <summary>
        /// Checks if the data directory is correct 
        /// </summary>
        public static DataDirState CheckDataDir(string path)
        {
            var info = new DirectoryInfo(path);
            // Only the folder name is compared with the Baseline name; its contents are never
            // checked, and Equal is the only success value this returns.
            if (string.Compare(info.Name, DataProtocol.Directories.Baseline, StringComparison.OrdinalIgnoreCase) != 0)
                return DataDirState.Invalid;

            return DataDirState.Equal;
        }

        /// <summary>
        /// Checks the state of the new variant and reports in the log
        /// </summary>
        /// <param name="inputDir">Variant directory</param>
        public static void CheckVariantDirAndInform(string inputDir)
        {
            VariantDirState dirState = CheckStateVariantDir(inputDir);

            // Invalid and Exists are not reported here.
            switch (dirState)
            {
                case VariantDirState.Empty:
                    LogLogic.Instance.Warn(string.Format(Logic.Properties.Messages.ErrorVariantEmpty, inputDir));
                    break;
                case VariantDirState.NotExists:
                case VariantDirState.ContainsWhiteSpaces:
                    LogLogic.Instance.Warn(string.Format(Logic.Properties.Messages.ErrorDirIsNotVariant, inputDir));
                    break;
            }
        }

        #endregion

        #region Directory operations

        /// <summary>
        /// Creates a new output directory
        /// </summary>
        /// <param name="inputDir">Input variant, relative to which we want to create the output variant</param>
        /// <param name="outputDirName">The new directory name of the output variant</param>
        /// <param name="areaPath"></param>
        /// <exception cref="BaselineException"></exception>
        public static DirectoryInfo CreateNewVariantDirectory(string inputDir, string outputDirName, out string areaPath)
        {
            var variantInfo = new DirectoryInfo(inputDir);
            // The new variant is created as a sibling of the input variant, in the same area
            // folder; Parent is null for a root path.
            DirectoryInfo areaInfo = variantInfo.Parent;
            string areaPathString = Path.Combine(areaInfo.FullName, outputDirName);

            // An existing target is refused rather than merged.
            if (Directory.Exists(areaPathString))
            {
                throw new BaselineException(string.Format(Logic.Properties.Messages.ErrorOutputDirExist, areaPathString));
            }

            var result = areaInfo.CreateSubdirectory(outputDirName);
            areaPath = areaInfo.FullName;
            return result;
        }

        /// <summary>
        /// Gets the area directory for a given variant directory (simple)
        /// (does not verify if the variant even exists)
        /// </summary>
        /// <param name="variantPath">The path of the variant</param>
        /// <returns>The path of the area</returns>
        public static string GetAreaDirForGivenVariantPath(string variantPath)
        {
            var variantInfo = new DirectoryInfo(variantPath);
            // Throws when the path is a drive root, since Parent is then null.
            return variantInfo.Parent.FullName;
        }

        public static VariantDirState CheckStateVariantDir(string path)
        {
            // Checks run in order: empty path, missing folder, spaces anywhere in the full path,
            // too shallow, then content.
            if (string.IsNullOrEmpty(path))
            {
                return VariantDirState.Empty;
            }

            var info = new DirectoryInfo(path);
            if (!info.Exists)
            {
                return VariantDirState.NotExists;
            }

            if (path.Contains(" "))
            {
                return VariantDirState.ContainsWhiteSpaces;
            }

            // A variant must sit at least two levels below a root, as in data\area\variant.
            if (info.Parent == null || info.Parent.Parent == null)
            {
                return VariantDirState.Invalid;
            }

            // May cover folders that just contain a single dir in it or even empty dirs, but as we
            // are determining the state, it is sort of as expected, to be empty, which then results
            // in refusal to do a bunch of stuff on non-initialized (or "correctly" initialized to the same effect)
            // data dirs
            var baselineGdb = new DirectoryInfo(Path.Combine(path, "baseline.gdb"));
            // A variant counts as filled when it has baseline.gdb or the full template folder set;
            // either one is enough.
            if (!baselineGdb.Exists && !DataStructureExists(info))
            {
                return VariantDirState.Empty;
            }

            return VariantDirState.Exists;
        }

        public static bool IsAreaDir(string path)
        {
            var info = new DirectoryInfo(path);
            if (!info.Exists)
            {
                return false;
            }

            // The parent of an area is taken as the data directory; a null parent is passed on as
            // a null path to CheckDataDir.
            var dataDir = info.Parent?.FullName;
            DataDirState dirState = CheckDataDir(dataDir);
            // CheckDataDir only returns Invalid or Equal, so the branch that changes the stored
            // data directory is not reached from here.
            switch (dirState)
            {
                case DataDirState.Empty:
                case DataDirState.NotEqual:
                    LogLogic.Instance.Info(
                        $"Data directory changed from '{LocalSettings.Instance.DataDirectory}' to '{dataDir}'");
                    LocalSettings.Instance.DataDirectory = dataDir;
                    break;
                case DataDirState.Invalid:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Walk the variant path upwards finding the first baseline directory and then return the directory directly below it
        /// </summary>
        public static string GetAreaDir(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            DirectoryInfo dir = variantDirectory;
            DirectoryInfo dataDir = null;

            // dir trails one level behind p, so when p is the Baseline folder dir is its direct
            // child, the area.
            for (DirectoryInfo p = variantDirectory.Parent; p != null; p = p.Parent)
            {
                if (CheckDataDir(p.FullName) == DataDirState.Equal)
                {
                    dataDir = p;
                    break;
                }

                dir = dir?.Parent;
            }

            // Null when no ancestor is named Baseline.
            if (dataDir == null)
            {
                return null;
            }

            return dir?.FullName;
        }

        /// <summary>
        /// Walk the variant path upwards finding the first baseline directory and then return the name of the directory directly below it
        /// </summary>
        public static string GetAreaName(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            DirectoryInfo dir = variantDirectory;
            DirectoryInfo dataDir = null;

            for (DirectoryInfo p = variantDirectory.Parent; p != null; p = p.Parent)
            {
                if (CheckDataDir(p.FullName) == DataDirState.Equal)
                {
                    dataDir = p;
                    break;
                }

                dir = dir?.Parent;
            }

            if (dataDir == null)
            {
                return null;
            }

            return dir?.Name;
        }

        public static string GetVariantName(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            if (variantDirectory.Parent == null || variantDirectory.Parent.Parent == null)
            {
                return null;
            }
            DirectoryInfo dir = variantDirectory;
            DirectoryInfo dataDir = null;

            // Search starts at the grandparent and dir still trails p, so the returned folder sits
            // two levels below Baseline, the variant under its area.
            for (DirectoryInfo p = variantDirectory.Parent.Parent; p != null; p = p.Parent)
            {
                if (CheckDataDir(p.FullName) == DataDirState.Equal)
                {
                    dataDir = p;
                    break;
                }

                dir = dir?.Parent;
            }

            if (dataDir == null)
            {
                return null;
            }

            return dir?.Name;
        }

        public static bool IsRoosterDir(string variantPath, string pathToCheck)
        {
            // Cheap prefix test first; the check is textual, so a sibling whose name starts with
            // the variant name also passes this step.
            if (pathToCheck.Length < variantPath.Length ||
                string.Compare(pathToCheck.Substring(0, variantPath.Length),
                    variantPath,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            List<string> searchKeys = new List<string>();
            DirectoryInfo variantDir = new DirectoryInfo(variantPath);
            DirectoryInfo directoryToCheck = new DirectoryInfo(pathToCheck);
            DirectoryInfo checkParent = directoryToCheck.Parent;

            // Collects the folder names between the variant and the checked path, outermost first;
            // the checked folder's own name is not included.
            while (checkParent != null)
            {
                // Stops at the first ancestor named like the variant, which may be a deeper folder
                // with the same name.
                if (string.Compare(checkParent.Name, variantDir.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }

                searchKeys.Insert(0, checkParent.Name);
                checkParent = checkParent.Parent;
            }

            int i = 0;
            var currentDirectories = _variantDataStructure.Children;
            // Every collected name must follow the template in order; folders below the template's
            // leaves are accepted once its children run out.
            while (currentDirectories != null && i < searchKeys.Count())
            {
                bool found = false;
                foreach (TreeNode<string> child in currentDirectories)
                {
                    if (string.Compare(child.Value, searchKeys[i], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        currentDirectories = child.Children;
                    }
                }
                if (!found)
                {
                    return false;
                }
                i++;
            }

            return true;
        }

        /// <summary>
        /// Get the directory of given subdirectory in a variant
        /// </summary>
        /// <param name="variantPath">Path to variant directory</param>
        /// <param name="subDirectoryName">Directory for which needs to be found</param>
        public static DirectoryInfo VariantSubDirectory(string variantPath, string subDirectoryName)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            return VariantSubDirectory(_variantDataStructure.Children, variantDirectory, subDirectoryName);
        }

        private static DirectoryInfo VariantSubDirectory(TreeNodeList<string> childDirectories,
            DirectoryInfo parentDirectory, string subDirectoryName)
        {
            foreach (var child in childDirectories)
            {
                // The path is built from the template only; the folder may not exist on disk.
                var newDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));

                if (string.Compare(child.Value, subDirectoryName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return newDirectory;
                }

                var result = VariantSubDirectory(child.Children, newDirectory, subDirectoryName);
                if (result != null)
                {
                    return result;
                }
            }

            // Null when the name is not in the variant template; callers that read FullName then
            // throw.
            return null;
        }

        /// <summary>
        /// Get the metainfo path
        /// </summary>
        /// <param name="variantPath">Path to variant directory</param>
        public static string GetMetaInfoPath(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            return FindDirInVariant(
                _variantDataStructure.Children,
                variantDirectory,
                DataProtocol.Directories.MetaInfo);
        }

        /// <summary>
        /// Get the log path
        /// </summary>
        /// <param name="variantPath">Path to variant directory</param>
        public static string GetLogPath(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            return FindDirInVariant(
                _variantDataStructure.Children,
                variantDirectory,
                DataProtocol.Directories.Logs);
        }

        private static string FindDirInVariant(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory,
            string dirName)
        {
            foreach (var child in childDirectories)
            {
                var newDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (string.Compare(child.Value, dirName, StringComparison.OrdinalIgnoreCase) == 0)
                    return newDirectory.FullName;
                var result = FindDirInVariant(child.Children, newDirectory, dirName);
                if (!string.IsNullOrEmpty(result))
                    return result;
            }

            // Returns null when the name is not found in the template.
            return null;
        }

        public static string SwanPath(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            var dir = VariantSubDirectory(_variantDataStructure.Children, variantDirectory, DataProtocol.Directories.Swan);
            // Throws if Swan is not in the template.
            return dir.FullName;
        }
        #endregion

        #region File operations

        /// <summary>
        /// Check if variant contains baseline.gdb
        /// </summary>
        /// <param name="path">Variant directory</param>
        public static bool ExistsBaselineGdb(string path)
        {
            return Directory.Exists(Path.Combine(path, DataProtocol.Files.BaselineGdb));
        }

        /// <summary>
        /// Check if "lijsten.upd" file exists in variant directory
        /// </summary>
        public static bool VariantBatchFileExists(string variantPath)
        {
            return File.Exists(Path.Combine(variantPath, DataProtocol.Files.VariantBatchFile));
        }

        /// <summary>
        /// Read variant names from the given batch file
        /// </summary>
        /// <param name="variantListPath">Path of the batch file</param>
        public static List<string> ReadVariantBatchFile(string variantListPath)
        {
            var results = new List<string>();

            if (!File.Exists(variantListPath))
                return results;

            using (var sr = new StreamReader(variantListPath))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Lines starting with '#' and empty lines are skipped; whitespace-only lines
                    // are kept as names.
                    if (!line.StartsWith('#') && !string.IsNullOrEmpty(line))
                    {
                        results.Add(line);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Write variant names in "lijsten.upd"
        /// </summary>
        /// <param name="areaPath">Parent directory of variants</param>
        /// <param name="variantNames">Names of variants that need to be written in file</param>
        public static void WriteVariantsToBatchFile(string areaPath, List<string> variantNames)
        {
            // An empty list leaves any existing batch file as it is.
            if (variantNames.Count == 0)
                return;

            var variantListPath = Path.Combine(areaPath, DataProtocol.Files.VariantBatchFile);
            // Overwrites any existing batch file.
            using (var sw = new StreamWriter(variantListPath))
            {
                foreach (var name in variantNames)
                {
                    sw.WriteLine(name);
                }
            }

            LogLogic.Instance.Debug($"Variant list written to {variantListPath}");
        }

        /// <summary>
        /// Write list of measures in a file "lijst.in"
        /// </summary>
        /// <param name="variantPath">Path to variant variantPath</param>
        /// <param name="measureNames">Names of measures that need to be written in file</param>
        /// <param name="topComment">Top comment if set, this will be included in the list.</param>
        public static void WriteAndReplaceMeasureList(string variantPath, List<string> measureNames, string topComment = "")
        {
            // Unlike the readers, this path is joined from constants and does not use the
            // template; the folder must already exist.
            var measureListFile = Path.Combine(variantPath,
                DataProtocol.Directories.MetaInfoLijsten, DataProtocol.Files.MeasureList);

            // replace file here
            File.WriteAllText(measureListFile, "");

            // write new content.
            using (var sw = new StreamWriter(measureListFile))
            {
                if (topComment != "")
                    sw.WriteLine(topComment);

                foreach (var name in measureNames)
                {
                    sw.WriteLine(name);
                }
            }
        }

        /// <summary>
        /// Write file RGF_SOMTYPE.lst for given parameters
        /// </summary>
        /// <param name="variantPath">Path to variant directory</param>
        /// <param name="parameters">Parameters that needs to be written in file</param>
        /// <param name="toCompareLijsten">Needs to be written in file for comparison of lijsten or not</param>
        public static void WriteRgfListFile(string variantPath, string[] parameters, bool toCompareLijsten)
        {
            var lijsten = VariantSubDirectory(
                variantPath,
                toCompareLijsten
                    ? DataProtocol.Directories.CompareLijsten
                    : DataProtocol.Directories.Lijsten);
            // Only the compare folder is created on demand; a missing Lijsten folder makes the
            // writer throw.
            if (toCompareLijsten && !lijsten.Exists)
            {
                lijsten.Create();
            }

            using (var sw = new StreamWriter(Path.Combine(lijsten.FullName, DataProtocol.Files.RgfList)))
            {
                foreach (var parameter in parameters)
                {
                    sw.WriteLine(parameter);
                }
            }
        }

        /// <summary>
        /// Read lijst.in in variant and get directories of measures in variant. It doesn't check lists with measures for compare lijsten
        /// </summary>
        /// <param name="variant">Reference to variant</param>
        /// <param name="measureList">List of measures in variant</param>
        /// <param name="fromCompareLijsten">Data needed from 'compare lijsten' or not</param>
        /// <returns>true - checking successful, false - checking not successful because some of directories were not found</returns>
        public static bool ReadMeasureFile(BaselineDirectory variant, out List<Measure> measureList,
            bool fromCompareLijsten)
        {
            measureList = new List<Measure>();

            var measureFileName = Path.Combine(VariantSubDirectory(variant.Path, DataProtocol.Directories.Lijsten).FullName,
                DataProtocol.Files.MeasureList);

            if (!File.Exists(measureFileName))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(string.Format(Logic.Properties.Messages.ErrorFileNotExist, measureFileName));
                }
                else
                {
                    return false;
                }
            }

            // Splits on '\n' and trims tab and '\r', so both Windows and Unix line endings are
            // read; spaces are not trimmed.
            var lines = IOHelper.FileToString(measureFileName).Split('\n');
            var chars = new[] { '\t', '\r' };
            for (var i = 0; i < lines.GetLength(0); i++)
            {
                var measureName = lines[i].Trim(chars);
                if (string.IsNullOrEmpty(measureName) || measureName.StartsWith('#'))
                    continue;

                // Text after '#' on a line is a comment and is cut off together with trailing
                // spaces.
                if (measureName.Contains('#'))
                {
                    measureName = measureName.Substring(0, measureName.IndexOf('#')).TrimEnd();
                }

                // Measure names are resolved relative to the variant, so "..\\m1" points to a
                // sibling folder of the variant.
                var measurePath = Path.GetFullPath(Path.Combine(variant.Path, measureName));
                if (Directory.Exists(measurePath))
                {
                    var measure = new Measure(measurePath, variant);
                    measureList.Add(measure);
                }
                else
                {
                    // The first missing measure stops the read; in the non-compare mode the list
                    // then holds only the measures found before it.
                    if (fromCompareLijsten)
                    {
                        throw new BaselineException(string.Format(Logic.Properties.Messages.ErrorMeasureNotFound, measurePath));
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks eraselist from variant
        /// </summary>
        /// <param name="measurePath">Path to measure</param>
        /// <param name="parameters">List of parameters from eraselist (available from 'rgf' and 'erase' functions)</param>
        public static bool ReadEraseListFile(string measurePath, out string[] parameters)
        {
            var result = ReadEraseListFile(measurePath, out var parametersList, true);
            parameters = parametersList.ToArray();
            return result;
        }

        /// <summary>
        /// Checks eraselist from variant
        /// </summary>
        /// <param name="variantPath">Path to variant</param>
        /// <param name="parameters">List of parameters from eraselist (available from 'rgf' and 'erase' functions)</param>
        /// <param name="fromCompareLijsten">Data needed from 'compare lijsten' or not</param>
        /// <returns>true - checking successful, false - checking not successful because some of directories were not found</returns>
        public static bool ReadEraseListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            // The variant path is always the first entry, ahead of the list lines, so even a read
            // that fails returns one item.
            parameters = new List<string>
            {
                variantPath
            };

            var eraseFile = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName,
                DataProtocol.Files.EraseList);
            if (!File.Exists(eraseFile))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(string.Format(Logic.Properties.Messages.ErrorFileNotExist, eraseFile));
                }
                else
                {
                    return false;
                }
            }

            using (var sr = new StreamReader(eraseFile))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!line.StartsWith('#') && !string.IsNullOrEmpty(line))
                    {
                        parameters.Add(line);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Checks addList from variant
        /// </summary>
        /// <param name="measurePath">Path to measure</param>
        /// <param name="parameters">List of parameters from appendlist (available from 'rgf' and 'append' functions)</param>
        public static bool ReadAppendListFile(string measurePath, out string[] parameters)
        {
            var result = ReadAppendListFile(measurePath, out var parametersList, true);
            parameters = parametersList.ToArray();
            return result;
        }

        /// <summary>
        /// Checks addList from variant
        /// </summary>
        /// <param name="variantPath">Path to variant</param>
        /// <param name="parameters">List of parameters from appendlist (available from 'rgf' and 'append' functions)</param>
        /// <param name="fromCompareLijsten">Data needed from 'compare lijsten' or not</param>
        /// <returns>true - checking successful, false - checking not successful because some of directories were not found</returns>
        public static bool ReadAppendListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            // The variant path is always the first entry, ahead of the list lines, so even a read
            // that fails returns one item.
            parameters = new List<string>
            {
                variantPath
            };

            var addFile = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName,
                DataProtocol.Files.AddList);
            if (!File.Exists(addFile))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(string.Format(Logic.Properties.Messages.ErrorFileNotExist, addFile));
                }
                else
                {
                    return false;
                }
            }

            using (var sr = new StreamReader(addFile))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!line.StartsWith('#') && !string.IsNullOrEmpty(line))
                    {
                        parameters.Add(line);
                    }
                }

                return true;
            }
        }
        #endregion
    }
}
