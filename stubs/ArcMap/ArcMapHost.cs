// Stand-in for what ArcMap does with registered components at start: it creates each extension and calls
// Startup, sets its state to Enabled as the Extensions dialog does, builds the registered toolbars and their
// menus from the ProgIDs they add, creates each command and calls OnCreate with the application.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;

namespace ArcMap
{
    public class ArcMapHost
    {
        public ArcMapHost(MainWindow window)
        {
            Registry = new ComRegistry();
            Application = new ArcMapApplication(window, Registry);
        }

        public ComRegistry Registry { get; private set; }
        public ArcMapApplication Application { get; private set; }

        public void RegisterComponents(Assembly assembly)
        {
            Registry.Register(assembly);
        }

        /// <summary>Creates every registered extension and calls Startup with the application.</summary>
        public void LoadExtensions()
        {
            foreach (Guid clsid in ComponentCategories.Members(MxExtension.Category))
            {
                var extension = (IExtension)Activator.CreateInstance(Registry.Resolve(clsid));
                object application = Application;
                extension.Startup(ref application);
                Application.AddExtension(extension);
            }
        }

        /// <summary>
        /// Sets an extension's state as the Extensions dialog does; the message of a refusal
        /// (a COMException from the extension), or null when it was accepted.
        /// </summary>
        public string SetExtensionState(IExtension extension, esriExtensionState state)
        {
            var config = extension as IExtensionConfig;
            if (config == null)
                return null;
            try
            {
                config.State = state;
                return null;
            }
            catch (COMException exception)
            {
                return exception.Message;
            }
        }

        /// <summary>Enables every loaded extension; the refusals, one message each.</summary>
        public IList<string> EnableExtensions()
        {
            var refusals = new List<string>();
            foreach (IExtension extension in Application.Extensions)
            {
                string refusal = SetExtensionState(extension, esriExtensionState.esriESEnabled);
                if (refusal != null)
                    refusals.Add(refusal);
            }
            return refusals;
        }

        /// <summary>The registered toolbars (command bars that are toolbars, not menus).</summary>
        public IList<BaseToolbar> CreateToolbars()
        {
            var toolbars = new List<BaseToolbar>();
            foreach (Guid clsid in ComponentCategories.Members(MxCommandBars.Category))
            {
                Type type = Registry.Resolve(clsid);
                if (typeof(BaseToolbar).IsAssignableFrom(type))
                    toolbars.Add((BaseToolbar)Activator.CreateInstance(type));
            }
            return toolbars;
        }

        /// <summary>
        /// Creates the item of a toolbar or menu entry: a menu (BaseMenu), or a command or tool that
        /// gets OnCreate with the application. Throws when the ProgID is not registered.
        /// </summary>
        public object CreateItem(string progId)
        {
            object item = Registry.Create(progId);
            var command = item as ICommand;
            if (command != null)
                command.OnCreate(Application);
            return item;
        }

        /// <summary>Every command registered in the command category, as the Customize dialog lists them.</summary>
        public IList<Type> RegisteredCommands()
        {
            var commands = new List<Type>();
            foreach (Guid clsid in ComponentCategories.Members(MxCommands.Category))
                commands.Add(Registry.Resolve(clsid));
            return commands;
        }
    }
}
