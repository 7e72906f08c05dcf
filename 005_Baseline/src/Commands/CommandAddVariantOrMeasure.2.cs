/*
 * Defines an ArcMap command that lets the user add a variant or measure through a dialog, then
 * runs the matching function with the collected arguments. Registration adds the class to ArcMap's
 * command category. OnCreate keeps the host application, and Enabled uses it on each query to
 * check whether the Baseline extension is switched on. OnClick is a linear dialog, execute and
 * report sequence. Errors are caught, shown and logged rather than propagated.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;

namespace Baseline.Commands
{
  [Guid("556b408c-ae1b-4c3d-93ae-1af945608531")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.CommandAddVariant")]
  public sealed class CommandAddVariantOrMeasure : BaseCommand
  {
    /// <summary>
    /// Set by OnCreate and queried by Enabled; it remains null when the hook is null or is not an
    /// IApplication.
    /// </summary>
    private IApplication application;

    /// <summary>
    /// Called by the COM registration machinery; the helper records this class in the ArcMap
    /// commands category.
    /// </summary>
    [ComRegisterFunction]
    [ComVisible(false)]
    public static void RegisterFunction(Type registerType)
    {
      ArcGISCategoryRegistration(registerType);
    }
    [ComUnregisterFunction]
    [ComVisible(false)]
    public static void UnregisterFunction(Type registerType)
    {
      ArcGISCategoryUnregistration(registerType);
    }

    private static void ArcGISCategoryRegistration(Type registerType)
    {
      // The format turns the GUID into the braced CLSID key path, e.g.
      // HKEY_CLASSES_ROOT\CLSID\{556b408c-ae1b-4c3d-93ae-1af945608531}, which MxCommands registers
      // as an ArcMap command.
      MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    public CommandAddVariantOrMeasure()
    {
      // Display fields read by ArcMap. The internal name and the log texts use "AddVariant"
      // wording, and the bitmap uses the CommandAddActiveVariant resource.
      m_category      = @"Baseline";
      m_caption       = Localization.Baseline_UI.CommandAddVariant_Caption;
      m_message       = Localization.Baseline_UI.CommandAddVariant_Message;
      m_toolTip       = Localization.Baseline_UI.CommandAddVariant_Tooltip;
      m_name          = @"Baseline_CommandAddVariant";
      
      // A bitmap load failure is written to trace output only; the command still works without an
      // icon.
      try
      {
        m_bitmap = Properties.Resources.CommandAddActiveVariant;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, @"Invalid Bitmap");
      }
    }

    public override void OnCreate(object hook)
    {
      // Without a hook nothing is stored, and m_enabled keeps its base-class value.
      if (hook == null)
        return;

      this.application = hook as IApplication;
      
      // The command is enabled only under ArcMap; other hosts set m_enabled to false.
      if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
        m_enabled = true;
      else
        m_enabled = false;
    }

    public override bool Enabled
    {
      get
      {
        // Baseline ArcMap Extension CLSID
        bool extensionEnabled = false;
        // Looks up the Baseline extension by its ProgID; a null result means it is not loaded, and
        // the command then reports disabled.
        ESRI.ArcGIS.esriSystem.UID             uid         = new ESRI.ArcGIS.esriSystem.UIDClass();
        uid.Value = "Baseline.ArcMapExtension";

        ESRI.ArcGIS.esriSystem.IExtension      extension   = application.FindExtensionByCLSID(uid);
        if (extension != null)
          extensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

        // Requires both the host check from OnCreate and the extension's current enabled state.
        return base.Enabled && extensionEnabled;
      }
    }

    public override void OnClick()
    {
      BaselineSystem baselineSystem = BaselineSystem.GetInstance();
      try
      {
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddActiveVariant activated");

        FunctionAddVariantOrMeasureUI ui = new FunctionAddVariantOrMeasureUI();
        // A null result means the user cancelled; no function runs and only a cancellation line is
        // logged.
        object arguments = ui.Execute();

        if (arguments != null)
        {
          // A new function instance is created per click and receives the dialog's arguments
          // directly in Execute.
          FunctionAddVariantOrMeasure functionAddVariant = new FunctionAddVariantOrMeasure();
          functionAddVariant.Execute(arguments);
          BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgAddVariant_Title));
        }
        else
          baselineSystem.Log.Info(EnumLogType.Both, "Function cancelled");

        // Logged after both the executed and the cancelled paths.
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddActiveVariant successfully finished");
      }
      catch (BaselineException baselineException)
      {
        // Domain errors are shown to the user and logged with their message and a timestamped
        // failure line, first to the log file and then to both targets.
        BaselineMessageBox.ShowError(baselineException.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddActiveVariant incorrectly finished");
      }
      catch (Exception ex)
      {
        // Unexpected exceptions are handled the same way, plus their stack trace in both log
        // targets; they are not rethrown.
        BaselineMessageBox.ShowError(ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, ex.Message);
        baselineSystem.Log.Error(EnumLogType.Both, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddActiveVariant incorrectly finished");
      }
    }
  }
}
