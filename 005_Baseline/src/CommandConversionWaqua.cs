/*
 * Adds an ArcMap command that runs the model conversion for the Waqua model type.
 * FunctionConversionModelUI collects the arguments, and FunctionConversionModel runs them under a
 * progress window with results reported to the user and the Baseline log. The host application
 * stored in OnCreate is used by Enabled to check the Baseline extension and by OnClick to own the
 * progress window. OnClick shows the progress window before validating, so finally closes it after
 * a validation failure too.
 */
namespace Baseline
{
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.ADF.CATIDs;
    using ESRI.ArcGIS.ArcMapUI;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Framework;
    using Localization;
    using Progressor;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Lets ArcMap create the command through COM by this ProgID and the fixed class GUID below.
    /// </summary>
    [ProgId("Baseline.CommandConversionWaqua")]
    [Guid("ec12b253-b17b-4baf-94cd-6ca8a40abe26")] // Needed to make sure this COM component isn't unregistered by other installers
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class CommandConversionWaqua : BaseCommand
    {
        #region class private members

        /// <summary>
        /// Set by OnCreate and read by Enabled and OnClick; not set if OnCreate returned early on a
        /// null hook.
        /// </summary>
        private IApplication application;

        #endregion class private members

        #region COM Registration Function(s)

        [ComRegisterFunction()]
        [ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            // Runs during COM registration and adds the class to ArcMap's command category.
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        static void ArcGISCategoryRegistration(Type registerType)
        {
            // Guid.ToString() has no braces, so the doubled braces supply them, giving
            // HKEY_CLASSES_ROOT\CLSID\{ec12b253-...}.
            MxCommands.Register(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }

        static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Same path as registration, so the matching category entry is removed.
            MxCommands.Unregister(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }

        #endregion COM Registration Function(s)

        #region Constructor

        /// <summary>
        /// Localized Baseline_UI strings supply the visible text; category and name are fixed
        /// identifiers.
        /// </summary>
        public CommandConversionWaqua()
        {
            // Set command properties
            m_category = "Baseline";
            m_caption = Baseline_UI.CommandConversionWaqua_Caption;
            m_message = Baseline_UI.CommandConversionWaqua_Message;
            m_toolTip = Baseline_UI.CommandConversionWaqua_Tooltip;
            m_name = "Baseline_CommandConversionWaqua"; // Customize Name

            // If the bitmap resource fails, the error is traced and the command is created without
            // an icon.
            try
            {
                // Set bitmap
                m_bitmap = Properties.Resources.CommandConversionWaqua;
            }
            catch (Exception ex)
            {
                // Set no bitmap
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #endregion

        #region overridden properties and methods

        public override bool Enabled
        {
            get
            {
                // Disable if extension is not enabled
                bool enabled = false;
                // ArcGIS UIDs accept a ProgID string, used here to identify the extension.
                UID uid = new UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // When no extension is found, enabled stays false.
                IExtension extension = application.FindExtensionByCLSID(uid);
                if (extension != null)
                {
                    enabled = ((IExtensionConfig)extension).State == esriExtensionState.esriESEnabled;
                }
                // Requires both base.Enabled, which follows m_enabled from OnCreate, and an
                // enabled extension.
                return (base.Enabled && enabled);
            }
        }

        public override void OnCreate(object hook)
        {
            if (hook == null)
            {
                return;
            }

            // A non-IApplication hook gives null; only ArcMap's IMxApplication hook enables the
            // command.
            application = hook as IApplication;

            //Disable if it is not ArcMap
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
            // If the system says a function cannot start, Yes abandons the click and any other
            // answer proceeds.
            if (!system.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                {
                    return;
                }
            }

            // Kept outside try so finally can hide it; null after a cancelled dialog.
            Progressor progressor = null;

            try
            {
                system.Log.Info(EnumLogType.Log, "Command ConversionWaqua activated");

                // The UI and the function receive the same ModelType, so the Waqua arguments feed
                // the Waqua conversion.
                FunctionConversionModelUI functionUI = new FunctionConversionModelUI(ModelType.Waqua);
                // A null return signals a cancelled dialog.
                object argumentList = functionUI.Execute(false, false, false, false, false);
                if (argumentList != null)
                {
                    FunctionConversionModel function = new FunctionConversionModel(ModelType.Waqua, argumentList);

                    // MaxCount is the function's ProgressSteps; the window appears before Validate
                    // runs.
                    progressor = new Progressor(false) { Title = "Baseline", Message = Baseline_UI.ProgressMessageConversionWaqua, MaxCount = function.ProgressSteps };
                    progressor.Show(new ApplicationWindow(application.hWnd));
                    // Set before Validate, so progress from validation and execution both move the
                    // bar.
                    function.ProgressUpdate = (int count) =>
                    {
                        progressor.Count = count;
                    };

                    // Validate input
                    function.Validate();

                    function.Execute();
                    // Only reached if Execute did not throw.
                    BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgConversionWaqua_Title));
                }
                else
                {
                    system.Log.Info(EnumLogType.Log, "Function cancelled");
                }

                // Also logged after a cancel, since both branches reach this line.
                system.Log.Info(EnumLogType.Log, "Command ConversionWaqua successfully finished");
            }
            catch (BaselineException e)
            {
                // Placed before the general clause so Baseline errors get their own handling,
                // without a stack trace.
                BaselineMessageBox.ShowError(e.Message);
                system.Log.Error(EnumLogType.ErrorMessage, e.Message);
                // Day-month-year, 24-hour timestamp. ErrorMessage entries precede
                // FinishFunctionLogger, and Log entries follow it.
                system.Log.Info(EnumLogType.ErrorMessage, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.Log, e.Message);
                system.Log.Info(EnumLogType.Log, "Command ConversionWaqua incorrectly finished");
            }
            catch (Exception e)
            {
                // Other exceptions use BaselineMessageBox too, with stack traces written to both
                // channels.
                BaselineMessageBox.ShowError(e.Message);
                system.Log.Error(EnumLogType.ErrorMessage, e.Message);
                system.Log.Error(EnumLogType.ErrorMessage, e.StackTrace);
                system.Log.Info(EnumLogType.ErrorMessage, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                system.Log.FinishFunctionLogger();
                system.Log.Error(EnumLogType.Log, e.Message);
                system.Log.Error(EnumLogType.Log, e.StackTrace);
                system.Log.Info(EnumLogType.Log, "Command ConversionWaqua incorrectly finished");
            }
            finally
            {
                // Closes the progress window on every exit once it exists.
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }

        #endregion
    }
}
