/*
 * Builds and checks the on-disk folder layout of a variant (data directory, area, variant, model
 * grids), opens and maintains its file geodatabases through ArcObjects, and reads and writes the
 * plain-text list files that drive later processing. Three static string trees describe the folder
 * layouts; the Init methods fill them, and every path lookup, creation and existence check walks
 * those trees, so they must be initialised first. Variant checks shared the Settings singleton and
 * may update its DataDirectory as a side effect. List files live in the Lijsten folder found
 * through the tree, and their readers skip lines starting with '#'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Baseline.Localization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Microsoft.Win32;

namespace Baseline
{
    /// <summary>
    /// Beschrijving:
    /// Klasse die alle DataHelper functies bevat
    /// </summary>
    public partial class GeoDatabaseHelper
    {
        #region Fields

        /// <summary>
        /// Single shared protocol instance; every directory name, file name and dataset name used
        /// below is read from it, so the trees and lookups only agree while they use this same
        /// instance.
        /// </summary>
        private static LegacyDataProtocol dataProtocol = new LegacyDataProtocol();
        /// <summary>
        /// Folder layout of one variant, filled by InitVariantDataStructure; it stays empty until
        /// then, so lookups return null or an empty path and CreateDataStructure creates nothing.
        /// </summary>
        private static Tree<string> variantDataStructure = new Tree<string>();
        /// <summary>
        /// Sub-folders created inside each Delft3D, Waqua or Swan grid folder by
        /// CreateSchematization; filled by InitWaquaDelft3dSwanSchematization.
        /// </summary>
        private static Tree<string> waquaDelft3dSwanSchematization = new Tree<string>();
        /// <summary>
        /// Sub-folders created inside each Sobek grid folder; filled by InitSobekSchematization.
        /// </summary>
        private static Tree<string> sobekSchematization = new Tree<string>();
        #endregion Fields

        #region Properties

        public static LegacyDataProtocol DataProtocol
        {
            get { return dataProtocol; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fills the variant tree with four top-level folders: Data (Export, Import, Layers,
        /// Source), MetaInfo (Lijsten with CompareLijsten below it, and Logs), Modellen (one folder
        /// per model type) and Temp. ModelDirectory matches ModelType names against the Modellen
        /// children case-insensitively, so those children must keep names equal to the enum member
        /// names apart from case.
        /// </summary>
        public static void InitVariantDataStructure()
        {
            TreeNode<string> dataNode = variantDataStructure.Children.Add(DataProtocol.DirectoryNames.Data);
            dataNode.Children.Add(DataProtocol.DirectoryNames.Export);
            dataNode.Children.Add(DataProtocol.DirectoryNames.Import);
            dataNode.Children.Add(DataProtocol.DirectoryNames.Layers);
            dataNode.Children.Add(DataProtocol.DirectoryNames.Source);
            TreeNode<string> infoNode = variantDataStructure.Children.Add(DataProtocol.DirectoryNames.MetaInfo);
            // Add returns the new node, so the chained call places CompareLijsten one level below
            // Lijsten.
            infoNode.Children.Add(DataProtocol.DirectoryNames.Lijsten).Children.Add(DataProtocol.DirectoryNames.CompareLijsten);
            infoNode.Children.Add(DataProtocol.DirectoryNames.Logs);
            TreeNode<string> modellenNode = variantDataStructure.Children.Add(DataProtocol.DirectoryNames.Modellen);
            modellenNode.Children.Add(DataProtocol.DirectoryNames.Delft3d);
            modellenNode.Children.Add(DataProtocol.DirectoryNames.Sobek);
            modellenNode.Children.Add(DataProtocol.DirectoryNames.Waqua);
            modellenNode.Children.Add(DataProtocol.DirectoryNames.Swan);
            variantDataStructure.Children.Add(DataProtocol.DirectoryNames.Temp);
        }

        /// <summary>
        /// Adds ten flat sub-folders with no nesting; CreateSchematization creates each of them
        /// under a new grid folder.
        /// </summary>
        public static void InitWaquaDelft3dSwanSchematization()
        {
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Berekeningen);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Bodem);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Initieel);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Invoer);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Locaties);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Overlaten);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Randen);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Ruwheid);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Schotjes);
            waquaDelft3dSwanSchematization.Children.Add(DataProtocol.DirectoryNames.Uitvoer);
        }

        /// <summary>
        /// Sobek grids only get an input and an output folder.
        /// </summary>
        public static void InitSobekSchematization()
        {
            sobekSchematization.Children.Add(DataProtocol.DirectoryNames.Invoer);
            sobekSchematization.Children.Add(DataProtocol.DirectoryNames.Uitvoer);
        }
        #region Folders

        /// <summary>
        /// Creates every folder of the variant tree below the given directory, depth first;
        /// DirectoryInfo.CreateSubdirectory does not fail on folders that already exist, so running
        /// this on a partly built variant only adds what is missing.
        /// </summary>
        public static void CreateDataStructure(DirectoryInfo directory)
        {
            CreateDataStructure(variantDataStructure.Children, directory);
        }

        private static void CreateDataStructure(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> child in directories)
            {
                // Parent is created before its children are recursed into, so each nested
                // CreateSubdirectory has an existing parent.
                DirectoryInfo childDirectory = parentDirectory.CreateSubdirectory(child.Value);
                CreateDataStructure(child.Children, childDirectory);
            }
        }

        /// <summary>
        /// Creates a grid folder gridName under the model folder of the variant and fills it with
        /// the tree for that model type. For a Waqua grid g1 the result is the Modellen\Waqua\g1
        /// folder under the variant with the ten schematization folders inside; for a model type
        /// not listed in the switch the grid folder is created but left empty.
        /// </summary>
        public static void CreateSchematization(DirectoryInfo variantDirectory, string gridName, ModelType modelType)
        {
            DirectoryInfo modelDirectory = ModelDirectory(variantDirectory, modelType);
            string destPath = Path.Combine(modelDirectory.FullName, gridName);
            // An existing grid folder is an error rather than being reused, so an existing
            // schematization is never mixed with a new one.
            if (Directory.Exists(destPath))
                throw new BaselineException(String.Format(Baseline_Core.ErrorSchematizationExist, destPath));
            DirectoryInfo gridDirectory = modelDirectory.CreateSubdirectory(gridName);
            switch (modelType)
            {
                case ModelType.Delft3D:
                case ModelType.Waqua:
                case ModelType.Swan:
                    CreateSchematization(waquaDelft3dSwanSchematization.Children, gridDirectory);
                    break;
                case ModelType.Sobek:
                    CreateSchematization(sobekSchematization.Children, gridDirectory);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same depth-first walk as the private CreateDataStructure, applied to a schematization
        /// tree below the grid folder.
        /// </summary>
        private static void CreateSchematization(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> child in directories)
            {
                DirectoryInfo childDirectory = parentDirectory.CreateSubdirectory(child.Value);
                CreateSchematization(child.Children, childDirectory);
            }
        }

        /// <summary>
        /// Opens the file geodatabase at path, or creates it when OpenGDB reports that path is not
        /// a workspace. For C:\d\x.gdb the factory receives the folder C:\d and the name x.gdb, so
        /// the parent folder must already exist.
        /// </summary>
        public static IWorkspace CreateAndOrOpenFileGdbWorkspace(string path)
        {
            IWorkspace wsp = OpenGDB(path);
            if (wsp == null)
            {
                Type factoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                // Create returns a workspace name, which must be opened to get the workspace
                // itself.
                wsp = (IWorkspace)((IName)workspaceFactory.Create(Path.GetDirectoryName(path), Path.GetFileName(path), null, 0)).Open();
            }
            return wsp;
        }

        /// <summary>
        /// A path is a schematization when its direct parent is the model folder of the variant, so
        /// only the grid folder itself qualifies, not folders below it. The comparison of full
        /// names ignores case but not differences such as a trailing separator.
        /// </summary>
        public static bool IsSchematization(string pathToCheck, string variantPath, ModelType modelType)
        {
            DirectoryInfo modelDirectory = ModelDirectory(new DirectoryInfo(variantPath), modelType);
            DirectoryInfo parentPathToCheck = new DirectoryInfo(pathToCheck);
            return String.Compare(parentPathToCheck.Parent.FullName, modelDirectory.FullName, true) == 0;
        }

        /// <summary>
        /// Returns the variant path joined with the relative path of the Layers folder as found in
        /// the variant tree, giving the Data\Layers folder under the variant.
        /// </summary>
        public static string LayersDirectory(string variantDirectory)
        {
            string layerRelativeDirectory = ModelPath(variantDataStructure.Children, DataProtocol.DirectoryNames.Layers);
            return Path.Combine(variantDirectory, layerRelativeDirectory);
        }

        /// <summary>
        /// Resolves the model folder by searching the variant tree for the enum member name of
        /// modelType; when no node matches, ModelPath returns an empty string and the variant
        /// folder itself is returned.
        /// </summary>
        private static DirectoryInfo ModelDirectory(DirectoryInfo variantDirectory, ModelType modelType)
        {
            string modelRelativeDirectory = ModelPath(variantDataStructure.Children, modelType.ToString());
            return new DirectoryInfo(Path.Combine(variantDirectory.FullName, modelRelativeDirectory));
        }

        /// <summary>
        /// Depth-first search for a node named directoryToSearch (case-insensitive), returning its
        /// path relative to the variant folder. The path is built by climbing from the match
        /// towards the root and prepending each name; the separator is left out for the node whose
        /// grandparent is null, the top level. For Waqua under Modellen, the climb first gives a
        /// separator plus Waqua, then Modellen is prepended, yielding Modellen\Waqua. Returns an
        /// empty string when nothing matches.
        /// </summary>
        private static string ModelPath(TreeNodeList<string> directories, string directoryToSearch)
        {
            string path = "";
            foreach (TreeNode<string> child in directories)
            {
                if (String.Compare(child.Value, directoryToSearch, true) == 0)
                {
                    // The loop stops at the node with no parent, so the tree's own root never
                    // appears in the path.
                    for (TreeNode<string> node = child; node.Parent != null; node = node.Parent)
                    {
                        if (node.Parent.Parent == null)
                        {
                            path = node.Value + path;
                        }
                        else
                        {
                            path = Path.DirectorySeparatorChar + node.Value + path;
                        }
                    }
                    return path;
                }
                else
                {
                    // A non-empty result from a deeper level ends the search; an empty one lets
                    // the loop try the next sibling.
                    path = ModelPath(child.Children, directoryToSearch);
                    if (!String.IsNullOrEmpty(path))
                        return path;
                }
            }
            return path;
        }

        /// <summary>
        /// True only when every folder of the variant tree exists below the directory; the first
        /// missing folder, at any depth, gives false.
        /// </summary>
        public static bool DataStructureExists(DirectoryInfo directory)
        {
            return DataStructureExists(variantDataStructure.Children, directory);
        }

        /// <summary>
        /// Returns true for an empty list, so leaves of the tree end the recursion successfully.
        /// </summary>
        private static bool DataStructureExists(TreeNodeList<string> directories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> child in directories)
            {
                DirectoryInfo childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (childDirectory.Exists)
                {
                    if (!DataStructureExists(child.Children, childDirectory))
                        return false;
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Throws a BaselineException unless activeVariant is set, passes CheckStateVariantDir and
        /// contains the baseline geodatabase folder. Because CheckStateVariantDir runs here,
        /// calling this may also change Settings.DataDirectory.
        /// </summary>
        public static void CheckActiveVariant(string activeVariant)
        {
            #region Check of activeVariant ingevuld is
            if (String.IsNullOrEmpty(activeVariant))
            {
                throw new BaselineException(Baseline_Core.ErrorActiveVariantNotSpecified);
            }
            // Only the failure states throw; Exists falls through to the geodatabase check.
            switch (CheckStateVariantDir(activeVariant))
            {
                case VariantDirState.Empty:
                case VariantDirState.NotExists:
                case VariantDirState.Invalid:
                    throw new BaselineException(String.Format(Baseline_Core.ErrorDirIsNotVariant, activeVariant));
                case VariantDirState.ContainsWhiteSpaces:
                    throw new BaselineException(String.Format(Baseline_Core.ErrorDirContainsSpaces, activeVariant));
            }
            if (!ExistsBaselineGDB(activeVariant))
                throw new BaselineException(String.Format(Baseline_Core.ErrorBaselineGdbNotPresent, activeVariant));
            #endregion
        }

        /// <summary>
        /// A variant counts as a measure when its Lijsten folder holds both the erase list and the
        /// add list (file names compared case-insensitively); otherwise it is a plain variant. The
        /// loop returns as soon as both have been seen.
        /// </summary>
        public static VariantType DetermineVariantType(string variantPath)
        {
            DirectoryInfo listDir = VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten);
            bool containsEraseList = false;
            bool containsAddList = false;
            FileInfo[] files = listDir.GetFiles();
            foreach (FileInfo file in files)
            {
                if (String.Compare(file.Name, DataProtocol.FileNames.EraseList, true) == 0)
                {
                    containsEraseList = true;
                }
                if (String.Compare(file.Name, DataProtocol.FileNames.AddList, true) == 0)
                {
                    containsAddList = true;
                }
                if (containsAddList && containsEraseList)
                    return VariantType.Measure;
            }
            return VariantType.Variant;
        }

        /// <summary>
        /// Classifies a candidate data directory. The folder's own name must equal the Baseline
        /// directory name (ignoring case), else Invalid; then Empty when no data directory is
        /// configured yet, and otherwise Equal or NotEqual by a case-insensitive comparison of the
        /// full path strings. Callers treat Empty and NotEqual as a reason to store the new path.
        /// </summary>
        public static DataDirState CheckDataDir(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            if (String.Compare(dirInfo.Name, DataProtocol.DirectoryNames.Baseline, true) != 0)
                return DataDirState.Invalid;
            Settings settings = BaselineSystem.GetInstance().Settings;
            // extra controle als settings.DataDirectory nog niet ingevuld is, dan overschrijven
            if (String.IsNullOrEmpty(settings.DataDirectory))
            {
                return DataDirState.Empty;
            }
            else
            {
                if (String.Compare(path, settings.DataDirectory, true) != 0)
                    return DataDirState.NotEqual;
                else
                    return DataDirState.Equal;
            }
        }


        /// <summary>
        /// Expects the layout data directory\area\variant. Checks run in order: empty path, missing
        /// folder, a space anywhere in the path, then the grandparent must be a valid data
        /// directory. A variant is Exists when its template geodatabase folder is present or,
        /// failing that, when the full variant tree exists on disk; otherwise Empty.
        /// </summary>
        public static VariantDirState CheckStateVariantDir(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return VariantDirState.Empty;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            if (!dirInfo.Exists)
            {
                return VariantDirState.NotExists;
            }
            // The space check comes after the existence check, so a missing path with spaces
            // reports NotExists.
            if (path.Contains(" "))
            {
                return VariantDirState.ContainsWhiteSpaces;
            }
            BaselineSystem system = BaselineSystem.GetInstance();
            Settings settings = system.Settings;
            string newDataDir = String.Empty;
            // A path without a grandparent, such as a drive root or a folder directly below it,
            // cannot sit in the data directory\area\variant layout.
            if (dirInfo.Parent != null && dirInfo.Parent.Parent != null)
                newDataDir = dirInfo.Parent.Parent.FullName;
            else
                return VariantDirState.Invalid;
            // Side effect: a valid grandparent that differs from the configured data directory, or
            // the first one seen, replaces Settings.DataDirectory and is logged, so later checks
            // in the session compare against it.
            switch (CheckDataDir(newDataDir))
            {
                case DataDirState.Empty:
                case DataDirState.NotEqual:
                    system.Log.Info(EnumLogType.Notification, String.Format("Data directory changed from '{0}' to '{1}'", settings.DataDirectory, newDataDir));
                    settings.DataDirectory = newDataDir;
                    break;
                case DataDirState.Equal:
                    break;
                case DataDirState.Invalid:
                    return VariantDirState.Invalid;
            }
            // The template geodatabase name from Settings is looked up directly in the variant
            // folder; its presence alone is enough for Exists, and the folder tree is only checked
            // when it is absent.
            DirectoryInfo bmtDirInfo = new DirectoryInfo(Path.Combine(path, settings.TemplateGeoDatabase));
            if (!bmtDirInfo.Exists)
            {
                if (!DataStructureExists(dirInfo))
                    return VariantDirState.Empty;
            }
            return VariantDirState.Exists;
        }

        /// <summary>
        /// An area folder is an existing folder whose parent passes CheckDataDir; like
        /// CheckStateVariantDir this stores and logs the parent as the new data directory when it
        /// differs from, or fills, the configured one.
        /// </summary>
        public static bool IsAreaDir(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            if (!dirInfo.Exists)
            {
                return false;
            }
            BaselineSystem system = BaselineSystem.GetInstance();
            Settings settings = system.Settings;
            string newDataDir = dirInfo.Parent.FullName;
            switch (CheckDataDir(newDataDir))
            {
                case DataDirState.Empty:
                case DataDirState.NotEqual:
                    system.Log.Info(EnumLogType.Notification, String.Format("Data directory changed from '{0}' to '{1}'", settings.DataDirectory, newDataDir));
                    settings.DataDirectory = newDataDir;
                    break;
                case DataDirState.Equal:
                    break;
                case DataDirState.Invalid:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Walks up from the parent of variantPath until a folder equals the configured data
        /// directory, while beginDirInfo trails one level behind; when the walk stops, beginDirInfo
        /// is the child of the data directory, the area folder. With D the data directory and D\A\V
        /// as input: the walk checks A (no match, beginDirInfo becomes A), then D (match), and
        /// returns the full path of A. Returns null when no ancestor matches.
        /// </summary>
        public static string GetAreaDir(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            DirectoryInfo beginDirInfo = dirInfo;
            DirectoryInfo areaDirInfo = null;
            for (DirectoryInfo tempDirInfo = dirInfo.Parent; tempDirInfo != null; tempDirInfo = tempDirInfo.Parent)
            {
                if (CheckDataDir(tempDirInfo.FullName) == DataDirState.Equal)
                {
                    areaDirInfo = tempDirInfo;
                    break;
                }
                else
                    beginDirInfo = beginDirInfo.Parent;
            }
            if (areaDirInfo == null)
                return null;
            else
                return beginDirInfo.FullName;
        }
        /// <summary>
        /// Same walk as GetAreaDir, returning only the area folder's name, e.g. A for D\A\V, or
        /// null when no ancestor is the data directory.
        /// </summary>
        public static string GetAreaName(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            DirectoryInfo beginDirInfo = dirInfo;
            DirectoryInfo areaDirInfo = null;
            for (DirectoryInfo tempDirInfo = dirInfo.Parent; tempDirInfo != null; tempDirInfo = tempDirInfo.Parent)
            {
                if (CheckDataDir(tempDirInfo.FullName) == DataDirState.Equal)
                {
                    areaDirInfo = tempDirInfo;
                    break;
                }
                else
                    beginDirInfo = beginDirInfo.Parent;
            }
            if (areaDirInfo == null)
                return null;
            else
                return beginDirInfo.Name;
        }
        /// <summary>
        /// The walk starts at the grandparent, so beginDirInfo trails two levels behind and ends on
        /// the folder two below the data directory, the variant. For D\A\V the grandparent D
        /// matches at once and V is returned; for D\A\V\sub the walk checks A first, moves
        /// beginDirInfo to V, then matches D and still returns V. Paths with fewer than two
        /// ancestors give null.
        /// </summary>
        public static string GetVariantName(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            if (dirInfo.Parent == null || dirInfo.Parent.Parent == null)
                return null;
            DirectoryInfo beginDirInfo = dirInfo;
            DirectoryInfo areaDirInfo = null;
            for (DirectoryInfo tempDirInfo = dirInfo.Parent.Parent; tempDirInfo != null; tempDirInfo = tempDirInfo.Parent)
            {
                if (CheckDataDir(tempDirInfo.FullName) == DataDirState.Equal)
                {
                    areaDirInfo = tempDirInfo;
                    break;
                }
                else
                    beginDirInfo = beginDirInfo.Parent;
            }
            if (areaDirInfo == null)
                return null;
            else
                return beginDirInfo.Name;
        }

        /// <summary>
        /// Returns the part of pathToCheck from the first ancestor whose name equals the Modellen
        /// name onward, by removing that ancestor's parent path. If pathToCheck is P\M\W\G where M
        /// has that name, the result is \M\W\G with its leading separator. The name comparison here
        /// is case-sensitive, unlike most lookups in this class; null is returned when no such
        /// ancestor exists.
        /// </summary>
        public static string GetRelativeRoosterPath(string pathToCheck)
        {
            if (String.IsNullOrEmpty(pathToCheck))
                return null;
            DirectoryInfo begin = new DirectoryInfo(pathToCheck);
            for (DirectoryInfo tempDirInfo = begin.Parent; tempDirInfo != null; tempDirInfo = tempDirInfo.Parent)
            {
                if (String.Compare(tempDirInfo.Name, DataProtocol.DirectoryNames.Modellen, false) == 0)
                {
                    if (tempDirInfo.Parent == null)
                        return null;
                    else
                        return pathToCheck.Replace(tempDirInfo.Parent.FullName, null);
                }
            }
            return null;
        }

        /// <summary>
        /// True when every folder between the variant folder and the parent of pathToCheck appears,
        /// in order, as a path in the variant tree; the last folder of pathToCheck itself is not
        /// checked. For variant C:\B\A\V and C:\B\A\V\Modellen\Waqua\g1 the list becomes Modellen,
        /// Waqua, both found level by level, so the result is true.
        /// </summary>
        public static bool IsRoosterDir(string variantPath, string pathToCheck)
        {
            // The prefix test ignores case and requires pathToCheck to start with variantPath, so
            // a path outside the variant returns false before any folders are read.
            if (pathToCheck.Length < variantPath.Length || String.Compare(pathToCheck.Substring(0, variantPath.Length), variantPath, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            List<string> list = new List<string>();
            DirectoryInfo vp = new DirectoryInfo(variantPath);
            DirectoryInfo ptc = new DirectoryInfo(pathToCheck);
            // The climb stops at the first ancestor with the variant folder's name; inserting at
            // index 0 keeps the collected names ordered from the variant downward.
            for (DirectoryInfo tempDirInfo = ptc.Parent; tempDirInfo != null; tempDirInfo = tempDirInfo.Parent)
            {
                if (String.Compare(tempDirInfo.Name, vp.Name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    break;
                }
                else
                    list.Insert(0, tempDirInfo.Name);
            }
            int i = 0;
            TreeNodeList<string> child = variantDataStructure.Children;
            while (child != null && i < list.Count)
            {
                bool found = false;
                // The loop keeps scanning after a match, so when two siblings had the same name
                // the last one would decide which children are searched next.
                foreach (TreeNode<string> tn in child)
                {
                    if (String.Compare(tn.Value, list[i], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        found = true;
                        child = tn.Children;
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
        #endregion Folders
        #region Variant directories

        /// <summary>
        /// Finds the folder named subDirectoryName anywhere in the variant tree (depth first,
        /// case-insensitive) and returns it under variantPath, whether or not it exists on disk;
        /// null when the tree has no such name.
        /// </summary>
        public static DirectoryInfo VariantSubDirectory(string variantPath, string subDirectoryName)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return VariantSubDirectory(variantDataStructure.Children, dirInfo, subDirectoryName);
        }

        /// <summary>
        /// Returns on the first match, checking a node before its children, so a name appearing
        /// twice resolves to the first in tree order.
        /// </summary>
        private static DirectoryInfo VariantSubDirectory(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory, string subDirectoryName)
        {
            DirectoryInfo returnDir = null;
            foreach (TreeNode<string> child in childDirectories)
            {
                DirectoryInfo childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (String.Compare(child.Value, subDirectoryName, true) == 0)
                {
                    return childDirectory;
                }
                returnDir = VariantSubDirectory(child.Children, childDirectory, subDirectoryName);
                if (returnDir != null)
                {
                    return returnDir;
                }
            }
            return returnDir;
        }

        /// <summary>
        /// Returns the Temp folder of the variant, creating it when missing. Temp is a direct child
        /// of the variant root in the tree, so DirectoryPath finds it on the first level, and
        /// CreateSubdirectory with the same name yields the same path.
        /// </summary>
        public static string TempDir(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            string path = DirectoryPath(variantDataStructure.Children, dirInfo, dataProtocol.DirectoryNames.Temp);
            if (!Directory.Exists(path))
            {
                DirectoryInfo tempInfo = dirInfo.CreateSubdirectory(dataProtocol.DirectoryNames.Temp);
                // A created folder that still reports as missing is turned into a
                // BaselineException carrying the path.
                if (!tempInfo.Exists)
                    throw (new BaselineException(String.Format(Baseline_Core.ErrorDirCreate, path)));
            }
            return path;
        }
        /// <summary>
        /// Returns the default scratch file geodatabase supplied by the ArcObjects scratch
        /// workspace factory; it does not depend on any variant.
        /// </summary>
        public static IWorkspace ReturnFileGdbDefaultScratchWorkspace()
        {
            Type outputType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBScratchWorkspaceFactoryClass);
            IScratchWorkspaceFactory scratchWorkspaceFact = (IScratchWorkspaceFactory)Activator.CreateInstance(outputType);
            return scratchWorkspaceFact.DefaultScratchWorkspace;
        }
        /// <summary>
        /// Deletes the Temp folder with all its contents; any exception from the delete is
        /// swallowed and reported only through the false result. A missing folder counts as
        /// success.
        /// </summary>
        public static bool TempDirRemove(string variantPath)
        {
            bool result = true;
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            string path = DirectoryPath(variantDataStructure.Children, dirInfo, dataProtocol.DirectoryNames.Temp);
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the full path of the first top-level node named directoryType,
        /// case-insensitively, or null.
        /// </summary>
        private static string DirectoryPath(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory, string directoryType)
        {
            foreach (TreeNode<string> child in childDirectories)
            {
                DirectoryInfo childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (String.Compare(child.Value, directoryType, true) == 0)
                {
                    return childDirectory.FullName;
                }
                DirectoryPath(child.Children, childDirectory, directoryType);
            }
            return null;
        }
        /// <summary>
        /// Returns the Logs folder path of the variant (MetaInfo\Logs in the tree), found depth
        /// first; null when the tree has no Logs node.
        /// </summary>
        public static string LogPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return LogPath(variantDataStructure.Children, dirInfo);
        }

        private static string LogPath(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> child in childDirectories)
            {
                DirectoryInfo childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (String.Compare(child.Value, DataProtocol.DirectoryNames.Logs, true) == 0)
                {
                    return childDirectory.FullName;
                }
                // An empty or null result from a subtree moves on to the next sibling.
                string returnDir = LogPath(child.Children, childDirectory);
                if (!String.IsNullOrEmpty(returnDir))
                    return returnDir;
            }
            return null;
        }

        /// <summary>
        /// The four model-path methods resolve their folder through VariantSubDirectory and
        /// dereference the result, so they need the variant tree to be initialised.
        /// </summary>
        public static string SwanPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return VariantSubDirectory(variantDataStructure.Children, dirInfo, DataProtocol.DirectoryNames.Swan).FullName;
        }

        public static string WaquaPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return VariantSubDirectory(variantDataStructure.Children, dirInfo, DataProtocol.DirectoryNames.Waqua).FullName;
        }

        public static string Delft3DPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return VariantSubDirectory(variantDataStructure.Children, dirInfo, DataProtocol.DirectoryNames.Delft3d).FullName;
        }

        public static string SobekPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return VariantSubDirectory(variantDataStructure.Children, dirInfo, DataProtocol.DirectoryNames.Sobek).FullName;
        }

        /// <summary>
        /// Returns the Export folder below Data in the variant, found depth first like LogPath, or
        /// null when absent from the tree.
        /// </summary>
        public static string ExportPath(string variantPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(variantPath);
            return ExportPath(variantDataStructure.Children, dirInfo);
        }

        private static string ExportPath(TreeNodeList<string> childDirectories, DirectoryInfo parentDirectory)
        {
            foreach (TreeNode<string> child in childDirectories)
            {
                DirectoryInfo childDirectory = new DirectoryInfo(Path.Combine(parentDirectory.FullName, child.Value));
                if (String.Compare(child.Value, DataProtocol.DirectoryNames.Export, true) == 0)
                {
                    return childDirectory.FullName;
                }
                string returnDir = ExportPath(child.Children, childDirectory);
                if (!String.IsNullOrEmpty(returnDir))
                    return returnDir;
            }
            return null;
        }

        /// <summary>
        /// controleert of er een baseline.gdb bestaat met waterstandsmodel featureclasses
        /// </summary>
        public static bool ExistsWaterLevelModels(string variantPath)
        {
            // OpenBaselineGDB opens the geodatabase directly, so a variant without one fails in
            // the workspace factory rather than returning false.
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(variantPath);
            // True when at least one terrain in the terrain feature dataset has a name starting
            // with the water level model prefix, as counted by FeatureClassHelper.
            return FeatureClassHelper.ExistsTerrainsPrefixed(workspace, DataProtocol.Elevationmodels.TerrainFeatureDatasetname, dataProtocol.Elevationmodels.WaterLevelModelPrefix) > 0;
        }

        /// <summary>
        /// haal de 'waterstandsmodel namen' op uit een baseline.gdb
        /// </summary>
        /// <returns>
        /// Array met alle 'waterstandsmodel namen' na het prefix of
        /// null als er geen waterstandsmodellen aanwezig zijn in het baseline.gdb
        /// </returns>
        public static string[] WaterlevelModelNames(string variantPath)
        {
            // Opens the variant's baseline geodatabase and lists the prefixed terrains; a null
            // list gives null, an empty list an empty array.
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(variantPath);
            List<string> list = FeatureClassHelper.TerrainsPrefixed(workspace, DataProtocol.Elevationmodels.TerrainFeatureDatasetname, dataProtocol.Elevationmodels.WaterLevelModelPrefix);
            if (list == null)
                return null;
            string[] waterlevelModelNames = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                // Replace removes every occurrence of the prefix, not only the leading one; with
                // prefix P, a terrain named Pmodel1 becomes model1.
                waterlevelModelNames[i] = list[i].Replace(DataProtocol.Elevationmodels.WaterLevelModelPrefix, null);
            }
            return waterlevelModelNames;
        }
        #endregion Variant directories

        #region .GDB

        /// <summary>
        /// Checkt of er een baseline.gdb aanwezig is in de path van een variant (zonder de workspace te openen)
        /// </summary>
        public static bool ExistsBaselineGDB(string path)
        {
            // Only checks that a folder with the geodatabase file name exists, which is how a file
            // geodatabase appears on disk; its contents are not validated.
            return (Directory.Exists(Path.Combine(path, DataProtocol.FileNames.BaselineGDB)));
        }

        /// <summary>
        /// Controleert of de de gegeven inputworkspace een featuredataset bevat
        /// </summary>
        /// <param name="workspace">De inputworkspace</param>
        /// <returns>Wel/geen featureset</returns>
        public static bool ExistsFeatureDataset(IWorkspace workspace, string featureDatasetName)
        {
            // Names are compared after trimming and lower-casing both sides, so the match ignores
            // case and surrounding spaces.
            IEnumDatasetName fds_enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName f_DatasetName = fds_enumDatasetName.Next();
            while (f_DatasetName != null)
            {
                if (f_DatasetName.Name.Trim().ToLower() == featureDatasetName.Trim().ToLower())
                {
                    return true;
                }
                f_DatasetName = fds_enumDatasetName.Next();
            }
            return false;
        }

        /// <summary>
        /// Opent de opgegeven geodatabase
        /// </summary>
        /// <param name="gdbFileFullName">Het gdb volledig pad</param>
        /// <returns>Workspace object van de geodatabase</returns>
        public static IWorkspace OpenGDB(string gdbFileFullName)
        {
            Type factoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
            IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
            if (!workspaceFactory.IsWorkspace(gdbFileFullName))
                return null;
            return workspaceFactory.OpenFromFile(gdbFileFullName, 0);
        }

        /// <summary>
        /// Opens the baseline geodatabase and then, on request, compacts it and adds missing route
        /// id indexes, in that order. compactResult is true only when the workspace supports
        /// compaction and reported it could compact; indexResult comes from SetRouteIndices. Both
        /// out values stay false when the workspace is null or the option is off.
        /// </summary>
        public static IWorkspace OpenBaselineGDB(string variantPath, bool compactDatabase, bool setRouteIndices, out bool compactResult, out bool indexResult)
        {
            // compact database
            IWorkspace workspace = OpenBaselineGDB(variantPath);
            compactResult = false;
            indexResult = false;
            if (workspace != null && compactDatabase)
            {
                IDatabaseCompact databaseCompact = workspace as IDatabaseCompact;
                if (databaseCompact != null && databaseCompact.CanCompact())
                {
                    databaseCompact.Compact();
                    compactResult = true;
                }
            }
            if (workspace != null && setRouteIndices)
            {
                indexResult = SetRouteIndices(workspace, DataProtocol.HoogtelijnenRouteProps.RouteIdFieldName);
            }
            return workspace;    
        }

        /// <summary>
        /// Visits feature classes inside every feature dataset whose name ends in _routes and
        /// standalone tables ending in _events (both case-insensitive), passing each to SetIndex
        /// for the route id field. The returned flag is overwritten per matching dataset, so it
        /// reports the last one visited.
        /// </summary>
        private static bool SetRouteIndices(IWorkspace workspace, string routeIdFieldName)
        {
            // check attributen
            bool indexIsSet = false;
            IEnumDatasetName enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            enumDatasetName.Reset();
            IDatasetName dsName = enumDatasetName.Next();
            while (dsName != null)
            {
                // SubsetNames enumerates the datasets inside a feature dataset; Reset positions
                // each enumerator at its start before Next is called.
                IEnumDatasetName fdSumDatasetName = dsName.SubsetNames;
                fdSumDatasetName.Reset();
                IDatasetName fds_DatasetName = fdSumDatasetName.Next();
                while (fds_DatasetName != null)
                {
                    if (fds_DatasetName.Name.ToLower().EndsWith("_routes"))
                        indexIsSet = SetIndex(workspace, routeIdFieldName, fds_DatasetName);
                    fds_DatasetName = fdSumDatasetName.Next();
                }
                dsName = enumDatasetName.Next();
            }
            enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTTable);
            enumDatasetName.Reset();
            dsName = enumDatasetName.Next();
            while (dsName != null)
            {
                if (dsName.Name.ToLower().EndsWith("_events"))
                    indexIsSet = SetIndex(workspace, routeIdFieldName, dsName);
                dsName = enumDatasetName.Next();
            }
            return indexIsSet;
        }

        /// <summary>
        /// Opens the dataset as a table and looks for any existing index on the field; when none is
        /// found, the geoprocessor adds one named idx_ plus the field name, at the workspace path
        /// joined with the dataset name, and true is returned.
        /// </summary>
        private static bool SetIndex(IWorkspace workspace, string fieldNameToIndex, IDatasetName datasetName)
        {
            bool indexIsSet = false;
            bool indexIsPresent = false;
            ITable table = ((IName)datasetName).Open() as ITable;
            if (table.FindField(fieldNameToIndex) != -1)
            {
                IEnumIndex enumIndex = table.Indexes.FindIndexesByFieldName(fieldNameToIndex);
                enumIndex.Reset();
                IIndex index = enumIndex.Next();
                // The loop body always breaks, so it acts as a test that the enumeration returned
                // at least one index.
                while (index != null)
                {
                    indexIsPresent = true;
                    break;
                }
            }
            if (!indexIsPresent)
            {
                BaselineSystem.GetInstance().GeoProcessor.AddAttributeIndex(Path.Combine(workspace.PathName, datasetName.Name), fieldNameToIndex, "idx_" + fieldNameToIndex);
                indexIsSet = true;
            }
            return indexIsSet;
        }

        /// <summary>
        /// Opent een baseline.gdb indien deze aanwezig is in de opgegeven variant
        /// </summary>
        /// <param name="variantPath">Het pad waarin de baseline.gdb geopend moet worden</param>
        /// <returns>De baselinGDB of null als deze niet bestaat</returns>
        public static IWorkspace OpenBaselineGDB(string variantPath)
        {
            // Opens the baseline geodatabase in the variant folder without first checking that it
            // is a workspace, so a missing geodatabase surfaces as an error from the factory
            // rather than as null.
            Type factoryType = typeof(ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass);
            IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
            return workspaceFactory.OpenFromFile(Path.Combine(variantPath, DataProtocol.FileNames.BaselineGDB), 0);
        }

        /// <summary>
        /// Deletes every feature class inside a feature dataset whose feature count, with no
        /// filter, is zero; feature classes outside feature datasets and tables are left alone.
        /// Empty classes are collected first and deleted only after both enumerations have
        /// finished, so the enumerators are not walked while datasets are removed.
        /// </summary>
        public static void RemoveEmptyFeatureClasses(IWorkspace workspace)
        {
            // Laad alle geodatasets in de geodatabase waarvan is verondersteld dat deze niet leeg zijn...
            List<IFeatureClass> listFcToRemove = new List<IFeatureClass>();
            IFeatureWorkspace fws = workspace as IFeatureWorkspace;
            IEnumDatasetName enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName fDatasetName = enumDatasetName.Next();
            while (fDatasetName != null)
            {
                IEnumDataset enumDs = fws.OpenFeatureDataset(fDatasetName.Name).Subsets;
                IDataset subset = enumDs.Next();
                while (subset != null)
                {
                    IFeatureClass featureClass = subset as IFeatureClass;
                    if (featureClass != null && featureClass.FeatureCount(null) == 0)
                    {
                        listFcToRemove.Add(featureClass);
                    }
                    subset = enumDs.Next();
                }
                fDatasetName = enumDatasetName.Next();
            }
            foreach (IFeatureClass fc in listFcToRemove)
            {
                IDataset ds = fc as IDataset;
                ds.Delete();
            }
        }

        /// <summary>
        /// Returns the spatial reference of the first subset of the first feature dataset that has
        /// one, and null when the workspace has no feature dataset with subsets; feature classes
        /// outside feature datasets are not consulted.
        /// </summary>
        public static ISpatialReference DetermineSpatialReference(IWorkspace workspace)
        {
            IFeatureWorkspace fws = workspace as IFeatureWorkspace;
            IEnumDatasetName enumDatasetName = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName fDatasetName = enumDatasetName.Next();
            while (fDatasetName != null)
            {
                IFeatureClass featureClass = (IFeatureClass)fws.OpenFeatureDataset(fDatasetName.Name).Subsets.Next();
                if (featureClass != null)
                {
                    return (featureClass as IGeoDataset).SpatialReference;
                }
                fDatasetName = enumDatasetName.Next();
            }
            return null;
        }

        /// <summary>
        /// compare tolerance length fields in featureclass
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="dataset"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static string GetFeatureClassCompareToleranceString(IWorkspace workspace, DatasetProperties dataset, double tolerance)
        {
            string toleranceString = string.Empty;
            IFeatureClass featureClass = (workspace as IFeatureWorkspace).OpenFeatureClass(dataset.Name);
            for (int i = 0; i < featureClass.Fields.FieldCount; i++)
            {
                IField field = featureClass.Fields.get_Field(i);
                if (field.Type == esriFieldType.esriFieldTypeDouble)
                {
                    toleranceString += String.Format("{0} {1};", field.Name, tolerance);
                }
            }
            // Each entry appends a semicolon, so only the last one is trimmed off.
            if (toleranceString.EndsWith(";"))
                toleranceString = toleranceString.TrimEnd(";".ToCharArray());
            return toleranceString;
        }

        /// <summary>
        /// Same construction as the feature class variant but opens the dataset as a table, so it
        /// also works for non-spatial tables.
        /// </summary>
        public static string GetTableCompareToleranceString(IWorkspace workspace, DatasetProperties dataset, double tolerance)
        {
            string toleranceString = string.Empty;
            ITable table = (workspace as IFeatureWorkspace).OpenTable(dataset.Name);
            for (int i = 0; i < table.Fields.FieldCount; i++)
            {
                IField field = table.Fields.get_Field(i);
                if (field.Type == esriFieldType.esriFieldTypeDouble)
                {
                    toleranceString += String.Format("{0} {1};", field.Name, tolerance);
                }
            }
            if (toleranceString.EndsWith(";"))
                toleranceString = toleranceString.TrimEnd(";".ToCharArray());
            return toleranceString;
        }

        /// <summary>
        /// determines the esriDatasetType
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="featureDatasetName"></param>
        /// <param name="datasetName"></param>
        /// <returns></returns>
        public static esriDatasetType DetermineDatasetType(IWorkspace workspace, string featureDatasetName, string datasetName)
        {
            IEnumDataset ds;
            if (String.IsNullOrEmpty(featureDatasetName))
            {
                // no feature dataset so determine based on datasetName
                ds = workspace.get_Datasets(esriDatasetType.esriDTAny);
            }
            else
            {
                if (!ExistsFeatureDataset(workspace, featureDatasetName))
                    throw (new BaselineException(String.Format(Baseline_Core.ErrorFeatureDatasetNotExist
                        , featureDatasetName)));
                ds = (workspace as IFeatureWorkspace).OpenFeatureDataset(featureDatasetName).Subsets;
            }
            IDataset dataset = ds.Next();
            while (dataset != null)
            {
                // A subset inside a feature dataset is checked before the feature dataset's own
                // name, so a feature class sharing its name with its feature dataset resolves to
                // the feature class type.
                if (dataset.Type == esriDatasetType.esriDTFeatureDataset)
                {
                    IEnumDataset subDs = (dataset as IFeatureDataset).Subsets;
                    IDataset subDataset = subDs.Next();
                    while (subDataset != null)
                    {
                        if (subDataset.Name.Equals(datasetName, StringComparison.OrdinalIgnoreCase))
                        {
                            return subDataset.Type;
                        }
                        subDataset = subDs.Next();
                    }
                }
                if (dataset.Name.Equals(datasetName, StringComparison.OrdinalIgnoreCase))
                {
                    return dataset.Type;
                }
                dataset = ds.Next();
            }
            return esriDatasetType.esriDTAny;
        }

        /// <summary>
        /// Haal de full path op van de batchfile
        /// </summary>
        /// <returns>De path van de batchfile</returns>
        public static string BatchFileFullName(string variantPath)
        {
            // The batch file sits in the variant's Lijsten folder; the path is returned whether or
            // not the file exists.
            return Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.BatchFile);
        }

        public static bool VariantBatchFileExists(string variantPath)
        {
            // Checks the Lijsten folder of the variant, whereas ReadVariantBatchFile and
            // WriteVariantsToBatchFile use the area folder for this file name.
            return File.Exists(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.VariantBatchFile));
        }

        /// <summary>
        /// Appends each non-empty line that does not start with '#' to the caller's list, without
        /// clearing it first; false only when the batch file is missing.
        /// </summary>
        public static bool ReadBatchFile(string variantPath, List<string> listNames)
        {
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.BatchFile);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string lijstNaam;
                while ((lijstNaam = reader.ReadLine()) != null)
                {
                    // String.IsNullOrEmpty keeps lines containing only spaces, which are added as
                    // names.
                    if (!lijstNaam.StartsWith("#") && !String.IsNullOrEmpty(lijstNaam))
                    {
                        listNames.Add(lijstNaam);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The variant batch file is read from the area folder found by GetAreaDir, so variantPath
        /// must lie below the configured data directory; otherwise GetAreaDir returns null and
        /// Path.Combine rejects it.
        /// </summary>
        public static bool ReadVariantBatchFile(string variantPath, List<string> variantNames)
        {
            string fileFullName = Path.Combine(GetAreaDir(variantPath), DataProtocol.FileNames.VariantBatchFile);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string lijstNaam;
                while ((lijstNaam = reader.ReadLine()) != null)
                {
                    if (!lijstNaam.StartsWith("#") && !String.IsNullOrEmpty(lijstNaam))
                    {
                        variantNames.Add(lijstNaam);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An empty list returns without touching the file, so an existing variant batch file is
        /// kept rather than emptied; otherwise the file in areaPath is overwritten.
        /// </summary>
        public static void WriteVariantsToBatchFile(string areaPath, List<string> variantNames)
        {
            if (variantNames.Count == 0)
                return;
            using (StreamWriter writer = new StreamWriter(Path.Combine(areaPath, DataProtocol.FileNames.VariantBatchFile)))
            {
                foreach (string name in variantNames)
                {
                    writer.WriteLine(name);
                }
            }
        }

        /// <summary>
        /// Same rule as WriteVariantsToBatchFile: nothing is written for an empty list, otherwise
        /// the batch file in Lijsten is overwritten.
        /// </summary>
        public static void WriteListNamesToBatchFile(string variantPath, List<string> listNames)
        {
            if (listNames.Count == 0)
                return;
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.BatchFile)))
            {
                foreach (string lijstNaam in listNames)
                {
                    writer.WriteLine(lijstNaam);
                }
            }
        }

        /// <summary>
        /// The returned array holds one entry, filled from the first line that is not empty and not
        /// a comment; false only when the ecotopes list file is missing.
        /// </summary>
        public static bool ReadEcotopesListFile(string variantPath, out string[] parameters)
        {
            parameters = new string[1];
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.EcotopesList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                int iParameter = 0;
                while (!reader.EndOfStream)
                {
                    string readline = reader.ReadLine();
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters[iParameter] = readline;
                        iParameter++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Entry 0 is always the variant path, also when the file is missing; entry 1 takes the
        /// first data line, giving a two-element array in the layout the callers pass on.
        /// </summary>
        public static bool ReadAssimilateMeasuresListFile(string variantPath, out string[] parameters)
        {
            parameters = new string[2];
            parameters[0] = variantPath;
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.AssimilateMeasuresList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                int iParameter = 1;
                while (!reader.EndOfStream)
                {
                    string readline = reader.ReadLine();
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters[iParameter] = readline;
                        iParameter++;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each parameter on its own line, overwriting the ecotopes list; no '#' comments
        /// are written, so reading it back returns the same non-empty values.
        /// </summary>
        public static void WriteEcotopesListFile(string variantPath, string[] parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.EcotopesList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Overwrites the weirs list with one entry per line; ReadWeirsListFile recognises only the
        /// three fixed names it checks for.
        /// </summary>
        public static void WriteWeirsListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.WeirsList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Collects the data lines, then reports for each of the fixed keys Kades, Kribben and
        /// Hoogteverschillijnen whether a line equals it exactly, case included. The dictionary
        /// always has these three keys when the file exists and is empty when it is missing.
        /// </summary>
        public static bool ReadWeirsListFile(string variantPath, out Dictionary<string, bool> parameters)
        {
            parameters = new Dictionary<string, bool>();
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.WeirsList);
            if (!File.Exists(fileFullName))
                return false;
            List<string> lines = new List<string>();
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                int iParameter = 0;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        lines.Add(readline);
                        iParameter++;
                    }
                }
            }
            parameters.Add("Kades", lines.Contains("Kades"));
            parameters.Add("Kribben", lines.Contains("Kribben"));
            parameters.Add("Hoogteverschillijnen", lines.Contains("Hoogteverschillijnen"));
            return true;
        }

        public static void WriteAssimilateMeasuresListFile(string variantPath, string[] parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.AssimilateMeasuresList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Reads the RGF list from the regular Lijsten folder, where a missing file just returns
        /// false.
        /// </summary>
        public static bool ReadRgfListFile(string variantPath, out string[] parameters)
        {
            return ReadRgfListFile(variantPath, out parameters, false);
        }

        /// <summary>
        /// Reads the RGF list from CompareLijsten, where a missing file throws.
        /// </summary>
        public static bool ReadRgfCompareListFile(string variantPath, out string[] parameters)
        {
            return ReadRgfListFile(variantPath, out parameters, true);
        }

        /// <summary>
        /// Fills a three-element array: entry 0 is the variant path, entries 1 and 2 take the first
        /// two data lines. The flag selects both the folder and the missing-file behaviour:
        /// exception for CompareLijsten, false for Lijsten.
        /// </summary>
        private static bool ReadRgfListFile(string variantPath, out string[] parameters, bool fromCompareLijsten)
        {
            parameters = new string[3];
            parameters[0] = variantPath;
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, fromCompareLijsten ? DataProtocol.DirectoryNames.CompareLijsten : DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.RgfList);
            if (!File.Exists(fileFullName))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(String.Format(Baseline_Core.ErrorFileNotExist, fileFullName));
                }
                else
                    return false;
            }
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                int iParameter = 1;
                while (!reader.EndOfStream)
                {
                    string readline = reader.ReadLine();
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters[iParameter] = readline;
                        iParameter++;
                    }
                }
            }
            return true;
        }

        public static void WriteRgfListFile(string variantPath, string[] parameters)
        {
            WriteRgfListFile(variantPath, parameters, false);
        }

        public static void WriteRgfCompareListFile(string variantPath, string[] parameters)
        {
            WriteRgfListFile(variantPath, parameters, true);
        }

        /// <summary>
        /// Writes the parameters to the RGF list in Lijsten or CompareLijsten; only the compare
        /// folder is created on demand, since a variant built from the tree already has Lijsten.
        /// </summary>
        public static void WriteRgfListFile(string variantPath, string[] parameters, bool toCompareLijsten)
        {
            DirectoryInfo compareLijstenDirectory = VariantSubDirectory(variantPath, toCompareLijsten ? DataProtocol.DirectoryNames.CompareLijsten : DataProtocol.DirectoryNames.Lijsten);
            if (toCompareLijsten && !compareLijstenDirectory.Exists)
                compareLijstenDirectory.Create();
            using (StreamWriter writer = new StreamWriter(Path.Combine(compareLijstenDirectory.FullName, DataProtocol.FileNames.RgfList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// The list starts with the variant path, followed by the data lines, so callers get the
        /// path at index 0 even when the file is missing and false is returned.
        /// </summary>
        public static bool ReadRoughnessElementsListFile(string variantPath, out List<string> parameters)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.RoughnessElementsList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites the roughness elements list with the given lines; the caller decides whether
        /// a leading variant path is included.
        /// </summary>
        public static void WriteRoughnessElementsListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.RoughnessElementsList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }


        /// <summary>
        /// Sorts the entries of the elevation model list and reports, for eight known feature
        /// classes, whether each is listed and whether it exists in the baseline geodatabase. Each
        /// result is a pair whose key means listed and whose value means present. Entries naming a
        /// bandijken height field set the ref string instead; the rest are sorted by geometry type.
        /// Returns false and leaves the dictionaries untouched when the list file is missing.
        /// </summary>
        public static bool ReadElevationModelFromListFile(string activeVariant, EnumLogType logType, Dictionary<string, KeyValuePair<bool, bool>> pointItems, Dictionary<string, KeyValuePair<bool, bool>> lineItems, Dictionary<string, KeyValuePair<bool, bool>> limitItems, ref string bandijkenHeightFieldItemToProcess)
        {
            bool returnValue = true;
            List<string> parameters;
            IWorkspace workspace = GeoDatabaseHelper.OpenBaselineGDB(activeVariant);
            List<string> pointListItems = new List<string>();
            List<string> polylineListItems = new List<string>();
            List<string> limitListItems = new List<string>();
            if (GeoDatabaseHelper.ReadElevationModelListFile(activeVariant, out parameters))
            {
                // Fill the lists
                for (int i = 0; i < parameters.Count; i++)
                {
                    // The height field names are compared in lower case, so the list must hold its
                    // names in lower case for this lookup to match; the last such entry in the
                    // file wins.
                    if (dataProtocol.BandijkenEventsHeightFieldNames.IndexOf(parameters[i].ToLower()) >= 0)
                    {
                        bandijkenHeightFieldItemToProcess = parameters[i];
                    }
                    else
                    {
                        switch (FeatureClassHelper.DetermineShapeType(workspace, parameters[i]))
                        {
                            case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                                pointListItems.Add(parameters[i]);
                                break;
                            case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                                polylineListItems.Add(parameters[i]);
                                break;
                            case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                                limitListItems.Add(parameters[i]);
                                break;
                            // A null geometry type is how DetermineShapeType reports a name
                            // missing from the database; the entry is logged and skipped, while
                            // any other unsupported geometry stops the read with an exception.
                            case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryNull:
                                BaselineSystem.GetInstance().Log.Info(logType, String.Format("Featureclass {0} in listfile is not present in database, it will be skipped.", parameters[i]));
                                break;
                            default:
                                throw (new BaselineException(String.Format(Baseline_Core.ErrorUnknownGeometryType, parameters[i], activeVariant)));
                        }
                    }
                }

                // point list
                string pointNameZ = DataProtocol.ZomerbedHoogtes.Name;
                string pointNameW = DataProtocol.WinterbedHoogtes.Name;
                string pointNameO = DataProtocol.OeverHoogtes.Name;
                string pointNameP = DataProtocol.PlasHoogtes.Name;
                // polyline list
                string polylineNameHv = DataProtocol.HoogteverschilLijnenRoutes.Name;
                string polylineNameB = DataProtocol.BreuklijnenRoutes.Name;
                string polylineNameBk = DataProtocol.BandijkenRoutes.Name;
                // limit list
                string limitNameSec = DataProtocol.Secties.Name;

                // Dictionary.Add throws on an existing key, so the caller must pass dictionaries
                // that do not already hold these names. A name is counted as listed only when its
                // list of the matching geometry type contains it, with exact case.
                bool z = FeatureClassHelper.ExistsFeatureClass(workspace, pointNameZ);
                pointItems.Add(pointNameZ, new KeyValuePair<bool, bool>(pointListItems.IndexOf(pointNameZ) != -1, z));
                bool w = FeatureClassHelper.ExistsFeatureClass(workspace, pointNameW);
                pointItems.Add(pointNameW, new KeyValuePair<bool, bool>(pointListItems.IndexOf(pointNameW) != -1, w));
                bool o = FeatureClassHelper.ExistsFeatureClass(workspace, pointNameO);
                pointItems.Add(pointNameO, new KeyValuePair<bool, bool>(pointListItems.IndexOf(pointNameO) != -1, o));
                bool p = FeatureClassHelper.ExistsFeatureClass(workspace, pointNameP);
                pointItems.Add(pointNameP, new KeyValuePair<bool, bool>(pointListItems.IndexOf(pointNameP) != -1, p));
                bool hv = FeatureClassHelper.ExistsFeatureClass(workspace, polylineNameHv);
                lineItems.Add(polylineNameHv, new KeyValuePair<bool, bool>(polylineListItems.IndexOf(polylineNameHv) != -1, hv));
                bool b = FeatureClassHelper.ExistsFeatureClass(workspace, polylineNameB);
                lineItems.Add(polylineNameB, new KeyValuePair<bool, bool>(polylineListItems.IndexOf(polylineNameB) != -1, b));
                bool bk = FeatureClassHelper.ExistsFeatureClass(workspace, polylineNameBk);
                lineItems.Add(polylineNameBk, new KeyValuePair<bool, bool>(polylineListItems.IndexOf(polylineNameBk) != -1, bk));
                bool lSec = FeatureClassHelper.ExistsFeatureClass(workspace, limitNameSec);
                limitItems.Add(limitNameSec, new KeyValuePair<bool, bool>(limitListItems.IndexOf(limitNameSec) != -1, lSec));
            }
            else
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// Collects the non-empty, non-comment lines of the elevation model list; unlike most list
        /// readers here it does not prepend the variant path.
        /// </summary>
        private static bool ReadElevationModelListFile(string variantPath, out List<string> parameters)
        {
            parameters = new List<string>();
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.ElevationModelList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Overwrites the elevation model list; entries are later classified by
        /// ReadElevationModelFromListFile, so each should be a feature class name or a bandijken
        /// height field name.
        /// </summary>
        public static void WriteElevationModelListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.ElevationModelList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Starts the list with the variant path; only lines beginning with '#' are skipped, so
        /// empty lines are kept and count as entries, unlike most readers in this class.
        /// </summary>
        public static bool ReadWaquaListFile(string variantPath, out List<string> parameters)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.WaquaList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#"))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites the Waqua list with one line per parameter.
        /// </summary>
        public static void WriteWaquaListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.WaquaList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Same rules as ReadWaquaListFile for the Delft3D list: variant path first, comment lines
        /// dropped, empty lines kept.
        /// </summary>
        public static bool ReadDelft3DListFile(string variantPath, out List<string> parameters)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.Delft3DList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#"))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites the Delft3D list with one line per parameter.
        /// </summary>
        public static void WriteDelft3DListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.Delft3DList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Same rules as ReadWaquaListFile for the Swan list: variant path first, comment lines
        /// dropped, empty lines kept.
        /// </summary>
        public static bool ReadSwanListFile(string variantPath, out List<string> parameters)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.SwanList);
            if (!File.Exists(fileFullName))
                return false;
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#"))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites the Swan list with one line per parameter.
        /// </summary>
        public static void WriteSwanListFile(string variantPath, List<string> parameters)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.SwanList)))
            {
                foreach (string s in parameters)
                {
                    writer.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Uses the strict mode, so a missing measure list or measure folder throws instead of
        /// returning false.
        /// </summary>
        public static bool ReadMeasureFile(string variantPath, out List<Measure> measureList)
        {
            return ReadMeasureFile(variantPath, out measureList, true);
        }

        /// <summary>
        /// Each data line is a measure folder relative to the variant, resolved to a full path; for
        /// variant C:\D\A\V and line ..\M1 the measure is C:\D\A\M1. The file always comes from
        /// Lijsten; the flag only chooses between exceptions and false. In the non-strict mode the
        /// first missing folder returns false with the earlier measures already in measureList.
        /// </summary>
        public static bool ReadMeasureFile(string variantPath, out List<Measure> measureList, bool fromCompareLijsten)
        {
            measureList = new List<Measure>();
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.MeasureList);
            if (!File.Exists(fileFullName))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(String.Format(Baseline_Core.ErrorFileNotExist, fileFullName));
                }
                else
                    return false;
            }
            string line = String.Empty;
            // The file text comes from the geoprocessor as one string and is split on line feeds;
            // trimming tabs and carriage returns then handles Windows line endings and leading or
            // trailing tabs.
            string[] lines = BaselineSystem.GetInstance().GeoProcessor.FileToString(fileFullName).Split('\n');
            char[] trims = new char[] { '\t', '\r' };
            for (int j = 0; j < lines.GetLength(0); j++)
            {
                line = lines[j].Trim(trims);
                if (!String.IsNullOrEmpty(line) && !line.StartsWith("#"))
                {
                    string measurePath = Path.GetFullPath(Path.Combine(variantPath, line));
                    if (Directory.Exists(measurePath))
                    {
                        Measure m = new Measure(measurePath, variantPath);
                        measureList.Add(m);
                    }
                    else
                    {
                        if (fromCompareLijsten)
                            throw (new BaselineException(String.Format(Baseline_Core.ErrorMeasureNotFound, line)));
                        else
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Array form of the erase list reader in strict mode: a missing file throws, and element 0
        /// of the result is the given path.
        /// </summary>
        public static bool ReadEraseListFile(string measurePath, out string[] parameters)
        {
            List<string> result;
            bool success = ReadEraseListFile(measurePath, out result, true);
            parameters = result.ToArray();
            return success;
        }

        /// <summary>
        /// The list starts with the path passed in, followed by the non-empty, non-comment lines of
        /// the erase list in that path's Lijsten folder.
        /// </summary>
        public static bool ReadEraseListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.EraseList);
            if (!File.Exists(fileFullName))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(String.Format(Baseline_Core.ErrorFileNotExist, fileFullName));
                }
                else
                    return false;
            }
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Array form of the add list reader in strict mode: a missing file throws, and element 0
        /// is the given path.
        /// </summary>
        public static bool ReadAppendListFile(string measurePath, out string[] parameters)
        {
            List<string> result;
            bool success = ReadAppendListFile(measurePath, out result, true);
            parameters = result.ToArray();
            return success;
        }

        /// <summary>
        /// Same layout as ReadEraseListFile, reading the add list instead; DetermineVariantType
        /// uses the presence of both files to classify a measure.
        /// </summary>
        public static bool ReadAppendListFile(string variantPath, out List<string> parameters, bool fromCompareLijsten)
        {
            parameters = new List<string>();
            parameters.Add(variantPath);
            string fileFullName = Path.Combine(VariantSubDirectory(variantPath, DataProtocol.DirectoryNames.Lijsten).FullName, DataProtocol.FileNames.AddList);
            if (!File.Exists(fileFullName))
            {
                if (fromCompareLijsten)
                {
                    throw new BaselineException(String.Format(Baseline_Core.ErrorFileNotExist, fileFullName));
                }
                else
                    return false;
            }
            using (StreamReader reader = new StreamReader(fileFullName))
            {
                string readline;
                while ((readline = reader.ReadLine()) != null)
                {
                    if (!readline.StartsWith("#") && !String.IsNullOrEmpty(readline))
                    {
                        parameters.Add(readline);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A workspace that does not report the property gives false, so any where clause is
        /// accepted. A reported value of -1 means no limit and gives false too.
        /// </summary>
        public static bool ExceedsMaxWhereclauseLength(IWorkspace workspace, string whereClause)
        {
            IWorkspaceProperty property = ((IWorkspaceProperties)workspace).get_Property(esriWorkspacePropertyGroupType.esriWorkspacePropertyGroup, (int)esriWorkspacePropertyType.esriWorkspacePropMaxWhereClauseLength);
            int maxLength = -1;
            if (property.IsSupported)
            {
                maxLength = Convert.ToInt32(property.PropertyValue);
            }
            else
                return false;
            if (maxLength == -1)
                return false;
            // For a workspace reporting 1000, a clause of 1200 characters gives true and one of
            // 1000 gives false.
            return whereClause.Length > maxLength;
        }

        /// <summary>
        /// True only when every feature dataset and every top-level feature class of the workspace
        /// has a spatial reference whose factory code equals srID; the first mismatch ends the
        /// check.
        /// </summary>
        public static bool CompareWorkspaceProjection(IWorkspace workspace, int srID)
        {
            return CompareDatasetProjection(workspace.get_Datasets(esriDatasetType.esriDTFeatureDataset), srID) && CompareDatasetProjection(workspace.get_Datasets(esriDatasetType.esriDTFeatureClass), srID);
        }

        public static bool CompareDatasetProjection(IEnumDataset datasets, int srID)
        {
            // A dataset whose spatial reference has no factory code, such as a custom one, reports
            // its own code and so fails the comparison unless srID matches it.
            for (IDataset dataset = datasets.Next(); dataset != null; dataset = datasets.Next())
            {
                if ((dataset as IGeoDataset).SpatialReference.FactoryCode != srID)
                    return false;            
            }
            return true;
        }

        /// <summary>
        /// Any failure while creating the spatial reference, such as an unknown code, is swallowed
        /// and reported as null.
        /// </summary>
        public static object SpatialReferenceObject(int srID)
        {
            try
            {
                return new SpatialReferenceEnvironment().CreateSpatialReference(srID);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Turns a null spatial reference into a BaselineException before any geodatabase is
        /// opened, then applies it to the feature datasets and the top-level feature classes.
        /// OpenGDB returns null for a path that is not a file geodatabase.
        /// </summary>
        public static void SetGDBProjection(string geodatabasePath, int srID)
        {
            ISpatialReference spatialReference = SpatialReferenceObject(srID) as ISpatialReference;
            if (spatialReference == null)
                throw new BaselineException("Spatial reference cannot be created for id: " + srID);
            IWorkspace geoDataBase = OpenGDB(geodatabasePath);
            SetDatasetsProjection(geoDataBase.get_Datasets(esriDatasetType.esriDTFeatureDataset), spatialReference);
            SetDatasetsProjection(geoDataBase.get_Datasets(esriDatasetType.esriDTFeatureClass), spatialReference);   
        }

        /// <summary>
        /// Each dataset in the enumeration is altered in place through its schema-edit interface,
        /// changing its stored spatial reference.
        /// </summary>
        public static void SetDatasetsProjection(IEnumDataset datasets, ISpatialReference spatialReference)
        {
            for (IDataset dataset = datasets.Next(); dataset != null; dataset = datasets.Next())
                if ((dataset as IGeoDataset).SpatialReference != spatialReference)
                    (dataset as IGeoDatasetSchemaEdit).AlterSpatialReference(spatialReference);
        }

        /// <summary>
        /// Applies the projection to the four template geodatabases named in Settings in a fixed
        /// order; an exception in one leaves the later ones unchanged.
        /// </summary>
        public static void SetTemplateProjection(Settings settings, int srID)
        {
            SetGDBProjection(settings.TemplateVariantGeoDatabasePath, srID);
            SetGDBProjection(settings.MeasureGeoDatabasePath, srID);
            SetGDBProjection(settings.BaswaqWaquaTemplateGeoDatabasePath, srID);
            SetGDBProjection(settings.BaswaqRgfTemplateGeoDatabasePath, srID);
        }

        #endregion .GDB
        #endregion Methods
    }
}
