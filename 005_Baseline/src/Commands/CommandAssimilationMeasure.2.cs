/*
 * Defines the ArcMap command that validates a set of measures, protocol-checks them and, after the
 * user confirms, assimilates them. OnClick drives FunctionAssimilateMeasures through three phases
 * in order: validation, protocol check, then execution. One progress dialog is retargeted for each
 * phase, and the function's progress counter is reset before a new count range is used. The result
 * of each phase decides which message the user sees and which label the finally block passes to
 * WriteFinishedToLog. Registration, display fields and enablement follow the other Baseline
 * commands: the command is active only in ArcMap and only while the Baseline extension is enabled.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using Progressor;
using System.Windows.Forms;

namespace Baseline.Commands
{
  [Guid("9c50c92e-c74a-4639-b57e-5e8edfa59131")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.CommandAssimilationMeasure")]
  public sealed class CommandAssimilationMeasure : BaseCommand
  {
    /// <summary>
    /// Host application from OnCreate; its window handle owns the progress dialog, and Enabled uses
    /// it to look up the extension.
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
      // Registers the braced CLSID key, e.g.
      // HKEY_CLASSES_ROOT\CLSID\{9c50c92e-c74a-4639-b57e-5e8edfa59131}, under the ArcMap command
      // category.
      MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    public CommandAssimilationMeasure()
    {
      m_category      = @"Baseline";
      m_caption       = Localization.Baseline_UI.CommandAssimilationMeasure_Caption;
      m_message       = Localization.Baseline_UI.CommandAssimilationMeasure_Message;
      m_toolTip       = Localization.Baseline_UI.CommandAssimilationMeasure_Tooltip;
      m_name          = @"Baseline_CommandAssimilationMeasure";
      
      try
      {
        // A failed bitmap load is only traced; construction continues.
        m_bitmap = Properties.Resources.CommandAssimilationMeasure;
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
        uid.Value = @"Baseline.ArcMapExtension";

        ESRI.ArcGIS.esriSystem.IExtension      extension   = application.FindExtensionByCLSID(uid);
        if (extension != null)
          extensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

        // Requires both m_enabled from OnCreate and the Baseline extension being enabled. A
        // missing extension counts as disabled.
        return base.Enabled && extensionEnabled;
      }
    }

    public override void OnCreate(object hook)
    {
      if (hook == null)
        return;

      this.application = hook as IApplication;
      
      // m_enabled is true only when the host is ArcMap.
      if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
        m_enabled = true;
      else
        m_enabled = false;
    }

    public override void OnClick()
    {
      // Get Baseline application reference
      BaselineSystem baselineSystem = BaselineSystem.GetInstance();
      // When BaselineSystem reports that a function cannot start, the user is asked; answering Yes
      // aborts, while No proceeds with the run anyway.
      if (!baselineSystem.CanStartFunction())
      {
        if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
          return;
      }

      // Declared outside the try so the finally block can write the closing log entry whenever
      // construction succeeded.
      FunctionAssimilateMeasures functionAssimilateMeasure            = null;

      // Failure labels for the closing log entry; at most one is set on any path, and both stay
      // empty on success, on cancel, when the start is declined and on an exception.
      string errorFileName = string.Empty;
      string protocolCheckErrorFileName = string.Empty;
      
      // Kept outside the try so the finally block can hide the dialog even after an exception.
      Progressor.Progressor progressor = null;
      try
      {
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Assimilation Measure activated");

        // Show the dialog
        FunctionAssimilateMeasuresUI          functionAssimilateMeasureUI = new FunctionAssimilateMeasuresUI();

        // A null result means the dialog was cancelled, and no function object is created.
        object arguments = functionAssimilateMeasureUI.Execute(false);
        if (arguments != null)
        {
          functionAssimilateMeasure = new FunctionAssimilateMeasures(arguments);

          // Start progressor
          progressor          = new Progressor.Progressor(false);

          progressor.Title    = @"Baseline";
          progressor.Message  = Localization.Baseline_UI.ProgressMessageValidationMeasureList;
          // A fixed range of 2 is used for the validation phase, before any phase-specific step
          // count is known.
          progressor.MaxCount = 2;
          progressor.Show(new ApplicationWindow(application.hWnd));
          // The lambda captures the local progressor, so the function's progress reports update
          // whatever range the dialog currently shows.
          functionAssimilateMeasure.ProgressUpdate = (count => { progressor.Count = count; });

          if (functionAssimilateMeasure.MeasuresValid)
          {
            // When the protocol check cannot be skipped, the dialog switches to the check message
            // with a range of ProgressSteps + 1, and the counter is reset so counts start from the
            // beginning of the new range.
            if (!functionAssimilateMeasure.CanProtocolCheckBeSkipped())
            {
              progressor.Message    = Localization.Baseline_UI.ProgressMessageCheckVariant;
              progressor.MaxCount   = functionAssimilateMeasure.ProgressSteps + 1;

              functionAssimilateMeasure.ResetProgress();
              progressor.Refresh();
            }
         
            // ProtocolCheck runs whether or not the dialog was switched above; only a true result
            // leads to the confirmation prompt.
            if (functionAssimilateMeasure.ProtocolCheck())
            {
              DialogResult result = BaselineMessageBox.ShowYesNo(string.Format(@"{0}" + "\n" +  @"{1}", Localization.Baseline_UI.MessageAssimilateMeasuresValid, Localization.Baseline_UI.DlgAssimilateMeasures_Start));
              // Declining leaves the measures unassimilated, sets no failure label and falls
              // through to the success log line.
              if (result == DialogResult.Yes)
              {
                // Execution phase: the range becomes ProgressSteps, and the counter is reset again
                // before Execute runs.
                progressor.Message    = Localization.Baseline_UI.ProgressMessageAssimilateMeasures;
                progressor.MaxCount   = functionAssimilateMeasure.ProgressSteps;

                functionAssimilateMeasure.ResetProgress();
                progressor.Refresh();

                functionAssimilateMeasure.Execute();
                BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgAssimilateMeasures_Title));
              }
            }
            else
            {
              // The user is pointed at the protocol-check log file, and the label written at the
              // end records that the check found errors.
              BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.MessageProtocolCheckInvalid, GeoDatabaseHelper.DataProtocol.FileNames.ProtocolCheckLogFile));
              protocolCheckErrorFileName = @"Errors found during protocolcheck";
            }
          }
          else
          {
            // The log name is derived from the function's full type name with every "Baseline."
            // removed and ".log" appended; e.g. a type named Baseline.FunctionAssimilateMeasures
            // gives FunctionAssimilateMeasures.log.
            string errorLogFile = string.Format(@"{0}.log", functionAssimilateMeasure.GetType().ToString().Replace(@"Baseline.", null));
            BaselineMessageBox.ShowMessage(string.Format(Localization.Baseline_UI.MessageAssimilateMeasuresInvalid, errorLogFile));
            errorFileName = @"Errors found during validation";
          }
        }
        else
          baselineSystem.Log.Info(EnumLogType.Both, @"Function cancelled");

        // Logged on every path that leaves the try normally, including cancellation, a declined
        // confirmation and failed validation or protocol check.
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Assimilation Measure successfully finished");
      }
      catch (BaselineException baselineException)
      {
        BaselineMessageBox.ShowError(baselineException.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Assimilation Measure incorrectly finished");
      }
      catch (Exception ex)
      {
        // Unlike the BaselineException handler, this one uses a plain Windows Forms message box.
        // It also logs the stack trace to both targets and does not rethrow.
        System.Windows.Forms.MessageBox.Show(ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, ex.Message);
        baselineSystem.Log.Error(EnumLogType.Both, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Assimilation Measure incorrectly finished");
      }
      finally
      {
        if (functionAssimilateMeasure != null)
        {
          // The validation label takes precedence; when it is empty the protocol-check label is
          // used, which may itself be empty.
          functionAssimilateMeasure.WriteFinishedToLog(errorFileName == string.Empty ? protocolCheckErrorFileName : errorFileName);
        }

        // The progress dialog is hidden whether the run finished, failed or was declined.
        if (progressor != null)
          progressor.Hide();
      }
    }
  }
}
