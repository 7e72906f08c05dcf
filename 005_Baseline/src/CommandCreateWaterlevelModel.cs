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
	/// ArcMap toolbar command that collects water level model input through a dialog, then runs the
	/// model creation with a progress window; usable only while the Baseline extension is enabled.
	/// </summary>
	[Guid("320531e7-3ab6-4aa2-9e3b-8ec88c470079")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandCreateWaterlevelModel")]
	public sealed class CommandCreateWaterlevelModel : BaseCommand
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
			// The doubled braces emit literal braces, so the key reads
			// HKEY_CLASSES_ROOT\CLSID\{guid} for this class's Guid attribute.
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


        
        public CommandCreateWaterlevelModel()
		{
			m_category = "Baseline";
			m_caption = Localization.Baseline_UI.CommandCreateWaterlevelModel_Caption;
			m_message = Localization.Baseline_UI.CommandCreateWaterlevelModel_Message;
			m_toolTip = Localization.Baseline_UI.CommandCreateWaterlevelModel_Tooltip;
			m_name = "Baseline_CommandCreateWaterlevelModel";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
			
            try
			{
				// bitmap for menu button if used
				m_bitmap = Resources.CommandCreateWaterlevelModel;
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
            // Evaluated by ArcMap on each UI refresh, so the command greys out as soon as the
            // Baseline extension is switched off, not only when it is first created.
            get
            {
                bool isBaselineExtensionEnabled = false;
                UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // Relies on OnCreate having stored the application; when the hook was null or not
                // an IApplication this field stays null and the lookup throws.
                IExtension ext = application.FindExtensionByCLSID(uid);
                
                if (ext != null)
                {
                    isBaselineExtensionEnabled = ((IExtensionConfig)ext).State == esriExtensionState.esriESEnabled;
                }

                // Both conditions must hold: base.Enabled carries the ArcMap-only flag set in
                // OnCreate, the second carries the extension state.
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

            // When another function may be running, answering Yes to the abort prompt cancels this
            // command; any other answer continues and starts it anyway.
            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;
            }

            // Declared outside the try so the finally block can hide it whatever path is taken; it
            // stays null when the dialog is cancelled or fails before the window is shown.
            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.External, "Command CreateWaterlevelModel activated");

                var createWaterlevelModel = new FunctionCreateWaterlevelModelUI();

                // A null result means the user cancelled the dialog; only non-null input reaches
                // the function.
                var input = createWaterlevelModel.Execute();

                if (input != null)
                {
                    var function = new FunctionCreateWaterlevelModel(input);

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Localization.Baseline_UI.ProgressMessageCreateWaterlevelModel;
                    // MaxCount comes from the function before Show, so the bar's range matches the
                    // step counts the function later reports.
                    progressor.MaxCount = function.ProgressSteps;
                    // Parented to the ArcMap main window handle so the progress window stays in
                    // front of it.
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    // Runs the function synchronously on this thread; each reported step count is
                    // written straight into the progress bar.
                    function.ProgressUpdate = delegate(int count)
                    {
                        progressor.Count = count;
                    };

                    function.Execute();

                    BaselineMessageBox.ShowMessage(
                        String.Format(Localization.Baseline_UI.DlgMessageFunctionFinished,
                                      Localization.Baseline_UI.DlgWaterlevelModel_Title));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.External, "Function cancelled");
                }

                // Logged on the cancel path as well, so "successfully finished" also follows
                // "Function cancelled".
                baseline.Log.Info(EnumLogType.External, "Command CreateWaterlevelModel successfully finished");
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
                baseline.Log.Info(EnumLogType.External, "Command CreateWaterlevelModel incorrectly finished");
            }
            catch (Exception ex)
            {
                // Unlike the other commands, unexpected errors here use a plain MessageBox rather
                // than BaselineMessageBox.
                MessageBox.Show(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Error(EnumLogType.Both, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.FinishFunctionLogger();
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Error(EnumLogType.External, ex.StackTrace);
                baseline.Log.Info(EnumLogType.External, "Command CreateWaterlevelModel incorrectly finished");
            }
            finally
            {
                // Hidden in finally so the progress window closes even when the function throws.
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }
		#endregion
	}
}
