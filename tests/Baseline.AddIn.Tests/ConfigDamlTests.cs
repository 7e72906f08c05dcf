using System.Collections;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using System.Text.Json;
using Xunit;

namespace Baseline.AddIn.Tests;

/// <summary>
/// Holds the Config.daml that ships beside the add-in against the built assemblies: ArcGIS Pro creates
/// every class the DAML names, opens the dock panes by the ids the code and the Python tool catalogue
/// use, and enables controls from the states the code sets. WPF does not run here, so the assemblies
/// are read as metadata.
/// </summary>
public class ConfigDamlTests : IDisposable
{
    private static readonly XNamespace Ns = "http://schemas.esri.com/DADF/Registry";

    private readonly string _dir;
    private readonly XElement _daml;
    private readonly DefaultAssemblyResolver _resolver = new();
    private readonly AssemblyDefinition _addIn;
    private readonly AssemblyDefinition _logic;

    public ConfigDamlTests()
    {
        _dir = typeof(ConfigDamlTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "AddInOutput").Value!;
        _daml = XDocument.Load(Path.Combine(_dir, "Config.daml")).Root!;
        _resolver.AddSearchDirectory(_dir);
        var parameters = new ReaderParameters { AssemblyResolver = _resolver };
        _addIn = AssemblyDefinition.ReadAssembly(Path.Combine(_dir, "Baseline.AddIn.dll"), parameters);
        _logic = AssemblyDefinition.ReadAssembly(Path.Combine(_dir, "Baseline.Logic.dll"), parameters);
    }

    public void Dispose()
    {
        _addIn.Dispose();
        _logic.Dispose();
        _resolver.Dispose();
    }

    [Fact]
    public void EveryClassNameIsATypeOfItsKind()
    {
        Assert.Equal("Baseline.AddIn.dll", (string?)_daml.Attribute("defaultAssembly"));
        var defaultNamespace = (string)_daml.Attribute("defaultNamespace")!;
        var kinds = new Dictionary<string, string>
        {
            ["insertModule"] = "ArcGIS.Desktop.Framework.Contracts.Module",
            ["button"] = "ArcGIS.Desktop.Framework.Contracts.Button",
            ["tool"] = "ArcGIS.Desktop.Mapping.MapTool",
            ["gallery"] = "ArcGIS.Desktop.Framework.Contracts.Gallery",
            ["dockPane"] = "ArcGIS.Desktop.Framework.Contracts.DockPane",
            ["insertPage"] = "ArcGIS.Desktop.Framework.Contracts.Page",
            ["content"] = "System.Windows.Controls.UserControl",
        };

        var named = _daml.Descendants().Where(e => e.Attribute("className") != null).ToList();
        Assert.NotEmpty(named);
        var faults = new List<string>();
        foreach (var element in named)
        {
            var className = defaultNamespace + "." + (string)element.Attribute("className")!;
            var type = _addIn.MainModule.GetType(className);
            if (type == null)
                faults.Add($"{element.Name.LocalName} {className}: no such type");
            else if (!kinds.TryGetValue(element.Name.LocalName, out var kind))
                faults.Add($"{element.Name.LocalName} {className}: unexpected element");
            else if (!BaseTypes(type).Contains(kind))
                faults.Add($"{element.Name.LocalName} {className}: not a {kind}");
        }
        Assert.Empty(faults);

        // Every button, tool and gallery class of the add-in is on the ribbon.
        var declared = named.Select(e => defaultNamespace + "." + (string)e.Attribute("className")!).ToHashSet();
        var controls = _addIn.MainModule.Types.Where(t => !t.IsAbstract && BaseTypes(t).Any(b =>
            b is "ArcGIS.Desktop.Framework.Contracts.Button" or "ArcGIS.Desktop.Mapping.MapTool" or "ArcGIS.Desktop.Framework.Contracts.Gallery"));
        Assert.Empty(controls.Select(t => t.FullName).Where(n => !declared.Contains(n)));
    }

    [Fact]
    public void EveryDockPaneThatIsOpenedIsDeclared()
    {
        var panes = _daml.Descendants(Ns + "dockPane").Select(e => (string)e.Attribute("id")!).ToList();
        Assert.Equal(panes.Count, panes.Distinct().Count());

        // The ids written in the code (pane view models, the gallery) ...
        var opened = Strings(_addIn).Where(s => s.StartsWith("Baseline_AddIn_Panels_")).ToList();
        Assert.Contains("Baseline_AddIn_Panels_PaneSelectVariant", opened);
        // ... and those the Python tool catalogue beside the logic assembly gives to the Python panes.
        using var catalogue = JsonDocument.Parse(File.ReadAllText(Path.Combine(_dir, "PythonTools", "PythonTools.json")));
        var fromCatalogue = catalogue.RootElement.EnumerateObject()
            .SelectMany(module => module.Value.EnumerateArray().Select(tool => tool.GetProperty("Dockpane").GetString()))
            .Where(id => !string.IsNullOrEmpty(id)).Cast<string>().ToList();
        Assert.NotEmpty(fromCatalogue);

        Assert.Empty(opened.Concat(fromCatalogue).Where(id => !panes.Contains(id)).Distinct());

        // The module the code looks up is the one declared.
        Assert.Contains("Baseline_AddIn_Module", Strings(_addIn));
        Assert.Equal("Baseline_AddIn_Module", (string?)_daml.Descendants(Ns + "insertModule").Single().Attribute("id"));
    }

