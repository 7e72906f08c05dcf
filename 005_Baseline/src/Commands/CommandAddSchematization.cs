/*
 * Adds an ArcMap command that collects input through FunctionAddSchematizationUI and passes it to
 * FunctionAddSchematization. COM registration puts the command in the ArcMap command category.
 * OnCreate stores the host application, and Enabled later uses it to look up the
 * Baseline.ArcMapExtension, so the command is usable only in ArcMap while that extension is
 * switched on. OnClick logs the start, the outcome and any error through the shared BaselineSystem
 * logger, and shows errors in a message box instead of letting them escape to ArcMap.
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
	/// The GUID is the COM class id from which the registry key below is built, so it must stay
	/// unique to this command.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("a5521414-e7bc-495b-975d-778437374229"), ProgId("Baseline.CommandAddSchematization")]
	public sealed class CommandAddSchematization : BaseCommand
	{
        private IApplication _application;

        #region COM Registration Function(s)

        /// <summary>
        /// Runs when the assembly is registered for COM, for example by regasm, and adds the class
        /// to the ArcMap commands category.
        /// </summary>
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
            // The doubled braces are format escapes, so a GUID g gives the key
            // HKEY_CLASSES_ROOT\CLSID\{g} with literal braces around it.
            MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
        }

        #endregion

		public CommandAddSchematization()
		{
			m_category = "Baseline"; 
			m_caption = Baseline_UI.CommandAddSchematization_Caption;
            m_message = Baseline_UI.CommandAddSchematization_Message; 
			m_toolTip = Baseline_UI.CommandAddSchematization_Tooltip; 
			m_name = "Baseline_CommandAddSchematization";   
			// A missing or unreadable bitmap resource only writes a trace line, so the command is
			// still created, just with no bitmap assigned.
			try
			{
				m_bitmap = Resources.LayerTree;
			}
			catch (Exception ex)
			{
			    System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
			}
		}

        #region Overriden Class Methods

        /// <summary>
        /// Evaluated on each enabled-state query. It is true only when the base flag set in
        /// OnCreate is true and the extension found by the ProgID string is in the enabled state; a
        /// missing extension gives false.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool isActive = false;
                UID uid = new UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                IExtension ext = _application.FindExtensionByCLSID(uid);
                if (ext != null)
                    isActive = ((ext as IExtensionConfig).State == esriExtensionState.esriESEnabled);
                return (base.Enabled && isActive);
            }
        }

        /// <summary>
        /// ArcMap calls this with the hosting application. A null hook returns early and leaves
        /// _application unset. Otherwise the base enabled flag becomes true only for an
        /// IMxApplication host.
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

        public override void OnClick()
        {
            BaselineSystem baseline = BaselineSystem.GetInstance();
            try
            {
                baseline.Log.Info(EnumLogType.Function, "Command AddSchematization activated");
                FunctionAddSchematizationUI functionUI = new FunctionAddSchematizationUI();
                // The dialog returns the collected input, or null, which this method treats as a
                // cancellation and logs.
                object prInfo = functionUI.Execute();
                if (prInfo != null)
                {
                    FunctionAddSchematization function = new FunctionAddSchematization();
                    function.Execute(prInfo);
                    BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgAddSchematization_Title));
                }
                else
                    baseline.Log.Info(EnumLogType.Function, "Function cancelled");
                // Logged after both the executed path and the cancelled path.
                baseline.Log.Info(EnumLogType.Function, "Command AddSchematization successfully finished");
            }
            catch (BaselineException ex)
            {
                // Domain errors are shown and logged with their message only; the general handler
                // below also logs the stack trace.
                BaselineMessageBox.ShowError(ex.Message);
                baseline.Log.Error(EnumLogType.Module, ex.Message);
                baseline.Log.Info(EnumLogType.Module, string.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
                // In both handlers the module-log entries are written before FinishFunctionLogger
                // and the function-log entries after it.
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.Function, ex.Message);
                baseline.Log.Info(EnumLogType.Function, "Command AddSchematization incorrectly finished");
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
                baseline.Log.Info(EnumLogType.Function, "Command AddSchematization incorrectly finished");
            }
        }
        #endregion
    }
}     
