/*
 * Adds a Baseline command to ArcMap that collects parameters for relating Sobek and Waqua data,
 * runs that function behind a progress window and confirms completion. OnCreate keeps the host
 * application and enables the command only inside ArcMap. Enabled further requires the Baseline
 * ArcMap extension to be switched on. OnClick sends the parameters from
 * FunctionRelationSobekWaquaUI to FunctionRelationSobekWaqua and feeds its progress counts to the
 * window. Any exception is shown to the user and logged to both the function and file logs, the
 * function logger is finished on error, and the progress window is hidden whatever the outcome.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using Baseline.Localization;
using Baseline.Properties;
using System.Windows.Forms;

namespace Baseline
{
    using Progressor = global::Progressor.Progressor;
	/// <summary>
	/// Summary description for CommandRelationSobekWaqua.
	/// </summary>
	[Guid("C73418AE-E415-41e6-9026-2A2DB7048DE6")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandRelationSobekWaqua")]
	public sealed class CommandRelationSobekWaqua : BaseCommand
	{
		#region private fields
		/// <summary>
		/// Host application stored by OnCreate and read by Enabled and OnClick; it is left unset
		/// when OnCreate receives no hook.
		/// </summary>
		private IApplication application;
		#endregion

		#region private functions
		#region COM Registration Function(s)
		/// <summary>
		/// Invoked during COM registration so that ArcMap lists this class as one of its commands.
		/// </summary>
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
			// The tripled braces wrap the GUID in literal braces, forming the CLSID registry key
			// passed to MxCommands.
			string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
			MxCommands.Register(regKey);

		}

		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			// Uses the same key format as registration and removes the class from the ArcMap
			// command category.
			string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
			MxCommands.Unregister(regKey);

		}
		
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Only the category and the unique name are fixed strings; the texts the user sees come
		/// from the localized resources.
		/// </summary>
		public CommandRelationSobekWaqua()
		{
			m_category = "Baseline"; //localizable text 
			m_caption = Baseline_UI.CommandRelationSobekWaqua_Caption;//localizable text 
			m_message = Baseline_UI.CommandRelationSobekWaqua_Message;  //localizable text 
			m_toolTip = Baseline_UI.CommandRelationSobekWaqua_Tooltip;//localizable text   
			m_name = "Baseline_CommandRelationSobekWaqua";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")

			try
			{
				// Uses the same bitmap resource as the profile conversion command. A load failure
				// is only traced, so the command is still created.
				m_bitmap = Resources.CommandConversionSobekWaq2Prof;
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
			// Returns early on a null hook, leaving application unset and m_enabled unchanged.
			if (hook == null)
				return;

			application = hook as IApplication;

			//Disable if it is not ArcMap
			if (hook is IMxApplication)
				m_enabled = true;
			else
				m_enabled = false;

		}
		/// <summary>
		/// True only when the base enabled state set in OnCreate is true and the extension
		/// registered as Baseline.ArcMapExtension exists and reports esriESEnabled.
		/// </summary>
		public override bool Enabled
		{
			get
			{
				bool baselineExtensionEnabled = false;

				UID extensionUID = new UIDClass();
				extensionUID.Value = "Baseline.ArcMapExtension";
				IExtension extension = application.FindExtensionByCLSID(extensionUID);
				if (extension != null)
				{
					baselineExtensionEnabled = (extension as IExtensionConfig).State == esriExtensionState.esriESEnabled;
				}

				return base.Enabled && baselineExtensionEnabled;
			}
		}
		/// <summary>
		/// Occurs when this command is clicked
		/// </summary>
		public override void OnClick()
		{
			BaselineSystem bls = BaselineSystem.GetInstance();

			#region check whether a function can be started & start the function
			// When BaselineSystem does not allow a new start, a Yes answer cancels the click and
			// any other answer proceeds anyway.
			if (!bls.CanStartFunction())
			{
				if (BaselineMessageBox.ShowYesNo(Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
				{
					return;
				}
			}

			// Declared before the try so the finally block can hide it. It stays null if the
			// parameter dialog is cancelled.
			Progressor progressor = null;
			try
			{
				bls.Log.Info(EnumLogType.File, "Command Waq2prof (RelationSobekWaqua) activated");

				FunctionRelationSobekWaquaUI functionUI = new FunctionRelationSobekWaquaUI();
				// A null return means the user cancelled; any other object goes unchanged to
				// Execute.
				object functionParameterCollection = functionUI.Execute();

				if (functionParameterCollection != null)
				{
					FunctionRelationSobekWaqua function = new FunctionRelationSobekWaqua();
					progressor = new Progressor(false);
					progressor.Title = "Baseline";
					progressor.Message = Baseline_UI.ProgressMessageRelationSobekWaqua;
					// The window's maximum equals the function's ProgressSteps, so the reported
					// counts and the window share one scale.
					progressor.MaxCount = function.ProgressSteps;
					progressor.Show(new ApplicationWindow(this.application.hWnd));

					// The lambda captures the local progressor and copies every reported count
					// into the window.
					function.ProgressUpdate = (count) =>
					{
						progressor.Count = count;
					};
					
					function.Execute(functionParameterCollection);
					// Shown only when Execute returns without an exception, using the generic
					// finished message with this function's dialog title.
					BaselineMessageBox.ShowMessage(string.Format(Baseline_UI.DlgMessageFunctionFinished, Baseline_UI.DlgRelationSobekWaquaTitle));
				}
				else
				{
					bls.Log.Info(EnumLogType.File, "Function cancelled");
				}

				// Written after both branches, so it is also logged when the dialog was cancelled.
				bls.Log.Info(EnumLogType.File, "Command Waq2prof (RelationSobekWaqua) successfully finished");

			}
			catch (BaselineException exc)
			{
				// This clause has to precede the general Exception clause. It logs the message but
				// no stack trace.
				BaselineMessageBox.ShowError(exc.Message);
				//write to logs
				bls.Log.Error(EnumLogType.Function, exc.Message);
				bls.Log.Info(EnumLogType.Function, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
				// Called after this path's function-log entries and before the file-log entries.
				bls.Log.FinishFunctionLogger();

				bls.Log.Error(EnumLogType.File, exc.Message);
				bls.Log.Info(EnumLogType.File, "Command Waq2prof (RelationSobekWaqua) incorrectly finished");
			}
			catch (Exception exc)
			{
				BaselineMessageBox.ShowError(exc.Message);
				//write to logs
				bls.Log.Error(EnumLogType.Function, exc.Message);
				bls.Log.Error(EnumLogType.Function, exc.StackTrace);

				bls.Log.Info(EnumLogType.Function, string.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
				// Keeps the same order as above, with the function logger finished before the
				// file-log entries.
				bls.Log.FinishFunctionLogger();

				bls.Log.Error(EnumLogType.File, exc.Message);
				bls.Log.Error(EnumLogType.File, exc.StackTrace);

				bls.Log.Info(EnumLogType.File, "Command Waq2prof (RelationSobekWaqua) incorrectly finished");
			}
			finally
			{
				// Executes on every exit path; the progressor is null only when no window was
				// shown.
				if (progressor != null)
				{
					progressor.Hide();
				}
			}
			#endregion
		}
		#endregion
	}
}