    [Fact]
    public void EveryToolTheAddInLooksUpIsInTheCatalogue()
    {
        // PythonTools.Get(module, tool) finds a tool only in the catalogue list named like the module; any
        // other module or tool gives "Invalid Tool" with an empty pane id, and the button opens nothing.
        var modules = _logic.MainModule.GetType("Baseline.Logic.Constants.Python.PythonModule").Fields
            .Where(f => f.HasConstant).GroupBy(f => (int)f.Constant).ToDictionary(g => g.Key, g => g.First().Name);
        using var catalogue = JsonDocument.Parse(File.ReadAllText(Path.Combine(_dir, "PythonTools", "PythonTools.json")));
        var listed = catalogue.RootElement.EnumerateObject()
            .SelectMany(module => module.Value.EnumerateArray().Select(tool => (module.Name, tool.GetProperty("Tool").GetString())))
            .ToHashSet();

        var lookups = Methods(_addIn).SelectMany(m => m.Body.Instructions)
            .Where(i => i.Operand is MethodReference { Name: "Get" } get && get.DeclaringType.FullName == "Baseline.Logic.PythonTools.PythonTools")
            .Select(i => (modules[ConstantInt(i.Previous.Previous)], (string?)i.Previous.Operand))
            .ToList();

        Assert.Contains(("Advanced", "initialwaterlevel"), lookups);
        Assert.Empty(lookups.Where(l => !listed.Contains(l)).Distinct());
    }

    private static int ConstantInt(Instruction instruction) => instruction.OpCode.Code switch
    {
        Code.Ldc_I4_0 => 0, Code.Ldc_I4_1 => 1, Code.Ldc_I4_2 => 2, Code.Ldc_I4_3 => 3, Code.Ldc_I4_4 => 4,
        Code.Ldc_I4_5 => 5, Code.Ldc_I4_6 => 6, Code.Ldc_I4_7 => 7, Code.Ldc_I4_8 => 8,
        Code.Ldc_I4_S => (sbyte)instruction.Operand,
        _ => (int)instruction.Operand,
    };

    [Fact]
    public void EveryConditionNamesAStateTheCodeSets()
    {
        var set = StatesSet(_addIn).Concat(StatesSet(_logic)).ToHashSet();
        Assert.Contains("BaselineFilesCopied", set);

        var conditions = _daml.Descendants(Ns + "insertCondition").ToList();
        var states = conditions.SelectMany(c => c.Descendants(Ns + "state")).Select(s => (string)s.Attribute("id")!);
        // Pro's own states (esri_...) are set by the host.
        Assert.Empty(states.Where(s => !s.StartsWith("esri_") && !set.Contains(s)).Distinct());

        // A control's condition is one declared here or one of Pro's.
        var ids = conditions.Select(c => (string)c.Attribute("id")!).ToHashSet();
        var used = _daml.Descendants().Select(e => (string?)e.Attribute("condition")).OfType<string>();
        Assert.Empty(used.Where(c => !c.StartsWith("esri_") && !ids.Contains(c)).Distinct());
    }

    [Fact]
    public void RibbonReferencesAndGalleryTemplateResolve()
    {
        var controls = _daml.Descendants(Ns + "controls").Elements().Select(e => (string)e.Attribute("id")!).ToHashSet();
        var groups = _daml.Descendants(Ns + "groups").Elements(Ns + "group").ToList();
        Assert.Empty(groups.Elements().Select(e => (string)e.Attribute("refID")!).Where(id => !controls.Contains(id)));
        var groupIds = groups.Select(g => (string)g.Attribute("id")!).ToHashSet();
        Assert.Empty(_daml.Descendants(Ns + "tab").Elements(Ns + "group").Select(e => (string)e.Attribute("refID")!).Where(id => !groupIds.Contains(id)));

        // The gallery's item template is a compiled xaml in the add-in at the path the DAML gives.
        var gallery = _daml.Descendants(Ns + "gallery").Single(e => e.Attribute("className") != null);
        var file = (string)gallery.Attribute("dataTemplateFile")!;
        const string prefix = "pack://application:,,,/Baseline.AddIn;component/";
        Assert.StartsWith(prefix, file);
        var baml = Path.ChangeExtension(file.Substring(prefix.Length), ".baml").ToLowerInvariant();
        var resources = _addIn.MainModule.Resources.OfType<EmbeddedResource>().Single(r => r.Name == "Baseline.AddIn.g.resources");
        using var reader = new ResourceReader(resources.GetResourceStream());
        Assert.Contains(baml, reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
    }

    /// <summary>Names of the type's base classes, resolved through the add-in's folder as far as it goes.</summary>
    private static IEnumerable<string> BaseTypes(TypeDefinition type)
    {
        var current = type.BaseType;
        while (current != null)
        {
            yield return current.FullName;
            TypeDefinition? resolved;
            try { resolved = current.Resolve(); }
            catch (AssemblyResolutionException) { resolved = null; }
            current = resolved?.BaseType;
        }
    }

    private static IEnumerable<MethodDefinition> Methods(AssemblyDefinition assembly) =>
        assembly.MainModule.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody);

    /// <summary>String literals of the assembly, constants included.</summary>
    private static IEnumerable<string> Strings(AssemblyDefinition assembly) =>
        Methods(assembly).SelectMany(m => m.Body.Instructions)
            .Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand)
            .Concat(assembly.MainModule.GetTypes().SelectMany(t => t.Fields).Where(f => f.HasConstant).Select(f => f.Constant).OfType<string>());

    /// <summary>String literals that are passed on to a call that sets or activates a state.</summary>
    private static IEnumerable<string> StatesSet(AssemblyDefinition assembly)
    {
        foreach (var method in Methods(assembly))
        {
            foreach (var instruction in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr))
            {
                var next = instruction.Next;
                for (var n = 0; n < 4 && next != null; n++, next = next.Next)
                {
                    if (next.Operand is MethodReference called && (called.Name is "SetState" or "Activate"))
                    {
                        yield return (string)instruction.Operand;
                        break;
                    }
                }
            }
        }
    }
}
