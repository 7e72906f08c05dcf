/*
 * Loads the module and tool lists from PythonTools.json next to the executing assembly and looks
 * tools up by module and tool key. Instance guards construction with a one-slot semaphore. Each
 * read calls Create, which reads and parses the file again, but keeps the first instance it
 * stored. A failure to read or parse is logged, and the shared instance is replaced with one whose
 * module lists are all null.
 */
using Baseline.Logic.Constants.Python;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;

namespace Baseline.Logic.PythonTools
{
    public class PythonTools
    {
        private static readonly Semaphore _semaphoreSingleton = new Semaphore(1, 1);

        private static PythonTools? _instance;

        public static PythonTools Instance
        {
            get
            {
                _semaphoreSingleton.WaitOne();
                try
                {
                    var tools = Create();
                    // ??= keeps an existing instance, so the result of any later successful parse
                    // is discarded.
                    _instance ??= new PythonTools(tools);
                } catch (Exception e)
                {
                    LogLogic.Instance.Error(e);
                    // Replaces any earlier instance, and because later reads fill only a null
                    // instance, this empty one then stays.
                    _instance = new PythonTools();
                }
                finally
                {
                    _semaphoreSingleton.Release();
                }
                return _instance;
            }
        }

        public PythonModules Tools { get; }

        /// <summary>Initializes a new instance of the <see cref="PythonTools"/> class.</summary>
        public PythonTools()
        {
            Tools = new PythonModules();
        }

        /// <summary>Initializes a new instance of the <see cref="PythonTools"/> class.</summary>
        /// <param name="tools">The tools.</param>
        public PythonTools(PythonModules tools)
        {
            Tools = tools;
        }

        public static PythonModules Create()
        {
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "", "PythonTools/PythonTools.json");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            var content = File.ReadAllText(path);
            var comments = JsonConvert.DeserializeObject<PythonModules>(content);
            // A file holding only the JSON null makes DeserializeObject return null, which is
            // turned into an exception here.
            return comments ?? throw new JsonException();
        }

        public PythonTool Get(PythonModule module, string tool)
        {
            switch (module)
            {
                case PythonModule.Input:
                    // Tool keys must match exactly, case included, and the first match wins. A
                    // missing list or tool yields a default PythonTool named "Invalid Tool".
                    return Tools.Input?.Find(item => item.Tool == tool) ?? new PythonTool();
                case PythonModule.Advanced:
                    return Tools.Advanced?.Find(item => item.Tool == tool) ?? new PythonTool();
                case PythonModule.Bas2FM:
                    return Tools.Bas2FM?.Find(item => item.Tool == tool) ?? new PythonTool();
                case PythonModule.Validation:
                    return Tools.Validation?.Find(item => item.Tool == tool) ?? new PythonTool();
                case PythonModule.Converter:
                    return Tools.Converter?.Find(item => item.Tool == tool) ?? new PythonTool();
                case PythonModule.Swan:
                    return Tools.Swan?.Find(item => item.Tool == tool) ?? new PythonTool();
                default:
                    return new PythonTool();
            }
        }
    }
}
