/*
 * Tests the utility layer one class at a time: Settings reading and writing its XML file,
 * BaselineLogger routing messages to context loggers and naming log files, IOHelper file
 * operations, and Tree parent links. The file-based test classes each use a temp folder named with
 * a fresh GUID per test instance and delete it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Baseline.Util.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "util-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Guarded because the factory test never creates the folder.
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void NewFileGetsEveryKeyWithDefaultsAndSettersWriteBack()
        {
            Directory.CreateDirectory(_dir);
            // The constructor writes the file when it is missing, with every key at its default.
            var settings = new Settings(_dir, "Baseline.user.config");
            Assert.True(File.Exists(Path.Combine(_dir, "Baseline.user.config")));
            Assert.Equal(LogFormat.PlainText, settings.LogFormat);
            Assert.False(string.IsNullOrEmpty(settings.TemplateGdb));

            settings.ActiveVariantPath = @"C:\data\area\variant";
            settings.DataDirectory = @"C:\data";
            settings.LogFormat = LogFormat.Xml;
            // The DataDirectory and LogFormat setters only write the file: the field follows on Refresh.
            Assert.Null(settings.DataDirectory);
            Assert.Equal(LogFormat.PlainText, settings.LogFormat);

            var reread = new Settings(_dir, "Baseline.user.config");
            Assert.Equal(@"C:\data\area\variant", reread.ActiveVariantPath);
            Assert.Equal(@"C:\data", reread.DataDirectory);
            Assert.Equal(LogFormat.Xml, reread.LogFormat);
        }

        [Fact]
        public void KeyMissingFromAnOlderFileFallsBackInMemoryAndCannotBeWritten()
        {
            Directory.CreateDirectory(_dir);
            // The file holds only LogFormat, with a value that names no LogFormat, and no other
            // key.
            File.WriteAllText(Path.Combine(_dir, "old.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"LogFormat\" value=\"nonsense\" /></appSettings></configuration>");
            var settings = new Settings(_dir, "old.config");
            // The unreadable value falls back to PlainText and the absent TemplateGdb to its
            // default, in memory only; setting Projection, a key the file lacks, throws.
            Assert.Equal(LogFormat.PlainText, settings.LogFormat);
            Assert.False(string.IsNullOrEmpty(settings.TemplateGdb));
            Assert.Throws<BaselineException>(() => settings.Projection = "28992");
        }

        [Fact]
        public void FactoryKeepsSettingsUnderLocalAppData()
        {
            var settings = new SettingsFactory().GetSettings();
            Assert.EndsWith(Settings.BaselineAppDataFolder, settings.ConfigPath);
        }
    }

    public class LoggerTests : IDisposable
    {
        /// <summary>
        /// Keeps every logged event in memory so a test can ask which logger took each message.
        /// </summary>
        private readonly MemoryAppender _appender = new MemoryAppender();
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "util-log-" + Guid.NewGuid().ToString("N"));

        public LoggerTests()
        {
            // Attaches the appender to the root logger, so events from every named logger reach
            // it.
            BasicConfigurator.Configure(_appender);
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Removes the appender again so the next test starts from an empty configuration.
            log4net.LogManager.ResetConfiguration();
            Directory.Delete(_dir, true);
        }

        private string LoggerOf(string message)
        {
            // Single fails the test when a message was logged twice or not at all.
            return _appender.GetEvents().Single(e => (string)e.MessageObject == message).LoggerName;
        }

        [Fact]
        public void CallersNamesGoToTheLoggerOfTheirContext()
        {
            var logger = new BaselineLogger(typeof(LoggerTests), new Settings(_dir, "log.config"));
            string name = typeof(LoggerTests).ToString();

            // Plain messages go to the type's logger, a function logger adds _Functions and a
            // batch logger adds _Batch. When a function inside a batch finishes, messages return
            // to _Batch, not to the plain logger.
            logger.Info(EnumLogType.Detail, "before");
            logger.ActivateFunctionLogger("Clip", _dir);
            logger.Info(EnumLogType.Detail, "in function");
            // System messages stay on the plain logger even while a function logger is active.
            logger.Error(EnumLogType.System, "system");
            logger.FinishFunctionLogger();
            logger.ActivateBatchLogger(_dir);
            logger.Warn(EnumLogType.Validation, "in batch");
            logger.ActivateFunctionLogger("Check", _dir);
            logger.FinishFunctionLogger();
            logger.Info(EnumLogType.Validation, "batch after its function");
            logger.FinishBatchLogger();
            logger.Info(EnumLogType.Detail, "after");
            // Outside any function or batch, Compare messages still go to _Compare.
            logger.Info(EnumLogType.Compare, "compare");

            Assert.Equal(name, LoggerOf("before"));
            Assert.Equal(name + "_Functions", LoggerOf("in function"));
            Assert.Equal(name, LoggerOf("system"));
            Assert.Equal(name + "_Batch", LoggerOf("in batch"));
            Assert.Equal(name + "_Batch", LoggerOf("batch after its function"));
            Assert.Equal(name, LoggerOf("after"));
            Assert.Equal(name + "_Compare", LoggerOf("compare"));
        }

        [Fact]
        public void LogFilesNeedAPathAndFollowTheLogFormat()
        {
            var settings = new Settings(_dir, "log.config");
            var logger = new BaselineLogger(typeof(LoggerTests), settings);
            // An empty or null log folder throws before any file is named.
            Assert.Throws<BaselineException>(() => logger.ActivateFunctionLogger("Clip", ""));
            Assert.Throws<BaselineException>(() => logger.ActivateBatchLogger(null));
            // Under PlainText the function log file is the function name with .log.
            Assert.Equal(Path.Combine(_dir, "Clip.log"), logger.ActivateFunctionLogger("Clip", _dir));
            settings.LogFormat = LogFormat.Xml;
            // Refresh is needed because the LogFormat setter only writes the file; the batch log
            // is then named FunctionBatch.xml.
            settings.Refresh();
            Assert.Equal(Path.Combine(_dir, "FunctionBatch.xml"), logger.ActivateBatchLogger(_dir));
        }
    }

    public class IOHelperTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "util-io-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void CopyDirectoryRenamesAtEveryDepthAndRespectsOverwrite()
        {
            string source = Path.Combine(_dir, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "a");
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "sub a");
            File.WriteAllText(Path.Combine(source, "b.txt"), "b");
            string destination = Path.Combine(_dir, "dst");

            // The rename map applies by file name at every depth, so sub/a.txt also becomes
            // sub/renamed.txt, while b.txt keeps its name.
            IOHelper.CopyDirectory(source, destination, false, new Dictionary<string, string> { { "a.txt", "renamed.txt" } });

            Assert.Equal("a", File.ReadAllText(Path.Combine(destination, "renamed.txt")));
            Assert.Equal("sub a", File.ReadAllText(Path.Combine(destination, "sub", "renamed.txt")));
            Assert.True(File.Exists(Path.Combine(destination, "b.txt")));
            // A second copy into the same destination without overwrite throws IOException; a
            // missing source throws BaselineException even with overwrite.
            Assert.Throws<IOException>(() => IOHelper.CopyDirectory(source, destination, false));
            Assert.Throws<BaselineException>(() => IOHelper.CopyDirectory(Path.Combine(_dir, "none"), destination, true));
            // CopyFile reports false when the target exists and overwrite is off, and true when it
            // overwrites.
            Assert.False(IOHelper.CopyFile(Path.Combine(source, "b.txt"), Path.Combine(destination, "b.txt"), false));
            Assert.True(IOHelper.CopyFile(Path.Combine(source, "b.txt"), Path.Combine(destination, "b.txt"), true));
        }

        [Fact]
        public void DeleteDirectoryContentsKeepsOrRemovesTheFolder()
        {
            string folder = Path.Combine(_dir, "f");
            Directory.CreateDirectory(Path.Combine(folder, "sub", "deeper"));
            File.WriteAllText(Path.Combine(folder, "sub", "deeper", "x.txt"), "x");
            File.WriteAllText(Path.Combine(folder, "y.txt"), "y");

            // false empties the folder and keeps it; true removes it, and a further call on the
            // now missing folder must not throw.
            IOHelper.DeleteDirectoryContents(folder, false);
            Assert.True(Directory.Exists(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));

            IOHelper.DeleteDirectoryContents(folder, true);
            Assert.False(Directory.Exists(folder));
            IOHelper.DeleteDirectoryContents(folder, true);
        }

        [Fact]
        public void FollowingNonExistingPathAndLastLine()
        {
            string run = Path.Combine(_dir, "Run");
            Directory.CreateDirectory(run + "1");
            // Numbering starts at 1 and Run1 exists, so the first free name is Run2; the bare Run
            // is not offered although it does not exist.
            Assert.Equal(run + "2", IOHelper.FindFollowingNonExistingPath(run));

            string file = Path.Combine(_dir, "log.txt");
            File.WriteAllText(file, "first\r\nsecond\r\nlast line\r\n");
            // The trailing line break, CRLF or LF, does not count as an empty last line.
            Assert.Equal("last line", IOHelper.LastLine(file));
            File.WriteAllText(file, "only line\n");
            Assert.Equal("only line", IOHelper.LastLine(file));
        }
    }

    public class TreeTests
    {
        private class Aware : ITreeNodeAware<Aware>
        {
            /// <summary>
            /// Set by the TreeNode constructor, as the last assertion checks.
            /// </summary>
            public TreeNode<Aware> Node { get; set; }
        }

        [Fact]
        public void ChildrenKnowTheirParentAndAwareValuesTheirNode()
        {
            var tree = new Tree<string>("variant");
            // Children.Add takes a value or a ready node and returns the node, with Parent set to
            // the node that added it.
            var data = tree.Children.Add("data");
            var grid = data.Children.Add(new TreeNode<string>("grid"));

            Assert.Same(tree, data.Parent);
            Assert.Same(data, grid.Parent);
            Assert.Equal("grid", tree.Children[0].Children[0].Value);
            Assert.Null(tree.Parent);

            var value = new Aware();
            var node = new TreeNode<Aware>(value);
            Assert.Same(node, value.Node);
        }
    }
}
