using System;
using System.Diagnostics;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Baseline
{
	/// <summary>
	/// ArcMap toolbar command that exports data chosen in a dialog to ASCII; it runs without a
	/// progress window.
	/// </summary>
	[Guid("a5ffceca-2aed-4cc4-b26c-3804a020ac59")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandExportToAscii")]
	public sealed class CommandExportToAscii : BaseCommand
	{
		#region class private members
        private IApplication application;
		#endregion

		#region COM Registration Function(s)
        [ComRegisterFunction]
		[ComVisible(false)]
		public static void RegisterFunction(Type registerType)
		{
			// Required for ArcGIS Component Category Registrar support
			ArcGISCategoryRegistration(registerType);
		}

		[ComUnregisterFunction]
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
			// Key built as HKEY_CLASSES_ROOT\CLSID\{guid} for this class's Guid attribute.
			string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
			MxCommands.Register(regKey);
		}

		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			string regKey = string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID);
			MxCommands.Unregister(regKey);
		}
		#endregion
		#endregion


        
        public CommandExportToAscii()
		{
			m_category = "Baseline";
			m_caption = Localization.Baseline_UI.CommandExportToAscii_Caption;
			m_message = Localization.Baseline_UI.CommandExportToAscii_Message;
			m_toolTip = Localization.Baseline_UI.CommandExportToAscii_Tooltip;
			m_name = "Baseline_CommandExportToAscii";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
			
            try
			{
				// bitmap for menu button if used
				m_bitmap = Resources.CommandExportToAscii;
			}
			catch (Exception ex)
			{
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
			}
		}

		#region Overriden Class Methods

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether or not the command is enabled.
		/// </summary>
		/// <returns>true if the command is enabled; otherwise, false.</returns>
		/// <remarks>
		/// Refer to the <see cref="BaseCommand"/> class overview for additional information on overriding this property.
		/// </remarks>
		public override bool Enabled
        {
            // Re-evaluated on each UI refresh; the command greys out whenever the Baseline
            // extension is not enabled.
            get
            {
                bool isBaselineExtensionEnabled = false;
                UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // Depends on OnCreate having stored an IApplication; otherwise this throws.
                IExtension ext = application.FindExtensionByCLSID(uid);
                
                if (ext != null)
                {
                    isBaselineExtensionEnabled = ((IExtensionConfig)ext).State == esriExtensionState.esriESEnabled;
                }

                return base.Enabled && isBaselineExtensionEnabled;
            }
        }

		/// <summary>
		/// Occurs when this command is created
		/// </summary>
		/// <param name="hook">Instance of the application</param>
		/// <remarks>
		/// Refer to the <see cref="BaseCommand"/> class overview for additional information on overriding this property.
		/// </remarks>
		public override void OnCreate(object hook)
		{
			if (hook == null)
			    return;

		    application = hook as IApplication;
			
			//Disable if it is not ArcMap
			if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
				m_enabled = true;
			else
				m_enabled = false;
		}

		/// <summary>
		/// Occurs when this command is clicked
		/// </summary>
		/// <remarks>
		/// Refer to the <see cref="BaseCommand"/> class overview for additional information on overriding this property.
		/// </remarks>
		public override void OnClick()
		{
            BaselineSystem baseline = BaselineSystem.GetInstance();

            // Answering Yes to the abort prompt leaves without exporting; any other answer
            // continues.
            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;
            }

            try
            {
                baseline.Log.Info(EnumLogType.External, "Command ExportToAscii activated");

                var exportToAscii = new FunctionExportToAsciiUI();

                // Null input means the dialog was cancelled.
                var input = exportToAscii.Execute();

                if (input != null)
                {
                    // Unlike the other functions, the input goes to Execute rather than the
                    // constructor, and no progress callback is attached.
                    var function = new FunctionExportToAscii();
                    
                    function.Execute(input);

                    BaselineMessageBox.ShowMessage(
                        String.Format(Localization.Baseline_UI.DlgMessageFunctionFinished,
                                      Localization.Baseline_UI.DlgExportToAscii_Title));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.External, "Function cancelled");
                }

                // Written after a cancel too.
                baseline.Log.Info(EnumLogType.External, "Command ExportToAscii successfully finished");
            }
            catch (BaselineException ex)
            {
                // Expected failures: message only, without a stack trace.
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Info(EnumLogType.External, "Command ExportToAscii incorrectly finished");
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Error(EnumLogType.Both, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Error(EnumLogType.External, ex.StackTrace);
                baseline.Log.Info(EnumLogType.External, "Command ExportToAscii incorrectly finished");
            }
        }
		#endregion
	}
}
