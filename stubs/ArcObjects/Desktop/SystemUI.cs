// Stand-in for ArcObjects ESRI.ArcGIS.SystemUI: the command and tool interfaces through which the host drives
// commands, and the data-object helper that reads catalog names from a drag and drop.
using System;
using System.Drawing;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.SystemUI
{
    public partial interface ICommand
    {
        string Category { get; }
        string Caption { get; }
        string Message { get; }
        string Tooltip { get; }
        string Name { get; }
        Bitmap Bitmap { get; }
        bool Enabled { get; }
        bool Checked { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    public partial interface ITool
    {
        object Cursor { get; }
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseMove(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        bool Deactivate();
    }

    public partial interface IDataObjectHelper
    {
        object InternalObject { get; set; }
        bool CanGetNames();
        IEnumName GetNames();
    }

    /// <summary>
    /// Reads the "ESRI Names" format of a dropped data object: an IEnumName, or one IName. Drags come
    /// from the catalog window only, which the host does not have, so nothing else puts this format.
    /// </summary>
    public partial class DataObjectHelperClass : IDataObjectHelper
    {
        public const string NamesFormat = "ESRI Names";

        public object InternalObject { get; set; }

        /// <summary>GetData("ESRI Names") of the Windows Forms data object (called by name: no Windows Forms reference here).</summary>
        private object Names()
        {
            if (InternalObject == null)
                return null;
            var getData = InternalObject.GetType().GetMethod("GetData", new[] { typeof(string) });
            return getData == null ? null : getData.Invoke(InternalObject, new object[] { NamesFormat });
        }

        public bool CanGetNames()
        {
            return Names() is IEnumName || Names() is IName;
        }

        public IEnumName GetNames()
        {
            object names = Names();
            var list = names as IEnumName;
            if (list != null)
                return list;
            var single = new EnumNameClass();
            if (names is IName)
                single.Add((IName)names);
            return single;
        }
    }
}
