/*
 * Defines an ArcMap command that gathers schematization arguments through a dialog and runs the
 * add-schematization function with them. The COM registration hooks add the class to ArcMap's
 * command category and remove it again. OnCreate stores the hosting application, and Enabled later
 * searches that application for the Baseline extension. OnClick runs the dialog and then the
 * function on the calling thread, shows the user either a completion message or the error, and
 * logs each outcome through the shared BaselineSystem instance.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;

namespace Baseline.Commands
{
  [Guid("a5521414-e7bc-495b-975d-778437374229")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.CommandAddSchematization")]
  public sealed class CommandAddSchematization : BaseCommand
  {
    /// <summary>
    /// Host application captured in OnCreate; it stays null until OnCreate receives a hook that is
    /// an IApplication, and the Enabled getter reads it on each evaluation.
    /// </summary>
    private IApplication application;

    /// <summary>
    /// Invoked during COM registration of the assembly; delegates to the category helper so the
    /// command is listed among ArcMap commands.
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

    /// <summary>
    /// Builds the CLSID registry key from the class GUID, with the doubled braces escaping to
    /// literal ones, e.g. HKEY_CLASSES_ROOT\CLSID\{a5521414-e7bc-495b-975d-778437374229}, and
    /// registers it under the ArcMap command category.
    /// </summary>
    private static void ArcGISCategoryRegistration(Type registerType)
    {
      MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    public CommandAddSchematization()
    {
      // These BaseCommand fields supply what ArcMap displays and groups by; caption, message and
      // tooltip are localized resource strings.
      m_category      = @"Baseline";
      m_caption       = Localization.Baseline_UI.CommandAddSchematization_Caption;
      m_message       = Localization.Baseline_UI.CommandAddSchematization_Message;
      m_toolTip       = Localization.Baseline_UI.CommandAddSchematization_Tooltip;
      m_name          = @"Baseline_CommandAddSchematization";
      
      // A bitmap that cannot be loaded is only traced, so construction still succeeds and the
      // command appears without an icon.
      try
      {
        m_bitmap = Properties.Resources.CommandAddSchematization;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, @"Invalid Bitmap");
      }
    }

    public override bool Enabled
    {
      get
      {
        // Baseline ArcMap Extension CLSID
        bool extensionEnabled = false;
        // The UID is set to the extension's ProgID string; when no such extension is loaded
        // FindExtensionByCLSID returns null and extensionEnabled stays false.
        ESRI.ArcGIS.esriSystem.UID             uid       = new ESRI.ArcGIS.esriSystem.UIDClass();
        uid.Value = "Baseline.ArcMapExtension";

        ESRI.ArcGIS.esriSystem.IExtension      extension   = application.FindExtensionByCLSID(uid);
        if (extension != null)
          extensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

        // Both conditions are required: base.Enabled reflects the m_enabled value from OnCreate,
        // and the Baseline extension must currently be in the enabled state.
        return base.Enabled && extensionEnabled;
      }
    }

    public override void OnCreate(object hook)
    {
      // A null hook leaves application unset and m_enabled at its base-class value.
      if (hook == null)
        return;

      this.application = hook as IApplication;
      
      // Only an ArcMap host enables the command; under any other host m_enabled is false, so
      // Enabled returns false whatever the extension state.
      if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
        m_enabled = true;
      else
        m_enabled = false;
    }

    public override void OnClick()
    {
      BaselineSystem baselineSystem = BaselineSystem.GetInstance();
      try
      {
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddSchematization activated");
        
        FunctionAddSchematizationUI ui = new FunctionAddSchematizationUI();
        // The dialog returns null on cancel; any other object is handed unchanged to the function.
        object arguments = ui.Execute();

        if (arguments != null)
        {
          FunctionAddSchematization functionAddSchematization = new FunctionAddSchematization();
          functionAddSchematization.Execute(arguments);
          BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgAddSchematization_Title));
        }
        else
          baselineSystem.Log.Info(EnumLogType.Both, "Function cancelled");

        // Reached on both the executed and the cancelled path, so a cancellation is also logged as
        // successfully finished.
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddSchematization successfully finished");
      }
      catch (BaselineException baselineException)
      {
        // BaselineException is caught ahead of the general handler. The message is shown, written
        // to the log file together with a timestamped failure line, and then logged to both
        // targets without a stack trace.
        BaselineMessageBox.ShowError(baselineException.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddSchematization incorrectly finished");
      }
      catch (Exception ex)
      {
        // Any other exception also has its stack trace logged, both to the file and to both
        // targets. Nothing is rethrown, so the click ends normally.
        BaselineMessageBox.ShowError(ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, ex.Message);
        baselineSystem.Log.Error(EnumLogType.Both, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.Both, "Command AddSchematization incorrectly finished");
      }
    }
  }
}
