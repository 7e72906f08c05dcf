// Stand-in for ArcObjects ESRI.ArcGIS.ADF (BaseClasses, CATIDs): the base classes of ArcMap commands, tools,
// menus and toolbars, and the component-category registration that regasm runs, as the ArcMap extension calls them.
using System;
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    /// <summary>A button or menu item: the host reads the m_ fields through ICommand, and polls Enabled.</summary>
    public abstract partial class BaseCommand : ICommand
    {
        protected string m_category;
        protected string m_caption;
        protected string m_message;
        protected string m_toolTip;
        protected string m_name;
        protected Bitmap m_bitmap;
        protected bool m_enabled = true;

        public virtual string Category { get { return m_category; } }
        public virtual string Caption { get { return m_caption; } }
        public virtual string Message { get { return m_message; } }
        public virtual string Tooltip { get { return m_toolTip; } }
        public virtual string Name { get { return m_name; } }
        public virtual Bitmap Bitmap { get { return m_bitmap; } }
        public virtual bool Enabled { get { return m_enabled; } }
        public virtual bool Checked { get { return false; } }

        public abstract void OnCreate(object hook);
        public virtual void OnClick() { }
    }

    /// <summary>A map tool: a command that, once current, gets the mouse events of the map.</summary>
    public abstract partial class BaseTool : BaseCommand, ITool
    {
        /// <summary>A System.Windows.Forms.Cursor; this assembly does not reference Windows Forms, the host casts it.</summary>
        protected object m_cursor;

        public virtual object Cursor { get { return m_cursor; } }
        public virtual void OnMouseDown(int button, int shift, int x, int y) { }
        public virtual void OnMouseMove(int button, int shift, int x, int y) { }
        public virtual void OnMouseUp(int button, int shift, int x, int y) { }
        public virtual bool Deactivate() { return true; }
    }

    /// <summary>One entry of a menu or toolbar: the ProgID of a command, tool or menu, after a separator or not.</summary>
    public partial class CommandBarItem
    {
        public CommandBarItem(string progId, bool beginGroup)
        {
            ProgId = progId;
            BeginGroup = beginGroup;
        }

        public string ProgId { get; private set; }
        public bool BeginGroup { get; private set; }
    }

    /// <summary>Menu and toolbar definitions: items added by ProgID, BeginGroup puts a separator before the next.</summary>
    public abstract partial class BaseCommandBar
    {
        private readonly List<CommandBarItem> _items = new List<CommandBarItem>();
        private bool _beginGroup;

        public abstract string Caption { get; }
        public abstract string Name { get; }

        public IList<CommandBarItem> Items { get { return _items.AsReadOnly(); } }

        protected void AddItem(string progId)
        {
            _items.Add(new CommandBarItem(progId, _beginGroup && _items.Count > 0));
            _beginGroup = false;
        }

        protected void BeginGroup()
        {
            _beginGroup = true;
        }
    }

    public abstract partial class BaseMenu : BaseCommandBar
    {
    }

    public abstract partial class BaseToolbar : BaseCommandBar
    {
    }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>The component categories that regasm fills: CLSID keys per category, read by the host at start.</summary>
    public static partial class ComponentCategories
    {
        private static readonly Dictionary<string, List<Guid>> _categories = new Dictionary<string, List<Guid>>();

        internal static void Register(string category, string regKey)
        {
            Guid clsid = ClsidOf(regKey);
            List<Guid> members;
            if (!_categories.TryGetValue(category, out members))
                _categories[category] = members = new List<Guid>();
            if (!members.Contains(clsid))
                members.Add(clsid);
        }

        internal static void Unregister(string category, string regKey)
        {
            List<Guid> members;
            if (_categories.TryGetValue(category, out members))
                members.Remove(ClsidOf(regKey));
        }

        /// <summary>The CLSIDs registered in a category, in registration order.</summary>
        public static IList<Guid> Members(string category)
        {
            List<Guid> members;
            return _categories.TryGetValue(category, out members) ? members.AsReadOnly() : new List<Guid>().AsReadOnly();
        }

        /// <summary>HKEY_CLASSES_ROOT\CLSID\{guid} gives guid.</summary>
        private static Guid ClsidOf(string regKey)
        {
            int open = regKey.LastIndexOf('{');
            int close = regKey.LastIndexOf('}');
            if (!regKey.StartsWith(@"HKEY_CLASSES_ROOT\CLSID\", StringComparison.OrdinalIgnoreCase) || open < 0 || close < open)
                throw new ArgumentException("Not a CLSID key: " + regKey);
            return new Guid(regKey.Substring(open + 1, close - open - 1));
        }
    }

    public static partial class MxExtension
    {
        public const string Category = "ESRI Mx Extensions";
        public static void Register(string regKey) { ComponentCategories.Register(Category, regKey); }
        public static void Unregister(string regKey) { ComponentCategories.Unregister(Category, regKey); }
    }

    public static partial class MxCommandBars
    {
        public const string Category = "ESRI Mx CommandBars";
        public static void Register(string regKey) { ComponentCategories.Register(Category, regKey); }
        public static void Unregister(string regKey) { ComponentCategories.Unregister(Category, regKey); }
    }

    public static partial class MxCommands
    {
        public const string Category = "ESRI Mx Commands";
        public static void Register(string regKey) { ComponentCategories.Register(Category, regKey); }
        public static void Unregister(string regKey) { ComponentCategories.Unregister(Category, regKey); }
    }
}
