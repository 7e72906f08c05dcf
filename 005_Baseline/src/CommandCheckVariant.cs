/*
 * Provides an ArcMap command that runs the variant check. COM registration places the class in the
 * ArcMap command category. OnCreate enables the command only inside ArcMap, and Enabled also
 * requires the Baseline extension to be in the enabled state. OnClick shows
 * FunctionCheckVariantUI, passes the confirmed selections to FunctionCheckVariant with a progress
 * bar, and reports the result. It logs each outcome to the shared BaselineSystem log.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.esriSystem;
using System.Diagnostics;
using System;

namespace Baseline
{
	/// <summary>
	/// The fixed GUID and ProgId identify the command to COM; the GUID also forms the registry key
	/// that the registration functions write.
	/// </summary>
	[Guid("CDD23782-D0F6-40cb-9993-94B16CB8508C")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandCheckVariant")]
	public sealed class CommandCheckVariant : BaseCommand
	{
		private IApplication _application;
		#region COM Registration Function(s)
		/// <summary>
		/// Runs when the assembly is registered for COM and adds the class to the ArcMap command
		/// category.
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
			// The doubled braces escape to literal braces, so the key reads
			// HKEY_CLASSES_ROOT\CLSID\{CDD23782-D0F6-40cb-9993-94B16CB8508C} for this class.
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

		public CommandCheckVariant()
		{
			m_category = "Baseline";//localizable text
			m_caption = Baseline.Localization.Baseline_UI.CommandCheckVariant_Caption; //localizable text
			m_message = Baseline.Localization.Baseline_UI.CommandCheckVariant_Message; //localizable text 
			m_toolTip = Baseline.Localization.Baseline_UI.CommandCheckVariant_Tooltip; //localizable text 
			m_name = "Baseline_CommandCheckVariant";		//Any unique string
			// A missing or invalid bitmap resource is only traced, so the command is still
			// created, just without its icon.
			try
			{
				m_bitmap = Baseline.Properties.Resources.MapCheck;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message, "Invalid Bitmap");
			}
		}

		public override void OnCreate(object hook)
		{
			// With no hook the method returns early, and m_enabled keeps whatever value the base
			// class set.
			if (hook == null)
			{
				return;
			}

			_application = hook as IApplication;

			// The command is enabled only when hosted by ArcMap, which implements IMxApplication;
			// in any other host it stays disabled.
			if (hook is IMxApplication)
			{
				m_enabled = true;
			}
			else
			{
				m_enabled = false;
			}
		}

		public override bool Enabled
		{
			get
			{
				// Each read looks the extension up by its ProgId; the command is usable only if
				// the extension exists and its state is esriESEnabled.
				bool liced = false;
				UID extensionCLSID = new UIDClass();
				extensionCLSID.Value = "Baseline.ArcMapExtension";
				IExtension checkExtension = _application.FindExtensionByCLSID(extensionCLSID);
				if (checkExtension != null)
				{
					IExtensionConfig extensionConfig = (IExtensionConfig)checkExtension;
					liced = extensionConfig.State == esriExtensionState.esriESEnabled;
				}
				// Non-short-circuit & of two bools: true only when the enabling from OnCreate and
				// the extension state both hold.
				return base.Enabled & liced;
			}
		}
		public override void OnClick()
		{
			BaselineSystem baseline = BaselineSystem.GetInstance();

			// The user is asked only when CanStartFunction returns false; answering Yes aborts,
			// while No continues anyway.
			if (!baseline.CanStartFunction() && BaselineMessageBox.ShowYesNo(Baseline.Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
				return;

			Progressor.Progressor progressor = null;
			try
			{
				baseline.Log.Info(EnumLogType.Basic, "Command CheckVariant activated");

				FunctionCheckVariantUI ui = new FunctionCheckVariantUI();
				// Execute returns null when the dialog is cancelled; otherwise it returns the
				// selections that FunctionCheckVariant consumes.
				object result = ui.Execute();

				if (result != null)
				{
					FunctionCheckVariant measure = new FunctionCheckVariant();

					progressor = new Progressor.Progressor(false);
					progressor.Title = "Baseline";
					progressor.Message = Baseline.Localization.Baseline_UI.ProgressMessageCheckVariant;
					// MaxCount comes from the measure's step count, so the counts it reports
					// through ProgressUpdate fill the bar.
					progressor.MaxCount = measure.ProgressSteps;
					progressor.Show(new ApplicationWindow(_application.hWnd));

					measure.ProgressUpdate = delegate(int count)
					{ progressor.Count = count; };

					measure.Execute(result);

					// The measure's error flag chooses which completion message is shown.
					if(measure.ScriptProducedErrors)
						BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.LblCheckVariantFinishedError);
					else
						BaselineMessageBox.ShowMessage(Baseline.Localization.Baseline_UI.LblCheckVariantFinishedNoError);
				}
				else
				{
					baseline.Log.Info(EnumLogType.Basic, "Function cancelled");
				}

				// Logged both after a finished check and after a cancelled dialog.
				baseline.Log.Info(EnumLogType.Basic, "Command CheckVariant successfully finished");
			}
			catch (BaselineException bex)
			{
				// BaselineException messages are shown and logged without a stack trace; both
				// catches write to the Error log, call FinishFunctionLogger, then write to the
				// Basic log.
				BaselineMessageBox.ShowError(bex.Message);
				baseline.Log.Error(EnumLogType.Error, bex.Message);
				baseline.Log.Info(EnumLogType.Error, String.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
				baseline.Log.FinishFunctionLogger();

				baseline.Log.Error(EnumLogType.Basic, bex.Message);
				baseline.Log.Info(EnumLogType.Basic, "Command CheckVariant incorrectly finished");
			}

			catch (Exception ex)
			{
				// Other exceptions also log their stack trace to both logs.
				BaselineMessageBox.ShowError(ex.Message);
				baseline.Log.Error(EnumLogType.Error, ex.Message);
				baseline.Log.Error(EnumLogType.Error, ex.StackTrace);
				baseline.Log.Info(EnumLogType.Error, String.Format("Function incorrectly finished at {0:dd-MM-yyyy HH:mm:ss}", DateTime.Now));
				baseline.Log.FinishFunctionLogger();

				baseline.Log.Error(EnumLogType.Basic, ex.Message);
				baseline.Log.Error(EnumLogType.Basic, ex.StackTrace);
				baseline.Log.Info(EnumLogType.Basic, "Command CheckVariant incorrectly finished");
			}
			finally
			{
				// A progressor exists only if the dialog was confirmed; it is hidden on every
				// path, including exceptions.
				if (progressor != null)
					progressor.Hide();
			}

		}
	}
}
