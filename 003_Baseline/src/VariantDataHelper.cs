/*
 * Describes the fixed folder layout of a baseline variant and of a measure as in-memory string
 * trees, and uses them to create folders on disk and to find, check, read and write the list and
 * parameter files inside a variant. The static constructor fills the trees once. Name lookups then
 * search the variant tree depth-first, so a sub-folder is found by name wherever it sits in the
 * layout and not by a hard-coded path. The validation helpers walk up from a variant path to the
 * configured data directory, which must carry the baseline directory name, and two of them rewrite
 * that setting in the shared system settings as a side effect. The text-file helpers mostly treat
 * lines starting with # as comments and return false for a missing file, unless the caller asks
 * for an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resources = Baseline.Localization.Baseline_Core;

namespace Baseline
{
    public static class VariantDataHelper
    {
        /// <summary>
        /// Layout of a full variant: data and meta-info folders plus the model folders. Every name
        /// lookup in this class searches this tree, including lookups made for measures.
        /// </summary>
        private static Tree<string> _variantDataStructure;
        /// <summary>
        /// Layout of a measure: the same data and meta-info folders as a variant but no model
        /// folders. It is read only when folders are created.
        /// </summary>
        private static Tree<string> _measureDataStructure;
        /// <summary>
        /// Inner layout created inside a new schematization folder for the Waq model type.
        /// </summary>
        private static Tree<string> _waquaSwanSchematization;
        private static Tree<string> _sobekSchematization;

        /// <summary>
        /// Runs once before the class is first used, so the trees are filled before any public
        /// method reads them.
        /// </summary>
        static VariantDataHelper()
        {
            // init varible variantDataStructure
            _variantDataStructure = new Tree<string>();
            _measureDataStructure = new Tree<string>();
            _waquaSwanSchematization = new Tree<string>();
            _sobekSchematization = new Tree<string>();

            // Failures are logged and not rethrown. A throw here would surface as a
            // TypeInitializationException on every later use of the class; catching it keeps the
            // class usable with whatever nodes were added before the failure.
            try
            {
                // initialzation
                InitVariantDataStructure();
                InitWaquaSwanSchematization();
            }
            catch (Exception exc)
            {
                BaselineSystem.GetInstance().Log.Error(EnumLogType.General, exc.ToString());
            }
        }

        #region Tree Structure for variants

        /// <summary>
        /// Defines directorystructure variant
        /// </summary>
        public static void InitVariantDataStructure()
        {
            // Both trees are filled by the same routine, and the flag decides whether the model
            // folders are added.
            AddChildrenToTree(_variantDataStructure, true);
            AddChildrenToTree(_measureDataStructure, false);
        }

        /// <summary>
        /// Adds the shared layout to the given tree: a data folder with four subfolders, and a
        /// meta-info folder with a list folder (which holds a nested compare-list folder) and a log
        /// folder. Add returns the new node, which is kept so that children can be hung below it.
        /// </summary>
        private static void AddChildrenToTree(Tree<string> treeDataStructure, bool isVariant)
        {
            // data
            var dataEntry = treeDataStructure.Children.Add(DataProtocol.Directories.Data);
            dataEntry.Children.Add(DataProtocol.Directories.Export);
            dataEntry.Children.Add(DataProtocol.Directories.Import);
            dataEntry.Children.Add(DataProtocol.Directories.Layers);
            dataEntry.Children.Add(DataProtocol.Directories.Source);
            // meta info
            var metaEntry = treeDataStructure.Children.Add(DataProtocol.Directories.MetaInfo);
            // The Add calls are chained, so the compare-list folder becomes a child of the list
            // folder and not of meta-info.
            metaEntry.Children.Add(DataProtocol.Directories.Lijsten).Children.Add(
                DataProtocol.Directories.CompareLijsten);
            metaEntry.Children.Add(DataProtocol.Directories.Logs);

            // modellen
            if (isVariant)
            {
                var modelEntry = treeDataStructure.Children.Add(DataProtocol.Directories.Modellen);
                modelEntry.Children.Add(DataProtocol.Directories.Sobek);
                modelEntry.Children.Add(DataProtocol.Directories.Swan);
            }
        }

        /// <summary>
        /// Defines directorystructure wave and suphys model variant
        /// </summary>
        public static void InitWaquaSwanSchematization()
        {
            // The waqua/swan layout is one input folder that holds an output-locations folder.
            // CreateSchematization copies it below each new Waq grid folder.
            var invoerEntry = _waquaSwanSchematization.Children.Add(DataProtocol.Directories.Invoer);
            invoerEntry.Children.Add("output_locations");
        }

        /// <summary>
        /// Creates a directory structure with baseline directory as root directory in xml
        /// </summary>
        /// <param name="directory">Root directory where structure should be created</param>
        public static void CreateDataStructure(DirectoryInfo directory, VariantType variantType)
        {
            // Any variant type other than Variant gets the measure layout, which has no model
            // folders.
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
        /// Recreates the tree on disk depth-first: each node becomes a subdirectory of its parent's
        /// directory, and then its own children are created inside it. CreateSubdirectory does not
        /// fail on a folder that already exists, so a partly built variant only gets its missing
        /// folders.
        /// </summary>
        private static void CreateDirectoryStructure(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> directoryNode in directories)
            {
                DirectoryInfo childDirectory = parentDirectory.CreateSubdirectory(directoryNode.Value);
                CreateDirectoryStructure(directoryNode.Children, childDirectory);
            }
        }

        /// <summary>
        /// Creates a new schematization structure for Waqua/Swan in a variant
        /// </summary>
        /// <param name="variantDirectory">Variant directory where new waqua/swan schematization should be created</param>
        /// <param name="gridName">Directoryname of new waqua-swan schematization</param>
        /// <param name="modelType">Type of model</param>
        public static void CreateSchematization(DirectoryInfo variantDirectory, string gridName, ModelType modelType)
        {
            // The model folder is found by matching the enum name against the variant tree. When
            // no node matches, ModelPath returns an empty string and Path.Combine yields the
            // variant folder itself.
            var modelDirectory = ModelDirectory(variantDirectory, modelType);
            var fullName = Path.Combine(modelDirectory.FullName, gridName);
            // An existing grid folder is refused, so a new schematization is never merged into an
            // old one.
            if (Directory.Exists(fullName))
            {
                throw new BaselineException(string.Format(Resources.ErrorSchematizationExist, fullName));
            }
            var schematizationDirectory = modelDirectory.CreateSubdirectory(gridName);

            // Only the Waq model type gets the inner input layout; any other model type gets an
            // empty grid folder.
            if (modelType == ModelType.Waq)
            {
                CreateSchematization(_waquaSwanSchematization.Children, schematizationDirectory);
            }
        }

        /// <summary>
        /// Same depth-first creation as CreateDirectoryStructure, applied to the schematization
        /// layout below the new grid folder.
        /// </summary>
        private static void CreateSchematization(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> directoryNode in directories)
            {
                DirectoryInfo childDirectory = parentDirectory.CreateSubdirectory(directoryNode.Value);
                CreateSchematization(directoryNode.Children, childDirectory);
            }
        }

        /// <summary>
        /// Determines wether a path is a schematization of the given model type
        /// </summary>
        /// <param name="pathToCheck">Path to check</param>
        /// <param name="variantPath">Path to variant</param>
        /// <param name="modelType">Model type</param>
        /// <returns>True when the path is a schematization</returns>
        public static bool IsSchematization(string pathToCheck, string variantPath, ModelType modelType)
        {
            // Compares the parent of the path with the model folder, not the path itself, so a
            // schematization is any folder directly inside the model folder. Example: with the
            // model folder at v1\M, v1\M\grid1 gives true, while v1\M\grid1\sub and v1\M give
            // false. A path without a parent gives a null left side, which never compares equal.
            var modelDirectory = ModelDirectory(new DirectoryInfo(variantPath), modelType);
            var parentDirectory = new DirectoryInfo(pathToCheck);

            return string.Compare(parentDirectory.Parent?.FullName, modelDirectory.FullName,
                StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Builds the layers folder path by appending the layers node's relative path from the tree
        /// to the given variant folder. The disk is not checked.
        /// </summary>
        public static string LayersDirectory(string variantDirectory)
        {
            var layersPath = ModelPath(_variantDataStructure.Children, DataProtocol.Directories.Layers);
            return Path.Combine(variantDirectory, layersPath);
        }

        private static DirectoryInfo ModelDirectory(DirectoryInfo variantDirectory, ModelType modelType)
        {
            var modelPath = ModelPath(_variantDataStructure.Children, modelType.ToString());
            return new DirectoryInfo(Path.Combine(variantDirectory.FullName, modelPath));
        }

        /// <summary>
        /// Searches depth-first for the first node named directoryToSearch (ignoring case) and
        /// rebuilds its path by walking Parent links upward. A node whose grandparent is null is
        /// prepended without a separator, every other node with one, and the walk stops at the
        /// first node that has no parent. Example: for a chain R, M, S where R has no parent, node
        /// S yields M\S.
        /// </summary>
        private static string ModelPath(TreeNodeList<string> directories, string directoryToSearch)
        {
            var modelPath = "";
            foreach (var directoryNode in directories)
            {
                if (string.Compare(directoryNode.Value, directoryToSearch, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var tempNode = directoryNode;
                    while (tempNode.Parent != null)
                    {
                        if (tempNode.Parent.Parent == null)
                        {
                            modelPath = tempNode.Value + modelPath;
                        }
                        else
                        {
                            var seperator = Path.DirectorySeparatorChar;
                            modelPath = seperator + tempNode.Value + modelPath;
                        }
                        tempNode = tempNode.Parent;
                    }
                    return modelPath;
                }
                // When this node does not match, its subtree is searched. A non-empty result ends
                // the search; otherwise the loop moves on to the next sibling. Matches are
                // therefore taken in pre-order, and the first one wins.
                modelPath = ModelPath(directoryNode.Children, directoryToSearch);
                if (!string.IsNullOrEmpty(modelPath))
                {
                    return modelPath;
                }
            }
            // Empty string when nothing in this list or below it matched.
            return modelPath;
        }

        /// <summary>
        /// Determines wether a variant structure exists
        /// </summary>
        /// <param name="directory">Directory to check</param>
        /// <returns>True when the variant structure exists</returns>
        public static bool DataStructureExists(DirectoryInfo directory)
        {
            // Checks against the variant layout only. A folder built from the measure layout has
            // no model folders and so fails unless those folders were added by other means.
            var structureExists = DataStructureExists(_variantDataStructure.Children, directory);

            return structureExists;
        }

        /// <summary>
        /// Every node of the tree must exist below parentDirectory, recursively, and the first
        /// missing folder returns false. An empty node list returns true, which is what ends the
        /// recursion at the leaves. Extra folders on disk are ignored.
        /// </summary>
        private static bool DataStructureExists(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> directoryNode in directories)
            {
                var childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, directoryNode.Value));
                if (childDirectory.Exists)
                {
                    // A missing nested folder gives false as well.
                    if (!DataStructureExists(directoryNode.Children, childDirectory))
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

        /// <summary>
        /// Checks wether the specified variant is an active variant
        /// </summary>
        /// <param name="activeVariant">Path to variant</param>
        public static void CheckActiveVariant(string activeVariant)
        {
            // The checks run in order (missing path, folder state, then the baseline gdb inside
            // the variant folder), and the first failure throws.
            var baseline = BaselineSystem.GetInstance();
            if (string.IsNullOrEmpty(activeVariant))
            {
                throw new BaselineException(Resources.ErrorActiveVariantNotSpecified);
            }

            // CheckStateVariantDir may also switch the data-directory setting to the variant's
            // grandparent as a side effect.
            var state = CheckStateVariantDir(activeVariant);
            switch (state)
            {
                // Invalid and Empty only log a warning and go on to the gdb check, so such folders
                // are accepted when that gdb exists.
                case VariantDirState.Invalid:
                case VariantDirState.Empty:
                    baseline.Log.Warn(EnumLogType.Gui,
                        "If a measure was selected, it won't be possible to perform most functions on it");
                    break;
                case VariantDirState.NotExists:
                    throw new BaselineException(string.Format(Resources.ErrorDirIsNotVariant, activeVariant));
                case VariantDirState.ContainsWhiteSpaces:
                    throw new BaselineException(string.Format(Resources.ErrorDirContainsSpaces,
                        activeVariant));
                // Exists, and any state without its own case, passes on without comment.
                default:
                    break;
            }

            // Checked for every state that did not throw, including Invalid and Empty.
            if (!ExistsBaselineGdb(activeVariant))
            {
                throw new BaselineException(string.Format(Resources.ErrorBaselineGdbNotPresent, activeVariant));
            }
        }

        /// <summary>
        /// A folder counts as a measure only when its list folder holds both the erase list and the
        /// add list, matched by file name ignoring case. Either file alone still counts as a
        /// variant. The list folder path comes from the variant layout, and GetFiles throws if that
        /// folder is not on disk.
        /// </summary>
        public static VariantType DetermineVariantType(string variantPath)
        {
            var directory = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten);
            bool eraseExists = false;
            bool addExists = false;
            foreach (var file in directory.GetFiles())
            {
                if (string.Compare(file.Name, DataProtocol.Files.EraseList, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    eraseExists = true;
                }
                if (string.Compare(file.Name, DataProtocol.Files.AddList, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    addExists = true;
                }
                // Returning as soon as both flags are set ends the scan early, and the order in
                // which files are listed does not matter.
                if (eraseExists && addExists)
                {
                    return VariantType.Measure;
                }
            }
            return VariantType.Variant;
        }

        /// <summary>
        /// Classifies a candidate data directory in order. It is Invalid when its last name segment
        /// differs from the baseline directory name, and Empty when no data directory is configured
        /// yet. Otherwise it is NotEqual or Equal, from a case-insensitive comparison of the path
        /// text with the setting. The path strings are compared as given, not as normalised paths.
        /// This method only reads the settings; callers decide whether to update them.
        /// </summary>
        public static DataDirState CheckDataDir(string path)
        {
            var directory = new DirectoryInfo(path);
            if (string.Compare(directory.Name, DataProtocol.Directories.Baseline, StringComparison.OrdinalIgnoreCase) !=
                0)
            {
                return DataDirState.Invalid;
            }
            var settings = BaselineSystem.GetInstance().Settings;
            if (string.IsNullOrEmpty(settings.DataDirectory))
            {
                return DataDirState.Empty;
            }
            if (string.Compare(path, settings.DataDirectory, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return DataDirState.NotEqual;
            }
            return DataDirState.Equal;
        }

        /// <summary>
        /// Turns CheckStateVariantDir's result into a logged error plus an exception for Empty,
        /// Invalid and NotExists, and Exists returns normally. States without a case, such as
        /// ContainsWhiteSpaces, fall out of the switch and return normally.
        /// </summary>
        public static void CheckVariantDirAndInform(string inputDir, BaselineLogger logger)
        {
            string message;
            var variantDirState = CheckStateVariantDir(inputDir);
            switch (variantDirState)
            {
                case VariantDirState.Exists:
                    break;
                case VariantDirState.Empty:
                    message = "Input directory '" + inputDir + "' is an empty variant directory";
                    logger.Error(EnumLogType.Gui, message);
                    throw new BaselineException(message);
                case VariantDirState.Invalid:
                case VariantDirState.NotExists:
                    message = "Input directory '" + inputDir + "' is not a variant directory";
                    logger.Error(EnumLogType.Gui, message);
                    throw new BaselineException(message);
            }
        }

        /// <summary>
        /// Creates the output folder next to the input folder, inside the input's parent, and
        /// passes that parent back as the area path. It throws before anything is created when that
        /// folder already exists. Example: input D:\d\A\v1 with name v2 creates D:\d\A\v2 and sets
        /// areaPath to D:\d\A.
        /// </summary>
        public static DirectoryInfo CreateNewVariantDirectory(string inputDir, string outputDirName, out string areaPath)
        {
            var firstDirectory = new DirectoryInfo(inputDir);
            var directory = firstDirectory.Parent;

            var newDirName = Path.Combine(directory.FullName, outputDirName);

            if (Directory.Exists(newDirName))
            {
                throw new BaselineException(string.Format(Resources.ErrorOutputDirExist, newDirName));
            }
            var newDirectory = directory.CreateSubdirectory(outputDirName);
            areaPath = directory.FullName;
            return newDirectory;
        }

        /// <summary>
        /// Takes the direct parent of the variant folder as the area folder, with no check against
        /// the data directory; GetAreaDir searches upward instead.
        /// </summary>
        public static string GetAreaDirForGivenVariantPath(string variantPath)
        {
            var varinatInfo = new DirectoryInfo(variantPath);
            return varinatInfo.Parent.FullName;
        }

        /// <summary>
        /// Checks in a fixed order and returns at the first hit: empty path, missing folder, a
        /// space anywhere in the path, fewer than two ancestors, a grandparent that is not the
        /// baseline directory, and then a variant with neither the template gdb nor the variant
        /// layout. Because existence is tested first, a missing path that contains spaces reports
        /// NotExists.
        /// </summary>
        public static VariantDirState CheckStateVariantDir(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return VariantDirState.Empty;
            }
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return VariantDirState.NotExists;
            }
            // Checks the whole path text, so a space in any ancestor folder name also gives
            // ContainsWhiteSpaces.
            if (path.Contains(" "))
            {
                return VariantDirState.ContainsWhiteSpaces;
            }
            //we do things a bit more complicated to create more meaningful error messages in the GUI
            var baseline = BaselineSystem.GetInstance();
            var settings = baseline.Settings;
            string baselineDir;
            // The expected nesting is data directory, then area, then variant, so the data
            // directory is the grandparent. A folder one level below a drive root, such as D:\v1,
            // has no grandparent and is Invalid.
            if ((directory.Parent != null) && (directory.Parent.Parent != null))
            {
                baselineDir = directory.Parent.Parent.FullName;
            }
            else
            {
                return VariantDirState.Invalid;
            }


            // Keeps the shared setting in step with the variant being checked: when no data
            // directory is set, or a different one is set, the grandparent becomes the data
            // directory. Later calls to CheckDataDir, GetAreaDir and the name helpers then compare
            // against this new value.
            var dirState = CheckDataDir(baselineDir);
            switch (dirState)
            {
                case DataDirState.Empty:
                    {
                        //if this is the first variant to be checked, then this is a sensible default behaviour
                        baseline.Log.Info(EnumLogType.Gui,
                            "Data directory changed from '" + settings.DataDirectory + "' to '" + baselineDir + "'");
                        settings.DataDirectory = baselineDir;
                        break;
                    }
                case DataDirState.NotEqual:
                    {
                        baseline.Log.Info(EnumLogType.Gui,
                            "Data directory changed from '" + settings.DataDirectory + "' to '" + baselineDir + "'");
                        settings.DataDirectory = baselineDir;
                        break;
                    }
                // A grandparent with another name ends the check here, before the settings or the
                // folder contents are touched.
                case DataDirState.Invalid:
                    {
                        baseline.Log.Warn(EnumLogType.Gui,
                            "The variant is not within a data directory called 'baseline' OR a measure was selected");
                        return VariantDirState.Invalid;
                    }
                default:
                    {
                        break;
                    }
            }

            // Either marker is enough: a template gdb folder inside the variant, or the full
            // variant layout as checked by DataStructureExists. The variant is Empty only when
            // both are missing.
            if (!new DirectoryInfo(Path.Combine(path, settings.TemplateGdb)).Exists &&
                !DataStructureExists(directory))
            {
                return VariantDirState.Empty;
            }


            return VariantDirState.Exists;
        }

        /// <summary>
        /// Runs the same data-directory check and setting update as CheckStateVariantDir, one level
        /// higher: an area folder must sit directly in the baseline directory. It returns false for
        /// a missing folder or when the parent is not named like the baseline directory. Empty and
        /// NotEqual first switch the setting to the parent, and Equal falls through to true.
        /// </summary>
        public static bool IsAreaDir(string path)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                return false;
            }
            //we do things a bit more complicated to create more meaningful error messages in the GUI
            var baseline = BaselineSystem.GetInstance();
            var settings = baseline.Settings;
            var baselineDir = directory.Parent?.FullName;

            var dirState = CheckDataDir(baselineDir);
            switch (dirState)
            {
                case DataDirState.Empty:
                    {
                        //if this is the first variant to be checked, then this is a sensible default behaviour
                        baseline.Log.Info(EnumLogType.Gui,
                            "Data directory changed from '" + settings.DataDirectory + "' to '" + baselineDir + "'");
                        settings.DataDirectory = baselineDir;
                        break;
                    }
                case DataDirState.NotEqual:
                    {
                        baseline.Log.Info(EnumLogType.Gui,
                            "Data directory changed from '" + settings.DataDirectory + "' to '" + baselineDir + "'");
                        settings.DataDirectory = baselineDir;
                        break;
                    }
                case DataDirState.Invalid:
                    {
                        return false;
                    }

            }

            return true;
        }

        /// <summary>
        /// Given a path to variant, determine the directory of the 'eigenlijke' area
        /// Example:
        /// In case of the Schelde-estuary, the variant directory will e.g contain "WestSchelde", and does not even contain the word "Schelde"...
        /// </summary>
        public static string GetAreaDir(string variantPath)
        {
            // Walks upward with two cursors one level apart: tempVarInfo is always the parent of
            // currentDirInfo. When tempVarInfo equals the configured data directory,
            // currentDirInfo is its child on the way to the variant, which is the area folder.
            // Example: with the data directory D:\d\baseline and the variant D:\d\baseline\A\v1,
            // the first step tests A (Invalid), the second tests baseline (Equal), and the result
            // is D:\d\baseline\A. Without a configured or matching data directory above the path,
            // the result is null.
            var variantInfo = new DirectoryInfo(variantPath);
            var currentDirInfo = variantInfo;
            DirectoryInfo areaInfo = null;
            var tempVarInfo = variantInfo.Parent;
            while (tempVarInfo != null)
            {
                var dataDirState = CheckDataDir(tempVarInfo.FullName);
                if (dataDirState == DataDirState.Equal)
                {
                    areaInfo = tempVarInfo;
                    break;
                }
                currentDirInfo = currentDirInfo?.Parent;
                tempVarInfo = tempVarInfo.Parent;
            }
            if (areaInfo == null)
            {
                return null;
            }
            if (currentDirInfo == null)
            {
                return null;
            }
            return currentDirInfo.FullName;
        }

        /// <summary>
        /// Same upward search as GetAreaDir but returns only the area folder's name, for example A
        /// for D:\d\baseline\A\v1.
        /// </summary>
        public static string GetAreaName(string variantPath)
        {
            var variantInfo = new DirectoryInfo(variantPath);
            var currentDirInfo = variantInfo;
            DirectoryInfo areaInfo = null;
            var tempVarInfo = variantInfo.Parent;
            while (tempVarInfo != null)
            {
                var dataDirState = CheckDataDir(tempVarInfo.FullName);
                if (dataDirState == DataDirState.Equal)
                {
                    areaInfo = tempVarInfo;
                    break;
                }
                currentDirInfo = currentDirInfo?.Parent;
                tempVarInfo = tempVarInfo.Parent;
            }
            if (areaInfo == null)
            {
                return null;
            }
            if (currentDirInfo == null)
            {
                return null;
            }
            return currentDirInfo.Name;
        }

        /// <summary>
        /// Starts the search one level higher than GetAreaDir while currentDirInfo stays at the
        /// given path, so the cursors are two levels apart and the result is the folder directly
        /// below the area. Example: for D:\d\baseline\A\v1\sub the first step tests A, the second
        /// tests baseline, and v1 is returned; for D:\d\baseline\A\v1 the first test already
        /// matches and v1 is returned. Paths with fewer than two ancestors give null.
        /// </summary>
        public static string GetVariantName(string variantPath)
        {
            var variantInfo = new DirectoryInfo(variantPath);
            if ((variantInfo.Parent == null) || (variantInfo.Parent.Parent == null))
            {
                return null;
            }
            var currentDirInfo = variantInfo;
            DirectoryInfo areaInfo = null;
            var tempVarInfo = variantInfo.Parent.Parent;
            while (tempVarInfo != null)
            {
                var dataDirState = CheckDataDir(tempVarInfo.FullName);
                if (dataDirState == DataDirState.Equal)
                {
                    areaInfo = tempVarInfo;
                    break;
                }
                currentDirInfo = currentDirInfo?.Parent;
                tempVarInfo = tempVarInfo.Parent;
            }
            if (areaInfo == null)
            {
                return null;
            }

            if (currentDirInfo == null)
            {
                return null;
            }

            return currentDirInfo.Name;
        }

        /// <summary>
        /// Determines wether a given output directory may contain rooster files
        /// </summary>
        public static bool IsRoosterDir(string variantPath, string pathToCheck)
        {
            // A quick text check runs first: pathToCheck must start with variantPath, ignoring
            // case, or it cannot lie inside the variant.
            if ((pathToCheck.Length < variantPath.Length) ||
                (string.Compare(pathToCheck.Substring(0, variantPath.Length), variantPath,
                    StringComparison.OrdinalIgnoreCase) != 0))
            {
                return false;
            }

            var directories = new List<string>();
            var variantInfo = new DirectoryInfo(variantPath);
            var childDirectory = new DirectoryInfo(pathToCheck);

            // Collects, outermost first, the folder names between the variant folder and
            // pathToCheck, leaving out pathToCheck's own name. It stops at the first ancestor
            // whose name equals the variant folder's name. Example: variant D:\d\v1 and
            // pathToCheck D:\d\v1\P\Q\out give [P, Q].
            var parentDirectory = childDirectory.Parent;
            while (parentDirectory != null)
            {
                if (string.Compare(parentDirectory.Name, variantInfo.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
                directories.Insert(0, parentDirectory.Name);
                parentDirectory = parentDirectory.Parent;
            }

            // The collected names must follow one branch of the variant layout level by level: P
            // must be a top-level node and Q one of P's children. A list that runs out first gives
            // true, including the empty list for a folder directly inside the variant. A name
            // missing at its level gives false.
            var curLevel = 0;
            var level = _variantDataStructure.Children;
            while (level != null && curLevel < directories.Count)
            {
                var found = false;
                foreach (var node in level)
                {
                    if (string.Compare(node.Value, directories[curLevel], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        level = node.Children;
                    }
                }
                if (!found)
                {
                    return false;
                }
                curLevel++;
            }

            return true;
        }

        /// <summary>
        /// Resolves a layout folder by name to its location below the given variant path, whether
        /// or not it exists on disk. Returns null when the name is not in the variant layout.
        /// </summary>
        public static DirectoryInfo VariantSubDirectory(string variantPath, string subDirectoryName)
        {
            var parentDirectory = new DirectoryInfo(variantPath);
            return VariantSubDirectory(_variantDataStructure.Children, parentDirectory, subDirectoryName);
        }

        /// <summary>
        /// Pre-order search that builds the candidate path while it descends: each node's name is
        /// combined onto its parent's directory, then compared by name ignoring case, before its
        /// children are searched.
        /// </summary>
        private static DirectoryInfo VariantSubDirectory(TreeNodeList<string> childDirectories,
            DirectoryInfo parentDirectory, string subDirectoryName)
        {
            foreach (var directoryNode in childDirectories)
            {
                var directory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, directoryNode.Value));
                if (string.Compare(directoryNode.Value, subDirectoryName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return directory;
                }
                var result = VariantSubDirectory(directoryNode.Children, directory, subDirectoryName);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as VariantSubDirectory with the name fixed to the log folder, returning its
        /// full path as a string, or null when the layout has no such node.
        /// </summary>
        public static string LogPath(string variantPath)
        {
            var datasetViewer = new DirectoryInfo(variantPath);
            return LogPath(_variantDataStructure.Children, datasetViewer);
        }

        private static string LogPath(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory)
        {
            foreach (var directoryNode in childDirectories)
            {
                var directory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, directoryNode.Value));
                if (string.Compare(directoryNode.Value, DataProtocol.Directories.Logs, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return directory.FullName;
                }
                var result = LogPath(directoryNode.Children, directory);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the Swan model folder from the variant layout and returns its full path without
        /// checking that it exists.
        /// </summary>
        public static string SwanPath(string variantPath)
        {
            var variantDirectory = new DirectoryInfo(variantPath);
            var swanDirectory = VariantSubDirectory(_variantDataStructure.Children, variantDirectory, DataProtocol.Directories.Swan);
            return swanDirectory.FullName;
        }

        /// <summary>
        /// Returns true when the given area has baseline-data
        /// </summary>
        /// <returns></returns>
        public static bool ExistsGivenBaselineDataset(string variantPath, string datasetName)
        {
            // Opens the variant's baseline geodatabase workspace and checks it for a feature class
            // with the given name.
            var gdbWorkspaceFolder = GdbWorkspaceHelper.OpenBaselineGdb(variantPath);
            return FeatureClassHelper.ExistsFeatureClass(gdbWorkspaceFolder, datasetName, false);
        }

        /// <summary>
        /// Returns true when the given variant contains an elevation raster
        /// </summary>
        /// <returns></returns>
        public static bool IsSeaVariant(string variantPath)
        {
            return GdbWorkspaceHelper.VariantContainsElevationRaster(variantPath);
        }

        /// <summary>
        /// Returns true when the baseline or variant gdb exists
        /// </summary>
        /// <returns></returns>
        public static bool ExistsBaselineGdb(string path)
        {
            // The gdb is a folder, so Directory.Exists is used; a file with that name does not
            // count.
            var fullPath = Path.Combine(path, DataProtocol.Files.BaselineGdb);
            return Directory.Exists(fullPath);
        }

        /// <summary>
        /// Returns the full filename of the batch file
        /// </summary>
        public static string BatchFileFullName(string variantPath)
        {
            // Only builds the path inside the list folder; the file does not have to exist.
            var metaInfoDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var fullFileName = Path.Combine(metaInfoDir, DataProtocol.Files.BatchFile);
            return fullFileName;
        }

        /// <summary>
        /// Returns true when the variant batch file exists
        /// </summary>
        public static bool VariantBatchFileExists(string variantPath)
        {
            // Looks for the variant batch file in the variant's own list folder.
            var metaInfoDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var fullFileName = Path.Combine(metaInfoDir, DataProtocol.Files.VariantBatchFile);
            return File.Exists(fullFileName);
        }

        public static bool ReadBatchFile(string variantPath, out List<string> listNames)
        {
            // listNames is assigned first, so callers get an empty list and not null when the file
            // is missing.
            listNames = new List<string>();

            var listDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var batchFile = Path.Combine(listDir, DataProtocol.Files.BatchFile);
            if (!File.Exists(batchFile))
            {
                return false;
            }
            using (var reader = new StreamReader(batchFile))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines starting with # and empty lines are skipped. Whitespace-only lines and
                    // lines with leading spaces are kept as they are.
                    if (line.StartsWith("#") || string.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    listNames.Add(line);
                }
            }
            return true;
        }

        public static bool ReadVariantBatchFile(string variantPath, List<string> variantNames)
        {
            // The variant batch file is read from the area folder found by GetAreaDir, not from
            // the variant's list folder. Lines are appended to the caller's list, so any existing
            // entries stay in front.
            var areaPath = GetAreaDir(variantPath);
            var batchFile = Path.Combine(areaPath, DataProtocol.Files.VariantBatchFile);
            if (!File.Exists(batchFile))
            {
                return false;
            }
            using (var reader = new StreamReader(batchFile))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("#") || string.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    variantNames.Add(line);
                }
            }
            return true;
        }

        public static void WriteAndReplaceMeasureList(string variantPath, List<string> measureNames,
            string topComment = "")
        {
            var lijstenDir = Path.Combine(variantPath, DataProtocol.Directories.MetaInfoLijsten);
            var filePath = Path.Combine(lijstenDir, DataProtocol.Files.MeasureList);
            // WriteAllText creates or empties the file, and the StreamWriter then overwrites it.
            // The list folder here is a fixed relative path and is not looked up in the layout, so
            // it must already exist.
            File.WriteAllText(filePath, "");

            using (var writer = new StreamWriter(filePath))
            {
                // The top comment is written as given, so a caller who wants readers to skip it
                // must start it with #. The default empty string writes no header.
                if (topComment != "")
                {
                    writer.WriteLine(topComment);
                }

                foreach (var variantName in measureNames)
                {
                    writer.WriteLine(variantName);
                }
            }
        }

        public static void WriteVariantsToBatchFile(string areaPath, List<string> variantNames)
        {
            // An empty list returns before the file is opened, so an existing batch file keeps its
            // old contents.
            if (variantNames.Count == 0)
            {
                return;
            }
            var batchFilePath = Path.Combine(areaPath, DataProtocol.Files.VariantBatchFile);

            // A StreamWriter opened with only a path overwrites an existing file.
            using (var writer = new StreamWriter(batchFilePath))
            {
                foreach (var variantName in variantNames)
                {
                    writer.WriteLine(variantName);
                }
            }
            BaselineSystem.GetInstance().Log.Debug(EnumLogType.Io, "Variant list written to " + batchFilePath);
        }

        public static void WriteListNamesToBatchFile(string variantPath, List<string> listNames)
        {
            // As with the variant batch file, an empty list leaves the previous file untouched.
            if (listNames.Count == 0)
            {
                return;
            }
            var listDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var batchFilePath = Path.Combine(listDir, DataProtocol.Files.BatchFile);

            using (var writer = new StreamWriter(batchFilePath))
            {
                foreach (var listName in listNames)
                {
                    writer.WriteLine(listName);
                }
            }
            BaselineSystem.GetInstance().Log.Debug(EnumLogType.Io, "Batchfile written to " + batchFilePath);
        }

        /// <summary>
        /// Read assimilatie file and return parameters
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadAssimilateMeasuresParametersFile(string variantPath, out string[] parameters)
        {
            // Slot 0 holds the variant path and slot 1 receives the value read from the file; slot
            // 1 stays null when the file is missing.
            parameters = new string[2];
            parameters[0] = variantPath;
            var parametersFileName = DataProtocol.Files.AssimilateMeasuresParametersList;
            return ReadParametersFromFile(variantPath, parameters, parametersFileName);
        }

        /// <summary>
        /// Read Bas2Fm file and return parameters
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadBas2FmParametersFile(string variantPath, out List<string> parameters)
        {
            // The variant path comes first, followed by every file line that does not start with
            // #. Unlike ReadBatchFile, empty lines are kept.
            parameters = new List<string> {variantPath};
            var parametersFileName = DataProtocol.Files.Bas2FmParametersList;
            var listDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var filePath = Path.Combine(listDir, parametersFileName);
            if (!File.Exists(filePath))
            {
                return false;
            }
            using (var reader = new StreamReader(filePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!line.StartsWith("#"))
                    {
                        parameters.Add(line);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Read Bas2Fm input file and return parameters
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadBas2FmInputParametersFile(string variantPath, out List<string> parameters)
        {
            // Reads the same way as ReadBas2FmParametersFile, but the list does not start with the
            // variant path.
            parameters = new List<string>();
            var parametersFileName = DataProtocol.Files.Bas2FmInputParametersList;
            var listDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var filePath = Path.Combine(listDir, parametersFileName);
            if (!File.Exists(filePath))
            {
                return false;
            }
            using (var reader = new StreamReader(filePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!line.StartsWith("#"))
                    {
                        parameters.Add(line);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Fills parameters from index 1 upward with the file's non-empty lines that do not start
        /// with #, leaving index 0 to the caller.
        /// </summary>
        private static bool ReadParametersFromFile(string variantPath, string[] parameters, string parametersFile)
        {
            var listDir = VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName;
            var filePath = Path.Combine(listDir, parametersFile);
            if (!File.Exists(filePath))
            {
                return false;
            }
            using (var reader = new StreamReader(filePath))
            {
                // Example with a two-slot array and the lines a, # x, an empty line, b: a goes to
                // slot 1, the comment and the empty line are skipped, and b also goes to slot 1,
                // so the array ends as [variantPath, b].
                var counter = 1;
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    if (!string.IsNullOrEmpty(line) && !line.StartsWith("#"))
                    {
                        // Lines beyond the array size go into the last slot, so the last value wins.
                        parameters[Math.Min(counter, parameters.Length - 1)] = line;
                        counter++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Write assimilatie file
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        public static void WriteAssimilateMeasuresParametersFile(string variantPath, string[] parameters)
        {
            // Every array element is written in order, element 0 included.
            var parametersFileName = DataProtocol.Files.AssimilateMeasuresParametersList;
            WriteParametersToFile(variantPath, parameters.ToList(), parametersFileName);
        }

        /// <summary>
        /// Write Bas2Fm file
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        public static void WriteBas2FmParmetersFile(string variantPath, List<string> parameters, List<string> comments)
        {
            var parametersFileName = DataProtocol.Files.Bas2FmParametersList;
            // Comments are interleaved only when there is exactly one per parameter; otherwise
            // they are dropped and only the values are written. The readers skip lines starting
            // with #, so the comments do not come back as parameters.
            if (parameters.Count == comments.Count)
            {
                WriteParametersToFileWithComments(variantPath, parameters, comments, parametersFileName);
            }
            else
            {
                WriteParametersToFile(variantPath, parameters, parametersFileName);
            }
        }

        /// <summary>
        /// Write Bas2Fm input file
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        public static void WriteBas2FmInputParmetersFile(List<string> parameters, List<string> comments, string variantPath)
        {
            // Makes the same choice as WriteBas2FmParmetersFile for the input parameters file;
            // here the variant path is the last argument.
            var parametersFileName = DataProtocol.Files.Bas2FmInputParametersList;
            if (parameters.Count == comments.Count)
            {
                WriteParametersToFileWithComments(variantPath, parameters, comments, parametersFileName);
            }
            else
            {
                WriteParametersToFile(variantPath, parameters, parametersFileName);
            }
        }

        private static void WriteParametersToFile(string variantPath, List<string> parameters, string parametersFileName)
        {
            // Creates or overwrites the file in the variant's list folder, one parameter per line.
            using (var writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName, parametersFileName)))
            {
                foreach (var parameter in parameters)
                {
                    writer.WriteLine(parameter);
                }
            }
        }

        private static void WriteParametersToFileWithComments(string variantPath, List<string> parameters, List<string> comments, string parametersFileName)
        {
            using (var writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName, parametersFileName)))
            {
                // Each parameter is preceded by its comment, prefixed with "# ". The index pairs
                // comments with parameters by position, which relies on the callers' equal-count
                // check.
                var index = 0;
                foreach (var parameter in parameters )
                {
                    writer.WriteLine("# " + comments[index]);
                    writer.WriteLine(parameter);
                    index++;
                }
            }
        }

        /// <summary>
        /// Write RGF list file
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters RGF files</param>
        public static void WriteRgfListFile(string variantPath, string[] parameters, bool toCompareLijsten)
        {
            // The compare-list folder sits inside the list folder in the layout. It is created on
            // demand, while the list folder itself must already exist.
            var rgfListDir = VariantSubDirectory(variantPath, toCompareLijsten ? DataProtocol.Directories.CompareLijsten : DataProtocol.Directories.Lijsten);
            if (toCompareLijsten && !rgfListDir.Exists)
            {
                rgfListDir.Create();
            }
            // The RGF list is overwritten, one entry per line.
            using (var writer = new StreamWriter(Path.Combine(rgfListDir.FullName, DataProtocol.Files.RgfList)))
            {
                foreach (var s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Read list of measures
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="measureList">Measure list</param>
        /// <returns>True if succesful</returns>
        public static bool ReadMeasureFile(string variantPath, out List<Measure> measureList, bool fromCompareLijsten)
        {
            measureList = new List<Measure>();

            // The measure list is always read from the list folder; fromCompareLijsten only
            // decides between throwing and returning false when the file or a measure is missing.
            var parametersFile = System.IO.Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName, DataProtocol.Files.MeasureList);
            if (!System.IO.File.Exists(parametersFile))
            {
                if (fromCompareLijsten) throw new BaselineException(string.Format(Resources.ErrorFileNotExist, parametersFile));
                return false;
            }
            string inputLine;
            var tab = new[] { '\t', '\r' };
            // The geoprocessor returns the file contents as one string, which is split on line
            // feeds. Carriage returns and tabs are then trimmed from both ends of each line, so
            // both CRLF and LF line endings work.
            var contents = BaselineSystem.GetInstance().GeoProcessor.FileToString(parametersFile).Split('\n');
            for (var i = 0; i < contents.GetLength(0); i++)
            {
                inputLine = contents[i].Trim(tab);
                if (string.IsNullOrEmpty(inputLine) || inputLine.StartsWith("#"))
                {
                    continue;
                }

                // Text after the first # is an inline comment and is cut off along with trailing
                // whitespace. Example: "..\m1  # dike" becomes "..\m1".
                if (inputLine.Contains("#"))
                {
                    inputLine = inputLine.Substring(0, inputLine.IndexOf("#", StringComparison.Ordinal)).TrimEnd();
                }
                // Each entry is a folder path relative to the variant, or an absolute path, which
                // Path.Combine keeps as it is; GetFullPath resolves ".." parts. Example: the
                // variant D:\d\baseline\A\v1 with "..\m1" gives D:\d\baseline\A\m1.
                var measurePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(variantPath, inputLine));
                if (System.IO.Directory.Exists(measurePath))
                {
                    var measure = new Measure(measurePath, variantPath);
                    measureList.Add(measure);
                }
                else
                {
                    // A missing measure folder ends the read, and the measures found before it
                    // stay in measureList.
                    if (fromCompareLijsten) throw new BaselineException(string.Format(Resources.ErrorMeasureNotFound, measurePath));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Read erase list of measures
        /// </summary>
        /// <param name="measurePath">Measure path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadEraseListFile(string measurePath, out string[] parameters)
        {
            // Calls the list overload with fromCompareLijsten set, so a missing erase list throws
            // instead of returning false. The array starts with the given path.
            List<string> pars;
            var succeed = ReadEraseListFile(measurePath, out pars, true);
            parameters = pars.ToArray();
            return succeed;
        }

        /// <summary>
        /// Read erase list of measures
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadEraseListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            // The given path is the first element, followed by the erase list's non-empty lines
            // that are not comments.
            parameters = new List<string> {variantPath};

            var parametersFile = System.IO.Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName, DataProtocol.Files.EraseList);
            if (!System.IO.File.Exists(parametersFile))
            {
                if (fromCompareLijsten) throw new BaselineException(string.Format(Resources.ErrorFileNotExist, parametersFile));
                return false;
            }
            using (var reader = new StreamReader(parametersFile))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!line.StartsWith("#") && !string.IsNullOrEmpty(line))
                    {
                        parameters.Add(line);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Read append list of measures
        /// </summary>
        /// <param name="measurePath">Measure path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadAppendListFile(string measurePath, out string[] parameters)
        {
            // Calls the list overload with fromCompareLijsten set, so a missing add list throws
            // instead of returning false. The array starts with the given path.
            List<string> listNames;
            var succeed = ReadAppendListFile(measurePath, out listNames, true);
            parameters = listNames.ToArray();
            return succeed;
        }

        /// <summary>
        /// Read append list of measures
        /// </summary>
        /// <param name="variantPath">Variant path</param>
        /// <param name="parameters">parameters</param>
        /// <returns>True if succesful</returns>
        public static bool ReadAppendListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            // Same shape as the erase list: the path comes first, then the add list's lines, read
            // from the list folder of the given path.
            parameters = new List<string> {variantPath};

            var parametersFile = System.IO.Path.Combine(VariantSubDirectory(variantPath, DataProtocol.Directories.Lijsten).FullName, DataProtocol.Files.AddList);
            if (!System.IO.File.Exists(parametersFile))
            {
                if (fromCompareLijsten) throw new BaselineException(string.Format(Resources.ErrorFileNotExist, parametersFile));
                return false;
            }
            using (var reader = new StreamReader(parametersFile))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!line.StartsWith("#") && !string.IsNullOrEmpty(line))
                    {
                        parameters.Add(line);
                    }
                }
            }
            return true;
        }

        #endregion Tree Structure for variants
    }
}
