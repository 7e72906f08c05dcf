// Stand-in for ArcObjects namespace ESRI.ArcGIS.esriSystem: only the types and members the project's code calls.
// Licences: this machine has no ArcGIS product initialized and no extension available.
using System;
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriExtensionState { esriESEnabled = 1, esriESDisabled = 2, esriESUnavailable = 4 }

    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeNone = 0,
        esriLicenseProductCodeBasic = 40,
        esriLicenseProductCodeStandard = 50,
        esriLicenseProductCodeAdvanced = 60
    }

    /// <summary>
    /// Has only the unknown-units member. The ArcObjects enumeration also lists linear and angular
    /// units such as feet, meters and decimal degrees, so no other unit can be set through this
    /// stub.
    /// </summary>
    public enum esriUnits { esriUnknownUnits = 0 }

    public partial interface IExtension
    {
        string Name { get; }
        void Startup(ref object initializationData);
        void Shutdown();
    }

    public partial interface IExtensionConfig
    {
        esriExtensionState State { get; set; }
    }

    public partial interface IUID
    {
        object Value { get; set; }
    }

    public partial class UIDClass : IUID
    {
        public object Value { get; set; }
    }

    /// <summary>Coclass name used by callers in declarations (UID uid = new UIDClass()).</summary>
    public partial interface UID : IUID { }

    public partial class UIDClass : UID { }

    public partial interface IPropertySet
    {
        void SetProperty(string name, object value);
        object GetProperty(string name);
        void GetAllProperties(out object names, out object values);
    }

    public partial class PropertySetClass : IPropertySet
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public void SetProperty(string name, object value) { _values[name] = value; }
        public object GetProperty(string name) { object v; return _values.TryGetValue(name, out v) ? v : null; }
        public void GetAllProperties(out object names, out object values)
        {
            names = new List<string>(_values.Keys).ToArray();
            values = new List<object>(_values.Values).ToArray();
        }
    }

    public partial interface IName
    {
        object Open();
    }

    public partial interface IAoInitialize
    {
        esriLicenseProductCode InitializedProduct();
    }

    /// <summary>No product is initialized on this machine.</summary>
    public partial class AoInitializeClass : IAoInitialize
    {
        /// <summary>
        /// Returns the no-product code on every call. The ArcObjects class returns the code of
        /// whichever product an earlier initialization checked out.
        /// </summary>
        public esriLicenseProductCode InitializedProduct() { return esriLicenseProductCode.esriLicenseProductCodeNone; }
    }

    public partial interface ITrackCancel { }
}
