/*
 * Defines an ArcMap command that erases data with arguments gathered from a dialog and shows
 * progress while the erase runs. Like the other Baseline commands, it is enabled only under ArcMap
 * while the Baseline extension is enabled. It checks with BaselineSystem whether a new function
 * may start. OnClick shows the dialog, sizes and shows the progress dialog, then executes the
 * erase. On success the user gets a combined message: completion plus a warning that list files in
 * the metadata folder are no longer valid.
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
  [Guid("f6986450-da44-4da2-a4eb-9afb56e8ec17")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Baseline.CommandErase")]
  public sealed class CommandErase : BaseCommand
  {
    /// <summary>
    /// Host application kept from OnCreate; used for the extension lookup and as the owner window
    /// of the progress dialog.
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
      // HKEY_CLASSES_ROOT\CLSID\{f6986450-da44-4da2-a4eb-9afb56e8ec17}, in the ArcMap command
      // category so the command can be placed on toolbars.
      MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    public CommandErase()
    {
      m_category      = @"Baseline";
      m_caption       = Localization.Baseline_UI.CommandErase_Caption;
      m_message       = Localization.Baseline_UI.CommandErase_Message;
      m_toolTip       = Localization.Baseline_UI.CommandErase_Tooltip;
      m_name          = @"Baseline_CommandErase";
      
      try
      {
        // Failure to load the icon is traced and the command is built without it.
        m_bitmap = Properties.Resources.CommandErase;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, @"Invalid Bitmap");
      }
    }

    public override void OnCreate(object hook)
    {
      if (hook == null)
        return;

      this.application = hook as IApplication;
      
      // m_enabled becomes true only when the host is ArcMap, which feeds base.Enabled below.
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
        ESRI.ArcGIS.esriSystem.UID             uid = new ESRI.ArcGIS.esriSystem.UIDClass();
        uid.Value = "Baseline.ArcMapExtension";

        ESRI.ArcGIS.esriSystem.IExtension      extension   = application.FindExtensionByCLSID(uid);
        if (extension != null)
          extensionEnabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

        // Returns true only when both the host check and the Baseline extension's enabled state
        // hold; an extension that is not found counts as disabled.
        return base.Enabled && extensionEnabled;
      }
    }

    public override void OnClick()
    {
      // Get Baseline application reference
      BaselineSystem baselineSystem = BaselineSystem.GetInstance();
      // If another function may not start now, a Yes answer aborts the click; No continues
      // regardless.
      if (!baselineSystem.CanStartFunction())
      {
        if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == System.Windows.Forms.DialogResult.Yes)
          return;
      }

      Progressor.Progressor progressor = null;
      try
      {
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Erase activated");

        // Show the dialog
        FunctionEraseUI functionEraseUI = new FunctionEraseUI();

        object arguments = functionEraseUI.Execute();
        if (arguments != null)
        {
          // Unlike the conversion command, the function is built without arguments and receives
          // them in Execute.
          FunctionErase functionErase = new FunctionErase();

          // Start progressor
          progressor          = new Progressor.Progressor(false);

          progressor.Title    = @"Baseline";
          progressor.Message  = Localization.Baseline_UI.ProgressMessageErase;
          // The range comes from the function's ProgressSteps and is set before the dialog is
          // shown.
          progressor.MaxCount = functionErase.ProgressSteps;
          progressor.Show(new ApplicationWindow(application.hWnd));
          // The callback captures the local progressor; each count the function reports updates
          // the dialog.
          functionErase.ProgressUpdate = (count => { progressor.Count = count; });

          // Runs synchronously, so the completion message below is shown only after the erase
          // returns without throwing.
          functionErase.Execute(arguments);

          // Two localized texts separated by a blank line. The warning names the list folder as
          // the MetaInfo and Lijsten directory names joined by a backslash.
          BaselineMessageBox.ShowMessage(string.Format("{0}\r\n\r\n{1}", string.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgErase_Title), string.Format( Localization.Baseline_UI.WarningListFilesNoLongerValid, string.Format(@"{0}\{1}", GeoDatabaseHelper.DataProtocol.DirectoryNames.MetaInfo, GeoDatabaseHelper.DataProtocol.DirectoryNames.Lijsten))));
        }
        else
          baselineSystem.Log.Info(EnumLogType.Both, @"Function cancelled");

        // Logged after both the executed and the cancelled path.
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Erase successfully finished");
      }
      catch (BaselineException baselineException)
      {
        // Baseline errors are shown, logged to the file with a timestamped failure line and then
        // logged to both targets, without a stack trace.
        BaselineMessageBox.ShowError(baselineException.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, baselineException.Message);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Erase incorrectly finished");
      }

      catch (Exception ex)
      {
        // Other exceptions go to a plain Windows Forms message box, and their message and stack
        // trace are logged to both targets; they are not rethrown.
        System.Windows.Forms.MessageBox.Show(ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.Message);
        baselineSystem.Log.Error(EnumLogType.LogFile, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.LogFile, string.Format(@"Function incorrectly finished at {0}", DateTime.Now.ToString(@"dd-MM-yyyy HH:mm:ss")));
        baselineSystem.Log.Error(EnumLogType.Both, ex.Message);
        baselineSystem.Log.Error(EnumLogType.Both, ex.StackTrace);
        baselineSystem.Log.Info(EnumLogType.Both, @"Command Erase incorrectly finished");
      }
      finally
      {
        // The progressor exists only if arguments were returned, so cancellation skips this;
        // otherwise the dialog is hidden after both success and failure.
        if (progressor != null)
          progressor.Hide();
      }
    }
  }
}
