using ESRI.ArcGIS.ArcMapUI;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Localization;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
namespace Baseline
{
  public class BaselineMessageBox
  {
    /// <summary>
    /// Owner is static, so every box shown by this class shares the same parent window until it is
    /// reassigned.
    /// </summary>
    public static ApplicationWindow Owner { get; set; }

    public static void ShowMessage(string message)
    {
      MessageBox.Show(Owner, message, Baseline_UI.Extension_Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    public static void ShowWarning(string message)
    {
      MessageBox.Show(Owner, message, Baseline_UI.Extension_Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static void ShowExclamation(string message)
    {
      MessageBox.Show(Owner, message, Baseline_UI.Extension_Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static void ShowError(string message)
    {
      MessageBox.Show(Owner, message, Baseline_UI.Extension_Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    /// <summary>
    /// Returns the button the user chose, either DialogResult.Yes or DialogResult.No.
    /// </summary>
    public static DialogResult ShowYesNo(string message)
    {
      return MessageBox.Show(Owner, message, Baseline_UI.Extension_Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }
  }

  /// <summary>
  /// Summary description for CommandAddArea.
  /// </summary>
  [Guid("3e3cc0c5-a14a-455a-ba39-ef7e4b8ff2a6")]
  [ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [ProgId("Baseline.CommandAddArea")]
  public sealed class CommandAddArea : BaseCommand
  {
    #region COM Registration Function(s)
    [ComRegisterFunction()]
    [ComVisible(false)]
    public static void RegisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryRegistration(registerType);
    }

    [ComUnregisterFunction()]
    [ComVisible(false)]
    public static void UnregisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryUnregistration(registerType);
    }

    #region ArcGIS Component Category Registrar generated code
    /// <summary>
    /// Required method for ArcGIS Component Category registration -
    /// Do not modify the contents of this method with the code editor.
    /// </summary>
    private static void ArcGISCategoryRegistration(Type registerType)
    {
      // The doubled braces are escapes, so the GUID ends up wrapped in literal braces as a CLSID
      // registry key needs, for example
      // HKEY_CLASSES_ROOT\CLSID\{3e3cc0c5-a14a-455a-ba39-ef7e4b8ff2a6}.
      string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
      MxCommands.Register(regKey);
    }
    /// <summary>
    /// Required method for ArcGIS Component Category unregistration -
    /// Do not modify the contents of this method with the code editor.
    /// </summary>
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
      MxCommands.Unregister(regKey);
    }

    #endregion
    #endregion

    private IApplication application;


    public CommandAddArea()
    {
      base.m_category = "Baseline"; //localizable text
      base.m_caption = Baseline_UI.CommandAddArea_Caption;  //localizable text
      base.m_message = Baseline_UI.CommandAddArea_Message;  //localizable text
      base.m_toolTip = Baseline_UI.CommandAddArea_Tooltip;  //localizable text
      base.m_name = "Baseline_CommandAddArea";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
      // A missing or invalid bitmap is only traced, and the command is still created without an
      // image.
      try
      {
        base.m_bitmap = Baseline.Properties.Resources.CommandAddArea;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
      }
    }

    #region Overridden Class Methods

    /// <summary>
    /// Occurs when this command is created
    /// </summary>
    /// <param name="hook">Instance of the application</param>
    public override void OnCreate(object hook)
    {
      // With a null hook, application stays unset and m_enabled keeps its base value.
      if (hook == null)
        return;
      // This is null when the hook is not an IApplication.
      application = hook as IApplication;

      //Disable if it is not ArcMap
      if (hook is IMxApplication)
        base.m_enabled = true;
      else
        base.m_enabled = false;

    }

    /// <summary>
    /// Returns true if the command is enabled
    /// </summary>
    public override bool Enabled
    {
      get
      {
        bool activate = false;
        UID uid = new UIDClass() { Value = "Baseline.ArcMapExtension" };
        IExtension ext = application.FindExtensionByCLSID(uid);
        if (ext != null)
          activate = (ext as IExtensionConfig).State == esriExtensionState.esriESEnabled;

        // base.Enabled carries the ArcMap-only flag set in OnCreate, so both conditions must hold.
        return base.Enabled && activate;
      }
    }
    /// <summary>
    /// Occurs when this command is clicked
    /// </summary>
    public override void OnClick()
    {
      BaselineSystem baseline = BaselineSystem.GetInstance();
      try
      {
        baseline.Log.Info(EnumLogType.File, "Command AddArea activated");

        FunctionAddAreaUI uir = new FunctionAddAreaUI();
        // A null result means the dialog was cancelled, so no area is added and no success box is
        // shown.
        object obj = uir.Execute();

        if (obj != null)
        {
          FunctionAddArea aaf = new FunctionAddArea();
          aaf.Execute(obj);
          BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgAddArea_Title));
        }
        else
          baseline.Log.Info(EnumLogType.File, "Function cancelled");
        // This is logged after a cancel as well, because it only means no exception was thrown.
        baseline.Log.Info(EnumLogType.File, "Command AddArea successfully finished");
      }
      catch (BaselineException ex)
      {
        BaselineMessageBox.ShowError(ex.Message);

        baseline.Log.Error(EnumLogType.General, ex.Message);
        // The timestamp is day-month-year with a 24-hour clock, for example 31-12-2023 23:59:59.
        baseline.Log.Info(EnumLogType.General, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baseline.Log.FinishFunctionLogger();

        //Write the message in the File log
        baseline.Log.Error(EnumLogType.File, ex.Message);
        baseline.Log.Info(EnumLogType.File, "Command AddArea incorrectly finished");
      }catch (Exception ex)
      {
        BaselineMessageBox.ShowError(ex.Message);

        baseline.Log.Error(EnumLogType.General, ex.Message);
        baseline.Log.Error(EnumLogType.General, ex.StackTrace);
        baseline.Log.Info(EnumLogType.General, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
        baseline.Log.FinishFunctionLogger();

        //Write the message in the File log
        baseline.Log.Error(EnumLogType.File, ex.Message);
        baseline.Log.Error(EnumLogType.File, ex.StackTrace);
        baseline.Log.Info(EnumLogType.File, "Command AddArea incorrectly finished");
      }
      finally
      {
        // This runs on every path, so it follows either the success line or the failure line.
        baseline.Log.Info(EnumLogType.File, "Command AddArea finished");
      }
    }

    #endregion Overridden Class Methods
  }
}
