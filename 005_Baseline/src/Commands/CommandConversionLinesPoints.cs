/*
 * Defines an ArcMap command that converts lines and points with arguments collected from a dialog
 * and shows a progress dialog while the conversion runs. Registration and Enabled follow the
 * shared Baseline pattern: the host must be ArcMap and the Baseline extension must be enabled.
 * OnClick first asks whether another function may start, then runs dialog, function construction,
 * progress setup and execution in that order. It reports the result or the error, and hides the
 * progress dialog in the finally block.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using Progressor;

namespace Baseline.Commands
{
  [Guid("8bdc006e-3e11-4e87-87c3-0d499ef329c7")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.CommandConversionLinesPoints")]
  public sealed class CommandConversionLinesPoints : BaseCommand
  {
    /// <summary>
    /// Assigned in OnCreate; supplies the window handle that owns the progress dialog and the
    /// extension lookup used by Enabled.
    /// </summary>
    private IApplication application;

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
      // The doubled braces produce a literal braced GUID in the key, e.g.
      // HKEY_CLASSES_ROOT\CLSID\{8bdc006e-3e11-4e87-87c3-0d499ef329c7}, which is registered as an
      // ArcMap command.
      MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    public CommandConversionLinesPoints()
    {
      m_category      = @"Baseline";
      m_caption       = Localization.Baseline_UI.CommandConversionLinesPoints_Caption;
      m_message       = Localization.Baseline_UI.CommandConversionLinesPoints_Message;
      m_toolTip       = Localization.Baseline_UI.CommandConversionLinesPoints_Tooltip;
      m_name          = @"Baseline_CommandConversionLinesPoints";
      
      // An unloadable bitmap is traced and otherwise ignored.
      try
      {
        m_bitmap = Properties.Resources.CommandConversionLinesPoints;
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
        ESRI.ArcGIS.esriSystem.UID             uid       = new ESRI.ArcGIS.esriSystem.UIDClass();
        uid.Value = "Baseline.ArcMapExtension";

        ESRI.ArcGIS.esriSystem.IExtension      extension   = application.FindExtensionByCLSID(uid);
        if (extension != null)
          extensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

        // Disabled unless OnCreate enabled the command and the Baseline extension found by ProgID
        // is in the enabled state.
        return base.Enabled && extensionEnabled;
      }
    }

    public override void OnCreate(object hook)
    {
      if (hook == null)
        return;

      this.application = hook as IApplication;
      
      // Only ArcMap hosts get m_enabled set to true.
      if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
        m_enabled = true;
      else
        m_enabled = false;
    }

    public override void OnClick()
    {
      // Get Baseline application reference
      BaselineSystem baselineSystem = BaselineSystem.GetInstance();
      // When BaselineSystem refuses a new function, a Yes answer to the abort question returns
      // immediately; No carries on.
      if (!baselineSystem.CanStartFunction())
      {
        if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == System.Windows.Forms.DialogResult.Yes)
          return;
      }

      // Declared before the try so the finally block can hide it after any exception.
      Progressor.Progressor progressor = null;
      try
      {
        baselineSystem.Log.Info(EnumLogType.Both, @"Command ConversionLinesPoints activated");

        // Show the dialog
        FunctionConversionLinesPointsUI       functionConversionLinesPointsUI = new FunctionConversionLinesPointsUI();

        object arguments = functionConversionLinesPointsUI.Execute();
        if (arguments != null)
        {
          // The function receives the dialog arguments in its constructor, so ProgressSteps can be
          // read before Execute runs.
          FunctionConversionLinesPoints functionConversionLinesPoints = new FunctionConversionLinesPoints(arguments);

          // Start progressor
          progressor          = new Progressor.Progressor(false);

          progressor.Title    = @"Baseline";
          progressor.Message  = Localization.Baseline_UI.ProgressMessageConversionLinesPoints;
          // The progress range is fixed from the function's step count before the dialog is shown;
          // no later phase changes it.
          progressor.MaxCount = functionConversionLinesPoints.ProgressSteps;
          progressor.Show(new ApplicationWindow(application.hWnd));
          // The callback captures the local progressor and writes each reported count straight to
          // the dialog.
          functionConversionLinesPoints.ProgressUpdate = (count => { progressor.Count = count; });

          // Runs synchronously; the completion message appears only after Execute returns without
          // throwing.
          functionConversionLinesPoints.Execute();
          BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgConversionLinesPoints_Title));
        }
        else
          baselineSystem.Log.Info(EnumLogType.Both, @"Function cancelled");

        // Also reached when the dialog was cancelled, so that case is logged as finished
        // successfully too.
        baselineSystem.Log.Info(EnumLogType.Both, @"Command ConversionLinesPoints successfully finished");
      }
      catch (BaselineException baselineException)
      {
        BaselineMessageBox.ShowError(baselineException.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        // In both handlers FinishFunctionLogger is called after the log-file entries and before
        // the entries sent to both targets.
        baselineSystem.Log.FinishFunctionLogger();
        baselineSystem.Log.Error(EnumLogType.Both, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command ConversionLinesPoints incorrectly finished");
      }

      catch (Exception ex)
      {
        // Non-Baseline exceptions additionally log their stack trace to both the file and both
        // targets; none are rethrown.
        BaselineMessageBox.ShowError(ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.FinishFunctionLogger();
        baselineSystem.Log.Error(EnumLogType.Both, ex.Message);
        baselineSystem.Log.Error(EnumLogType.Both, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command ConversionLinesPoints incorrectly finished");
      }
      finally
      {
        // Hides the progress dialog on success and on failure; when the dialog was cancelled no
        // progressor exists and nothing is hidden.
        if (progressor != null)
          progressor.Hide();
      }
    }
  }
}
