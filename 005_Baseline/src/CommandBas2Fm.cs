/*
 * Adds an ArcMap toolbar command that opens the bas2fm tool of BaselineTools.tbx for the active
 * variant's folder. COM registration files the class under the ArcMap commands category, and the
 * constructor sets its caption, tooltip and icon. OnCreate keeps the application hook and enables
 * the command only inside ArcMap. OnClick checks the 3D Analyst license, validates the active
 * variant and hands the folder and the ArcMap window handle to GeoProcessor. OnClick reads the
 * window handle from the hook, so OnCreate must have stored an IApplication first.
 */
using System;
using System.Runtime.InteropServices;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using System.Diagnostics;

namespace Baseline
{
  namespace Commands
  {
    /// <summary>
    /// The fixed Guid is the CLSID that the registration functions below write under, and
    /// ClassInterfaceType.None exposes the class to COM only through the interfaces it implements.
    /// </summary>
    [Guid("17abfdb6-2f4e-4b02-83b1-37802ff4fccc")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandBas2Fm")]

    public sealed class CommandBas2Fm : BaseCommand
    {
      #region members

      /// <summary>
      /// Set in OnCreate from the hook and read in OnClick for the main window handle; stays null
      /// when OnCreate gets no hook or a hook that is not an IApplication.
      /// </summary>
      private IApplication _application;
      #endregion

      #region COM Registration Function(s)

      /// <summary>
      /// Invoked during COM registration of the assembly; the key string is built in one helper so
      /// registration and unregistration use the same path.
      /// </summary>
      [ComRegisterFunction()]
      [ComVisible(false)]
      static void RegisterFunction(Type registerType)
      {
        ArcGisCategoryRegistration(registerType);
      }

      [ComUnregisterFunction()]
      [ComVisible(false)]
      static void UnregisterFunction(Type registerType)
      {
        ArcGisCategoryUnregistration(registerType);
      }

      private static void ArcGisCategoryRegistration(Type registerType)
      {
        // The doubled braces are literal braces, so this Guid yields
        // HKEY_CLASSES_ROOT\CLSID\{17abfdb6-2f4e-4b02-83b1-37802ff4fccc}, the key
        // MxCommands.Register files under the ArcMap commands category.
        MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID.ToString()));
      }

      private static void ArcGisCategoryUnregistration(Type registerType)
      {
        MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID.ToString()));
      }

      #endregion

      /// <summary>
      /// the constructor of this plugin
      /// </summary>
      public CommandBas2Fm()
      {
        m_category = "Baseline";
        // The ampersand marks D as the menu access key rather than being shown as text.
        m_caption = "Conversion to &D-Flow FM";
        m_message = "Baseline database to Flexible Mesh input files";
        m_toolTip = "Bas2Fm";
        m_name = "Baseline_CommandBas2Fm";

        // A missing or unreadable bitmap resource only leaves the command without an icon; the
        // failure is traced and construction continues.
        try
        {
          m_bitmap = Resources.GeoprocessingToolboxPython16;
        }
        catch (Exception e)
        {
          Trace.WriteLine(e.Message, "Invalid Bitmap");
        }
      }


      #region Overridden Class Methods

      /// <summary>
      /// Occurs when this command is created
      /// </summary>
      /// <param name="hook">Instance of the application</param>
      public override void OnCreate(object hook)
      {
        // Without a hook the command keeps _application null and m_enabled at its default.
        if (hook == null)
        {
          return;
        }

        _application = hook as IApplication;

        // Enabled only when hosted by ArcMap; other applications implementing IApplication get a
        // disabled command.
        if (hook is IMxApplication)
        {
          m_enabled = true;
        }
        else
        {
          m_enabled = false;
        }
      }

      /// <summary>
      /// Occurs when this command is clicked
      /// </summary>
      public override void OnClick()
      {
        BaselineSystem system = BaselineSystem.GetInstance();
        string member = "CommandBas2Fm";

        // Checked before the try, so a missing license shows a notice and returns without writing
        // any log entry.
        if (!LicenseManager.Check3DAnalystLicense)
        {
          BaselineMessageBox.ShowMessage("3D Analyst license required for this function");
          return;
        }

        try
        {
          string toolName = "bas2fm";
          system.Log.Info(EnumLogType.PythonTbx, string.Format(member + " activated, the " + toolName + " tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder"));
          string inputDirectory = system.Settings.ActiveVariantPath;
          // Runs before the tool is opened; an exception from this check skips OpenBas2FmTool and
          // is reported by the catches below.
          VariantDataHelper.CheckActiveVariant(inputDirectory);
          
          // Passes the tool name, the ArcMap window handle and the validated variant folder.
          GeoProcessor.OpenBas2FmTool(toolName, _application.hWnd, inputDirectory);
          system.Log.Info(EnumLogType.PythonTbx, string.Format(member + " successfully finished"));
        }
        catch (BaselineException be)
        {
          // A BaselineException is shown and logged with its message only; any other exception is
          // also logged with its stack trace.
          BaselineMessageBox.ShowError(be.Message);
          system.Log.Error(EnumLogType.PythonTbx, be.Message);
          system.Log.Info(EnumLogType.PythonTbx, string.Format(member + " incorrectly finished"));
        }
        catch (Exception exception)
        {
          BaselineMessageBox.ShowError(exception.Message);
          system.Log.Error(EnumLogType.PythonTbx, exception.Message);
          system.Log.Error(EnumLogType.PythonTbx, exception.StackTrace);
          system.Log.Info(EnumLogType.PythonTbx, string.Format(member + " incorrectly finished"));
        }
      }

      #endregion
    }
  }
}
