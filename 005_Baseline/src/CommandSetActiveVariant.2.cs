using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Progressor;

namespace Baseline
{
	/// <summary>
	/// Used to set the active variant of a selection of variants
	/// </summary>
	[Guid("89880228-d907-4940-9a13-992d434634e2")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandSetActiveVariant")]
	public sealed class CommandSetActiveVariant : BaseCommand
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


		/// <summary>
		/// Constructor
		/// </summary>
		public CommandSetActiveVariant()
		{
			m_category = "Baseline";
			m_caption = Localization.Baseline_UI.CommandSetActiveVariant_Caption;
			m_message = Localization.Baseline_UI.CommandSetActiveVariant_Message;
			m_toolTip = Localization.Baseline_UI.CommandSetActiveVariant_Tooltip;
			m_name = "Baseline_CommandSetActiveVariant";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
			
            try
			{
				// bitmap for menu button if used
				m_bitmap = Resources.CommandSetActiveVariant;
			}
			catch (Exception ex)
			{
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
		}

		#region Overriden Class Methods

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
		/// When overridden in a derived class, gets a value indicating whether or not the command is enabled.
		/// </summary>
		/// <returns>true if the command is enabled; otherwise, false.</returns>
		/// <remarks>
		/// Refer to the <see cref="BaseCommand"/> class overview for additional information on overriding this property.
		/// </remarks>
		public override bool Enabled
        {
            get
            {
                bool isBaselineExtensionEnabled = false;
                UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                IExtension ext = application.FindExtensionByCLSID(uid);
                
                if (ext != null)
                {
                    isBaselineExtensionEnabled = ((IExtensionConfig)ext).State == esriExtensionState.esriESEnabled;
                }

                return base.Enabled && isBaselineExtensionEnabled;
            }
        }

		/// <summary>
		/// Occurs when this command is clicked; method executes wizard selectvariant.
		/// </summary>
		/// <remarks>
		/// Refer to the <see cref="BaseCommand"/> class overview for additional information on overriding this property.
		/// </remarks>
		public override void OnClick()
		{
            BaselineSystem baseline = BaselineSystem.GetInstance();

            if (!baseline.CanStartFunction())
            {
                if (BaselineMessageBox.ShowYesNo(Localization.Baseline_UI.DlgMessageAbortFunction) == DialogResult.Yes)
                    return;
            }

            Progressor.Progressor progressor = null;

            try
            {
                baseline.Log.Info(EnumLogType.External, "Command SetActiveVariant activated");

                var setActiveVariant = new FunctionSetActiveVariantUI();

                object input = setActiveVariant.Execute();

                if (input != null)
                {
                    var function = new FunctionSetActiveVariant();

                    progressor = new Progressor.Progressor(false);
                    progressor.Title = "Baseline";
                    progressor.Message = Localization.Baseline_UI.ProgressMessageSetActiveVariant;
                    progressor.MaxCount = function.ProgressSteps;
                    progressor.Show(new ApplicationWindow(application.hWnd));

                    function.ProgressUpdate = delegate(int count)
                    {
                        progressor.Count = count;
                    };

                    function.Execute(input);

                    BaselineMessageBox.ShowMessage(
                        String.Format(Localization.Baseline_UI.DlgMessageFunctionFinished,
                                      Localization.Baseline_UI.DlgSelectActiveVariant_Title));
                }
                else
                {
                    baseline.Log.Info(EnumLogType.External, "Function cancelled");
                }

                baseline.Log.Info(EnumLogType.External, "Command SetActiveVariant successfully finished");
            }
            catch (BaselineException ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Info(EnumLogType.External, "Command SetActiveVariant incorrectly finished");
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Error(EnumLogType.Both, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Both,
                                  String.Format("Function incorrectly finished at {0}",
                                                DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Error(EnumLogType.External, ex.StackTrace);
                baseline.Log.Info(EnumLogType.External, "Command SetActiveVariant incorrectly finished");
            }
            finally
            {
                if (progressor != null)
                {
                    progressor.Hide();
                }
            }
        }
		#endregion
	}
}
