using System;
using System.Diagnostics;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Progressor;

namespace Baseline
{
	/// <summary>
	/// ArcMap toolbar command that lets the user pick weirs to add, validates the input, then adds
	/// them with a progress window.
	/// </summary>
	[Guid("0a44f930-7eb0-4378-b0c6-65a3ac963e98")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandCreateWeirs")]
	public sealed class CommandCreateWeirs : BaseCommand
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


        
        public CommandCreateWeirs()
		{
			m_category = "Baseline";
			m_caption = Localization.Baseline_UI.CommandCreateWeirs_Caption;
			m_message = Localization.Baseline_UI.CommandCreateWeirs_Message;
			m_toolTip = Localization.Baseline_UI.CommandCreateWeirs_Tooltip;
			m_name = "Baseline_CommandCreateWeirs";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
			
            try
			{
				// bitmap for menu button if used
				m_bitmap = Resources.CommandCreateWeirs;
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
            // Checked on each UI refresh; the command is usable only while the Baseline extension
            // is enabled.
            get
            {
                bool isBaselineExtensionEnabled = false;
                UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // Needs the application stored in OnCreate; a null field here throws.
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

            // Answering Yes to the abort prompt returns without starting; any other answer
            // proceeds.
            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;
            }

            // Stays null unless input was given, so finally hides only a window that was created.
            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.External, "Command AddWeirs activated");

                var addWeirs = new FunctionAddWeirsUI();

                // The false argument is passed through to the dialog as is; null means the user
                // cancelled.
                object input = addWeirs.Execute(false);

                if (input != null)
                {
                    var function = new FunctionAddWeirs(input);

                    // Validation runs before the progress window opens, so invalid input is
                    // reported through the catch blocks without a progress window ever appearing.
                    function.Validate();

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Localization.Baseline_UI.ProgressMessageCreateWeirs;
                    progressor.MaxCount = function.ProgressSteps;
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    // The function runs synchronously and pushes each step count into the bar.
                    function.ProgressUpdate = delegate(int count)
                    {
                        progressor.Count = count;
                    };

                    function.Execute();

                    BaselineMessageBox.ShowMessage(
                        String.Format(Localization.Baseline_UI.DlgMessageFunctionFinished, Localization.Baseline_UI.DlgAddWeirs_Title));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.External, "Function cancelled");
                }

                // Also logged after a cancel.
                baseline.Log.Info(EnumLogType.External, "Command AddWeirs successfully finished");
            }
            catch (BaselineException ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Info(EnumLogType.External, "Command AddWeirs incorrectly finished");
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
                baseline.Log.Info(EnumLogType.External, "Command AddWeirs incorrectly finished");
            }
            finally
            {
                // Closes the progress window even when Validate passed but Execute threw.
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }
		#endregion
	}
}
