using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Baseline.Localization;
using Baseline.Properties;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using System.Runtime.InteropServices;

namespace Baseline
{
	/// <summary>
	/// Language selection command placed directly on the toolbar; it skips the CanStartFunction
	/// check, so it can run while another function is active.
	/// </summary>
	[ComVisible(true)]
	[Guid("861eea85-778a-491c-a5be-5bc5e2a3a3a6")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Baseline.CommandLanguage")]
	public sealed class CommandLanguage : BaseCommand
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
        
        public CommandLanguage()
		{
			m_category = "Baseline";
			m_caption = Localization.Baseline_UI.CommandLanguage_Caption;
			m_message = Localization.Baseline_UI.CommandLanguage_Message;
			m_toolTip = Localization.Baseline_UI.CommandLanguage_Tooltip;
			m_name = "Baseline_CommandLanguage";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
			
            try
			{
				// bitmap for menu button if used
				m_bitmap = Resources.CommandLanguage;
			}
			catch (Exception ex)
			{
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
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
			if (hook == null) return;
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
            // Same extension-enabled check as the other commands, re-run on each UI refresh.
            get
            {
                bool isBaselineExtensionEnabled = false;
                UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
                uid.Value = "Baseline.ArcMapExtension";
                // Uses the application stored in OnCreate; a null field throws here.
                IExtension ext = application.FindExtensionByCLSID(uid);
                
                if (ext != null)
                {
                    isBaselineExtensionEnabled = ((IExtensionConfig)ext).State == esriExtensionState.esriESEnabled;
                }

                return base.Enabled && isBaselineExtensionEnabled;
            }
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

            try
            {
                baseline.Log.Info(EnumLogType.External, "Command Language activated");

                var settings = baseline.Settings;
                string cultureInfo = settings.Language;
                // The three flags are passed through to the button bar as is.
                var buttonBarContents = new ButtonBarContents(true, true, true);
                var baseForm = new BaseForm(Baseline_UI.CommandLanguage_Caption, buttonBarContents, "dest_5_4_2");

                var labels = new List<string> { Baseline_UI.LblEnglish, Baseline_UI.LblDutch };
                // Kept index-aligned with labels: entry i of values is the culture returned when
                // label i is chosen.
                var values = new List<string> { "en-US", "nl-NL" };

                // Gives -1 when the stored language is not one of the two listed cultures.
                int selected = values.IndexOf(cultureInfo);

                // Falls back to the first entry, en-US, when the stored language is unknown;
                // "nl-NL" preselects index 1.
                var radioButtonListControl = baseForm.AddRadioButtonListControl(Baseline_UI.DlgSelectLanguage_Description, labels, values, (selected == -1 ? 0 : selected));

                baseForm.ShowDialog();

                if (baseForm.DialogResult == DialogResult.OK)
                {
                    // The chosen culture is saved to settings, so the toolbar constructor applies
                    // it on the next start.
                    settings.Language = radioButtonListControl.ReturnValue.ToString();

                    // Passing false ignores user overrides of culture settings, so formats follow
                    // the culture's defaults.
                    var cultureInfo1 = new CultureInfo(radioButtonListControl.ReturnValue.ToString(), false);

                    baseline.CultureInfo = cultureInfo1;
                    // Only the UI culture of the current thread changes; resources already loaded,
                    // such as captions set in constructors, keep their old language until they are
                    // next read.
                    Thread.CurrentThread.CurrentUICulture = cultureInfo1;
                }

                // Not reached when an exception is thrown above, so the form is then left
                // undisposed.
                baseForm.Dispose();
            }
            catch (BaselineException ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Info(EnumLogType.Both, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Info(EnumLogType.External, "Command Language incorrectly finished");
            }
            catch (Exception ex)
            {
                BaselineMessageBox.ShowError(ex.Message);

                baseline.Log.Error(EnumLogType.Both, ex.Message);
                baseline.Log.Error(EnumLogType.Both, ex.StackTrace);
                baseline.Log.Info(EnumLogType.Both, String.Format("Function incorrectly finished at {0}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                baseline.Log.Error(EnumLogType.External, ex.Message);
                baseline.Log.Error(EnumLogType.External, ex.StackTrace);
                baseline.Log.Info(EnumLogType.External, "Command Language incorrectly finished");
            }
            finally
            {
                // Logged on every path, including after the error messages above.
                baseline.Log.Info(EnumLogType.External, "Command Language finished");
            }
        }
		#endregion
	}
}
