// Stand-in for COM registration as regasm does it for ArcMap components: the register functions of an assembly
// fill the component categories, and a ProgID or CLSID resolves to the class carrying it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ArcMap
{
    public class ComRegistry
    {
        private readonly Dictionary<string, Type> _byProgId = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, Type> _byClsid = new Dictionary<Guid, Type>();

        /// <summary>Registers every public class of the assembly and runs its [ComRegisterFunction], as regasm /codebase does.</summary>
        public void Register(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (!type.IsClass || type.IsAbstract)
                    continue;
                var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                if (progId != null)
                    _byProgId[progId.Value] = type;
                if (Attribute.IsDefined(type, typeof(GuidAttribute)))
                    _byClsid[type.GUID] = type;

                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (Attribute.IsDefined(method, typeof(ComRegisterFunctionAttribute)))
                        method.Invoke(null, new object[] { type });
                }
            }
        }

        /// <summary>The class of a ProgID, or of a CLSID written as "{guid}"; null when nothing is registered.</summary>
        public Type Resolve(string progIdOrClsid)
        {
            Type type;
            if (_byProgId.TryGetValue(progIdOrClsid, out type))
                return type;
            Guid clsid;
            if (Guid.TryParse(progIdOrClsid, out clsid) && _byClsid.TryGetValue(clsid, out type))
                return type;
            return null;
        }

        public Type Resolve(Guid clsid)
        {
            Type type;
            return _byClsid.TryGetValue(clsid, out type) ? type : null;
        }

        /// <summary>Creates the registered class, as CoCreateInstance would.</summary>
        public object Create(string progIdOrClsid)
        {
            Type type = Resolve(progIdOrClsid);
            if (type == null)
                throw new COMException("Class not registered: " + progIdOrClsid, unchecked((int)0x80040154));
            return Activator.CreateInstance(type);
        }
    }
}
