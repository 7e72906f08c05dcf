/*
 * Adds an ArcMap command that opens the Baseline data protocol PDF. Besides the usual COM
 * registration, captions and OnCreate hook handling, it overrides Enabled. The command is then
 * active only when the Baseline ArcMap extension is found and switched on, combined with the
 * ArcMap-only flag set in OnCreate. OnClick delegates to PdfHelp and writes any failure to both
 * the application log and the PythonTbx log.
 */
using System;
using System.Runtime.InteropServices;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.esriSystem;
using System.Diagnostics;

namespace Baseline
{
  namespace Commands
  {
    [Guid("a6a67c22-00ae-40f5-bb9b-8ae1dd10237e")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Baseline.Commands.CommandDataProtocol")]

    public sealed class CommandDataProtocol : BaseCommand
    {
      #region members

      private IApplication _application;
      #endregion

      #region COM Registration Function(s)

      [ComRegisterFunction]
      [ComVisible(false)]
      static void RegisterFunction(Type registerType)
      {
        ArcGISCategoryRegistration(registerType);
      }

      [ComUnregisterFunction]
      [ComVisible(false)]
      static void UnregisterFunction(Type registerType)
      {
        ArcGISCategoryUnregistration(registerType);
      }

      private static void ArcGISCategoryRegistration(Type registerType)
      {
        MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID.ToString()));
      }

      private static void ArcGISCategoryUnregistration(Type registerType)
      {
        MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID.ToString()));
      }

      #endregion

      /// <summary>
      /// the constructor of this plugin
      /// </summary>
      public CommandDataProtocol()
      {
        m_category = "Baseline";
        m_caption = "Baseline Data Protocol";
        m_message = "Open Baseline Data Protocol";
        m_toolTip = "Baseline Data Protocol";
        m_name = "Baseline_CommandDataProtocol";

        try
        {
          m_bitmap = Resources.CommandBaselineHelp;
        }
        catch (Exception e)
        {
          Trace.WriteLine(e.Message, "Invalid Bitmap");
        }
      }


      #region Overriden Class Methods

      /// <summary>
      /// ArcMap polls Enabled to grey the button, so this extension lookup runs on each poll and
      /// the button follows the extension being switched on or off.
      /// </summary>
      public override bool Enabled
      {
        get
        {
          bool enable = false;

          UID uid = new UIDClass();
          // UID.Value takes a ProgID here, so the extension is located by name rather than by
          // Guid.
          uid.Value = "Baseline.ArcMapExtension";
          // Reads _application, so this getter relies on OnCreate having stored an IApplication
          // hook.
          IExtension pExtension = _application.FindExtensionByCLSID(uid);

          // An extension that is not loaded leaves enable false, which keeps the command disabled.
          if (pExtension != null)
          {
            enable = (((IExtensionConfig)pExtension).State ==
                      esriExtensionState.esriESEnabled);
          }

          // base.Enabled reflects m_enabled from OnCreate; both must hold, e.g. ArcMap with the
          // extension switched off gives true & false = false.
          return base.Enabled & enable;
        }
      }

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
        try
        {
          new PdfHelp().OpenPdfDataProtocol();
        }
        catch (BaselineException be)
        {
          // The BaselineSystem instance is fetched only on failure; both catches write the message
          // to the Application and PythonTbx logs, and the general one adds stack traces.
          BaselineSystem system = BaselineSystem.GetInstance();
          BaselineMessageBox.ShowError(be.Message);
          system.Log.Error(EnumLogType.Application, be.Message);
          system.Log.Error(EnumLogType.PythonTbx, be.Message);
        }
        catch (Exception e)
        {
          BaselineSystem system = BaselineSystem.GetInstance();
          BaselineMessageBox.ShowError(e.Message);
          system.Log.Error(EnumLogType.Application, e.Message);
          system.Log.Error(EnumLogType.Application, e.StackTrace);
          system.Log.Error(EnumLogType.PythonTbx, e.Message);
          system.Log.Error(EnumLogType.PythonTbx, e.StackTrace);
        }
      }

      #endregion
    }
  }
}
