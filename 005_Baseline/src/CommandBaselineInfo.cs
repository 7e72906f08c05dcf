using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ArcMapUI;

namespace Baseline
{
    /// <summary>
    /// Summary description for CommandBaselineInfo.
    /// </summary>
    [Guid("ddd66a5f-a774-4f34-b32b-91ba515633ad")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandBaselineInfo")]
	public sealed class CommandBaselineInfo : BaseCommand
	{
        /// <summary>
        /// Host application taken from the hook in OnCreate. It stays null when OnCreate received a
        /// null hook.
        /// </summary>
        private IApplication _application;

		#region COM Registration Function(s)
		/// <summary>
		/// Called when the assembly is registered for COM. It adds the class to the ArcMap commands
		/// category so ArcMap can list it.
		/// </summary>
		[ComRegisterFunction()]
		[ComVisible(false)]
		static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGISCategoryRegistration(registerType);
		}

		[ComUnregisterFunction()]
		[ComVisible(false)]
		static void UnregisterFunction(Type registerType)
		{
            //Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

		#region ArcGIS Component Category Registrar generated code
		/// <summary>
		/// Required method for ArcGIS Component Category registration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryRegistration(Type registerType)
		{
			// The doubled braces escape to literal braces, giving a key such as
			// HKEY_CLASSES_ROOT\CLSID\{ddd66a5f-a774-4f34-b32b-91ba515633ad}.
			MxCommands.Register(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}
		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			MxCommands.Unregister(string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
		}

		#endregion
		#endregion

		public CommandBaselineInfo()
		{
            m_category = "Baseline";
            m_caption = Localization.Baseline_UI.CommandBaselineInfo_Caption;
            m_message = Localization.Baseline_UI.CommandBaselineInfo_Message;
            m_toolTip = Localization.Baseline_UI.CommandBaselineInfo_Tooltip;
            m_name = "Baseline_CommandBaselineInfo";

			try
			{
                m_bitmap = Properties.Resources.CommandBaselineInfo;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message, "Invalid Bitmap");
			}
		}

        /// <summary>
        /// True only when the framework has the command enabled and the extension with ProgID
        /// "Baseline.ArcMapExtension" is both found and switched on. If the extension is not found,
        /// the command stays disabled. This reads _application, so OnCreate must have run with a
        /// non-null hook first.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool baselineExtensionEnabled = false;

                UID extension = new UIDClass();
                extension.Value = "Baseline.ArcMapExtension";

                IExtension arcExt = _application.FindExtensionByCLSID(extension);
                if (arcExt != null)
                {
                    baselineExtensionEnabled = ((IExtensionConfig)arcExt).State == esriExtensionState.esriESEnabled;
                }

                return base.Enabled && baselineExtensionEnabled;
            }
        }

        #region Overridden Class Methods
        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;
			
            // The as-cast yields null when the hook is not an IApplication. m_enabled still only
            // depends on the hook being an IMxApplication.
            _application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            try
            {
                // Unlike the other commands, showing the info does not ask CanStartFunction or
                // check any licence.
                FunctionInfoUI functionInfo = new FunctionInfoUI();
                functionInfo.Execute();
            }
            catch (BaselineException baselineException)
            {
                BaselineSystem baselineSystem = BaselineSystem.GetInstance();

                BaselineMessageBox.ShowError(baselineException.Message);

                baselineSystem.Log.Error(EnumLogType.Logfile, baselineException.Message);

                baselineSystem.Log.Error(EnumLogType.File, baselineException.Message);
            }
            catch (Exception exception)
            {
                BaselineSystem baselineSystem = BaselineSystem.GetInstance();

                BaselineMessageBox.ShowError(exception.Message);

                baselineSystem.Log.Error(EnumLogType.Logfile, exception.Message);
                baselineSystem.Log.Error(EnumLogType.Logfile, exception.StackTrace);

                baselineSystem.Log.Error(EnumLogType.File, exception.Message);
                baselineSystem.Log.Error(EnumLogType.File, exception.StackTrace);
            }
        }
        #endregion
	}
}
