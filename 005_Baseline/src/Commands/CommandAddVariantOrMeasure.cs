/*
 * Adds an ArcMap command that opens FunctionAddVariantOrMeasureUI and, when that dialog returns
 * input, runs FunctionAddVariantOrMeasure with it. It is registered as an ArcMap command through
 * the COM register hooks. It is enabled only inside ArcMap and only while the
 * Baseline.ArcMapExtension is in the enabled state, which Enabled checks on each query using the
 * application saved in OnCreate. Every run and every failure is written to the BaselineSystem
 * function and module logs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Baseline.Localization;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;

namespace Baseline.Commands
{
	/// <summary>
	/// The ProgId differs from the class name; other code that creates the command by ProgID must
	/// use the ProgId exactly as written here.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("556b408c-ae1b-4c3d-93ae-1af945608531"), ProgId("Baseline.CommandAddVariant")]
	public sealed class CommandAddVariantOrMeasure : BaseCommand
	{
        private IApplication _application;

        #region COM Registration Function(s)

        [ComRegisterFunction, ComVisible(false)]
        public static void RegisterFunction(Type registerType)
        {
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        public static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // With "{{{0}}}" the GUID is written between literal braces, giving a key of the form
            // HKEY_CLASSES_ROOT\CLSID\{guid}.
            MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion

		public CommandAddVariantOrMeasure()
		{
			m_category = "Baseline"; 
			m_caption = Baseline_UI.CommandAddVariant_Caption;
            m_message = Baseline_UI.CommandAddVariant_Message; 
			m_toolTip = Baseline_UI.CommandAddVariant_Tooltip; 
			m_name = "Baseline_CommandAddVariant";   
			// An exception while loading the MapNew bitmap is traced and swallowed, so the
			// constructor always completes.
			try
			{
				m_bitmap = Resources.MapNew;
			}
			catch (Exception ex)
			{
			    System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
			}
		}

#region Overriden Class Methods

        /// <summary>
        /// Saves the hook as the application for the Enabled lookup. The base flag is set only when
        /// the hook is an ArcMap application, so other hosts get a disabled command.
        /// </summary>
        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;
            _application = hook as IApplication;

            //Disable if it is not ArcMap.
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Combines the host check from OnCreate with the extension state. If FindExtensionByCLSID
        /// returns null, active stays false and the command is disabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool active = false;
                UID uid = new UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                IExtension ext = _application.FindExtensionByCLSID(uid);
                if (ext != null)
                    active = (ext as IExtensionConfig).State == esriExtensionState.esriESEnabled;
                return (base.Enabled && active);
            }
        }

        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            try
            {
                baseline.Log.Info(EnumLogType.Function, "Command AddActiveVariant activated");
                FunctionAddVariantOrMeasureUI functionUI = new FunctionAddVariantOrMeasureUI();
                // A null result means the user backed out: no function is run and "Function
                // cancelled" is logged.
                object prInfo = functionUI.Execute();
                if (prInfo != null)
                {
                    FunctionAddVariantOrMeasure function = new FunctionAddVariantOrMeasure();
                    function.Execute(prInfo);
                    // The completion text is built by inserting the dialog title into the shared
                    // finished-message template.
                    BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgAddVariant_Title));
                }
                else
                    baseline.Log.Info(EnumLogType.Function, "Function cancelled");
                baseline.Log.Info(EnumLogType.Function, "Command AddActiveVariant successfully finished");
            }
            catch (BaselineException ex)
            {
                // BaselineException is caught before Exception so that domain errors skip the
                // stack-trace logging done for unexpected errors.
                BaselineMessageBox.ShowError(ex.Message);
                baseline.Log.Error(EnumLogType.Module, ex.Message);
                baseline.Log.Info(EnumLogType.Module, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                // The module-log entries come before FinishFunctionLogger and the function-log
                // entries after it, in both handlers.
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Function, ex.Message);
                baseline.Log.Info(EnumLogType.Function, "Command AddActiveVariant incorrectly finished");
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);
                baseline.Log.Error(EnumLogType.Module, ex.Message);
                baseline.Log.Error(EnumLogType.Module, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Module, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Function, ex.Message);
                baseline.Log.Error(EnumLogType.Function, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Function, "Command AddActiveVariant incorrectly finished");
            }
        }
#endregion
    }
}     
