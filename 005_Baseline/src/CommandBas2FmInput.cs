/*
 * Adds an ArcMap toolbar command that launches the bas2fm2 tool of BaselineTools.tbx, captioned as
 * converting netCDF to bas2fm input. It follows the same pattern as the other Baseline commands:
 * COM registration into the ArcMap commands category, captions and icon in the constructor,
 * OnCreate storing the hook and enabling the command only under ArcMap, and OnClick running the
 * tool. Unlike CommandBas2Fm, OnClick checks no license and no active variant, and passes only the
 * tool name and window handle.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using Baseline.Properties;

namespace Baseline
{
  namespace Commands
  {
    [Guid("d621043b-831a-48b2-a86f-8e3c8662ee5d")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandBas2FmInput")]
    
    public sealed class CommandBas2FmInput : BaseCommand
    {
      #region members
      private IApplication _application;
      #endregion


      #region COM Registration Function(s)

      [ComRegisterFunction()]
      [ComVisible(false)]
      static void RegisterFunction(Type registerType)
      {
        ArcGISCategoryRegistration(registerType);
      }

      [ComUnregisterFunction()]
      [ComVisible(false)]
      static void UnregisterFunction(Type registerType)
      {
        ArcGISCategoryUnregistration(registerType);
      }

      private static void ArcGISCategoryRegistration(Type registerType)
      {
        // string.Format formats GUID without an explicit ToString and gives the same hyphenated
        // form, e.g. HKEY_CLASSES_ROOT\CLSID\{d621043b-831a-48b2-a86f-8e3c8662ee5d}.
        MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
      }

      private static void ArcGISCategoryUnregistration(Type registerType)
      {
        MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
      }

      #endregion

      /// <summary>
      /// the constructor of this plugin
      /// </summary>
      public CommandBas2FmInput()
      {
        m_category = "Baseline";
        m_caption = "Convert netCDF to BAS2FM input";
        m_message = "Convert netCDF to BAS2FM input";
        m_toolTip = "netCDF to BAS2FM";
        m_name = "Baseline_CommandBas2FmInput";

        try
        {
          m_bitmap = Resources.GeoprocessingToolboxPython16;
        }
        catch (Exception e)
        {
          Trace.WriteLine(e.Message, "Invalid Bitmap");
        }
      }

      #region Overriden Class Methods

      /// <summary>
      /// Occurs when this command is created
      /// </summary>
      /// <param name="hook">Instance of the application</param>
      public override void OnCreate(object hook)
      {
        if (hook == null)
        {
          return;
        }

        // Stored for OnClick, which needs its window handle.
        _application = hook as IApplication;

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
        string toolName = "bas2fm2";

        try
        {
          system.Log.Info(EnumLogType.PythonTbx, string.Format("The " + toolName + " tool in BaselineTools.tbx will be activated. This tbx file is required in the installation folder"));
          // Only the tool name and window handle are passed; the tool gets no folder from the
          // active variant.
          GeoProcessor.ExecuteBaselineToolsTool(toolName, _application.hWnd);
          system.Log.Info(EnumLogType.PythonTbx, string.Format(toolName + " successfully finished"));
        }
        catch (Exception exception)
        {
          // Errors go to a plain WinForms message box and to the PythonTbx log, with the message,
          // the stack trace and a closing status line.
          MessageBox.Show(exception.Message);
          system.Log.Error(EnumLogType.PythonTbx, exception.Message);
          system.Log.Error(EnumLogType.PythonTbx, exception.StackTrace);
          system.Log.Info(EnumLogType.PythonTbx, string.Format(toolName + " incorrectly finished"));
        }
      }
      #endregion
    }
  }
}
