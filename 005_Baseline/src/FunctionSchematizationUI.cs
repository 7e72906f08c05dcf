/*
 * Holds several small dialog classes, one per data-management action. Each one builds a BaseForm
 * with OK/Cancel-style buttons and a help key, then adds its input controls and shows the form
 * modally. On OK it copies the control values into a list in a fixed order, and in every case it
 * disposes the form. Callers get that list, or null when the dialog was not confirmed. The name
 * fields strip spaces as the user types, through a callback.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Baseline.Localization;
using ESRI.ArcGIS.Catalog;

namespace Baseline
{
  /// <summary>
  /// class for EraseVariant User Input Function
  /// </summary>
  public class FunctionEraseUI
  {
    /// <summary>
    /// Returns the input folder, erase layer and output directory name in that order, or null on
    /// cancel.
    /// </summary>
    public object Execute()
    {
      List<object> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgErase_Title, buttonBarContents, "dest_3_2");
      // The folder starts at the active variant, but any variant or measure may be chosen.
      FolderControl activeVariantDirControl = baseForm.AddFolderControl("Select an input variant/measure", settings.ActiveVariantPath, true);
      IGxObjectFilter polygonOrLineFilter = new GxFilterPolygonFeatureClassesClass();
      OpenFeatureClassDialogControl eraseLayerControl = new OpenFeatureClassDialogControl(Baseline_UI.LblSelectEraseLayer, "", polygonOrLineFilter);
      baseForm.AddCustomControl(eraseLayerControl);
      StringControl outputDirNameControl = baseForm.AddStringControl(Baseline_UI.LblOutputDirName, "", false);
      baseForm.ShowDialog();

      if (baseForm.DialogResult == DialogResult.OK)
      {
        result = new List<object>();
        result.Add(activeVariantDirControl.ReturnValue);
        result.Add(eraseLayerControl.ReturnValue);
        result.Add(outputDirNameControl.ReturnValue);
      }

      baseForm.Dispose();

      return result;
    }
  }


  /// <summary>
  /// class for ClipVariant User Input Function
  /// </summary>
  public class FunctionClipUI
  {
    /// <summary>
    /// This has the same shape as the erase dialog, with its own layer caption and help key. It
    /// returns the input folder, clip layer and output name.
    /// </summary>
    public object Execute()
    {
      List<object> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgClip_Title, buttonBarContents, "dest_3_1");
      FolderControl activeVariantDirControl = baseForm.AddFolderControl("Select an input variant/measure", settings.ActiveVariantPath, true);
      IGxObjectFilter polygonOrLineFilter = new GxFilterPolygonFeatureClassesClass();
      OpenFeatureClassDialogControl clipLayerControl = new OpenFeatureClassDialogControl(Baseline_UI.LblSelectClippingLayer, "", polygonOrLineFilter);
      baseForm.AddCustomControl(clipLayerControl);
      StringControl outputDirNameControl = baseForm.AddStringControl(Baseline_UI.LblOutputDirName, "", false);
      baseForm.ShowDialog();

      if (baseForm.DialogResult == DialogResult.OK)
      {
        result = new List<object>();
        result.Add(activeVariantDirControl.ReturnValue);
        result.Add(clipLayerControl.ReturnValue);
        result.Add(outputDirNameControl.ReturnValue);
      }

      baseForm.Dispose();

      return result;
    }
  }

  /// <summary>
  /// class for AddSchematization User Input Function (voor SWAN nu, tot nu toe enigszins hardcoded)
  /// </summary>
  public class FunctionAddSchematizationUI
  {

    /// <summary>
    /// SWAN is the only radio option. The result holds the chosen type, the variant folder and the
    /// grid name, all as strings.
    /// </summary>
    public object Execute()
    {
      List<string> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      // select types
      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgAddSchematization_Title, buttonBarContents, "dest_2_5");

      List<string> radioLabels = new List<string>() {Baseline_UI.Swan };
      RadioButtonListControl typeList = baseForm.AddRadioButtonListControl(Baseline_UI.DlgAddSchematization_Description, radioLabels, radioLabels);
      FolderControl activeVariantDirControl = baseForm.AddFolderControl(Baseline_UI.LblSelectVariant, settings.ActiveVariantPath, true);
      // TextInputChanged is passed as the callback, so spaces are removed from the grid name as it
      // is entered.
      StringControl filenameControl = baseForm.AddStringControl(Baseline_UI.LblGridName, "", false, TextInputChanged, true);

      baseForm.ShowDialog();

      if (baseForm.DialogResult == DialogResult.OK)
      {
        result = new List<string>();
        result.Add(typeList.ReturnValue.ToString());
        result.Add(activeVariantDirControl.ReturnValue.ToString());
        result.Add(filenameControl.ReturnValue.ToString());
      }
      baseForm.Dispose();

      return result;
    }

    /// <summary>
    /// Used when the text input has changed
    /// </summary>
    public string TextInputChanged(string value)
    {
      // Every space character is removed, so "my grid" becomes "mygrid". Null passes through as
      // null because of the ?. operator, and other whitespace such as tabs is kept.
      return value?.Replace(" ", "");
    }
  }

  /// <summary>
  /// class for AddVariantOrMeasure User Input Function
  /// </summary>
  public class FunctionAddVariantOrMeasureUI
  {

    /// <summary>
    /// The radio labels are localized, but the values returned are the VariantType enum names.
    /// </summary>
    public object Execute()
    {
      List<string> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      // select variant or measure
      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgAddVariant_Description, buttonBarContents, "dest_2_4");

      List<string> radioLabels = new List<string>() { Baseline_UI.LblVariant, Baseline_UI.LblMeasure };
      // These values line up by position with the labels above, so Variant maps to the first label
      // and Measure to the second.
      List<string> typeValues = new List<string>() { VariantType.Variant.ToString(), VariantType.Measure.ToString() };
      RadioButtonListControl typeList = baseForm.AddRadioButtonListControl(Baseline_UI.DlgAddSchematization_Description, radioLabels, typeValues);

      CheckBoxControl baselineSea = baseForm.AddCheckBoxControl("Baseline Sea?", false);

      string iniDirVariant;
      VariantDirState status = VariantDataHelper.CheckStateVariantDir(settings.ActiveVariantPath);
      // The folder starts at the parent of the active variant only when that is an existing
      // variant folder; otherwise it starts empty.
      if (status == VariantDirState.Exists)
      {
        DirectoryInfo dir = new DirectoryInfo(settings.ActiveVariantPath);
        // For example, an active variant at area\v1 makes area the starting folder.
        iniDirVariant = dir.Parent.FullName;
      }
      else
      {
        iniDirVariant = "";
      }

      FolderControl activeVariantDirControl = baseForm.AddFolderControl("Select an existing area", iniDirVariant, true);

      StringControl variantNameControl = baseForm.AddStringControl(Baseline_UI.LblVariantName, "", false, TextInputChanged, true);
      baseForm.ShowDialog();
      if (baseForm.DialogResult == DialogResult.OK)
      {
        // The order is type, sea flag, area folder, name, then the sea flag again. The sea
        // checkbox value appears at positions two and five.
        result = new List<string>();
        result.Add(typeList.ReturnValue.ToString());
        result.Add(baselineSea.ReturnValue.ToString());
        result.Add(activeVariantDirControl.ReturnValue.ToString());
        result.Add(variantNameControl.ReturnValue.ToString());
        result.Add(baselineSea.ReturnValue.ToString());
      }
      baseForm.Dispose();

      return result;
    }

    /// <summary>
    /// Used when the text input has changed
    /// </summary>
    public string TextInputChanged(string value)
    {
      // This strips spaces the same way as in the schematization dialog.
      return value?.Replace(" ", "");
    }
  }

  /// <summary>
  /// class for AddArea User Input Function
  /// </summary>
  public class FunctionAddAreaUI
  {

    public object Execute()
    {
      List<string> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      // select variant or measure
      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgAddArea_Title, buttonBarContents, "dest_2_3");
      // Browsing starts at the configured data directory rather than at the active variant.
      FolderControl activeVariantDirControl = baseForm.AddFolderControl(Baseline_UI.DlgAddArea_Description, settings.DataDirectory, true);
      StringControl areaNameControl = baseForm.AddStringControl(Baseline_UI.LblAreaName, "", false, AreaTextInputChanged, true);

      // Only OK fills the result. Cancel and any other dialog result leave it null.
      switch (baseForm.ShowDialog())
      {
        case DialogResult.OK:
          result = new List<string>();
          result.Add(activeVariantDirControl.ReturnValue.ToString());
          result.Add(areaNameControl.ReturnValue.ToString());
          break;
        case DialogResult.Cancel:
          break;
      }

      baseForm.Dispose();

      return result;
    }

    /// <summary>
    /// Used when the text input has changed
    /// </summary>
    public string AreaTextInputChanged(string value)
    {
      // Spaces are removed from the area name as it is typed, and null stays null.
      return value?.Replace(" ", "");
    }
  }

  /// <summary>
  /// class for Setting the active variant directory User Input Function
  /// </summary>
  public class FunctionSetActiveVariantUI
  {
    /// <summary>
    /// On OK, this returns four strings: the variant folder, the refresh-map flag, a fixed "false",
    /// and the set-indices flag.
    /// </summary>
    public object Execute()
    {
      List<string> result = null;

      Settings settings = BaselineSystem.GetInstance().Settings;

      ButtonBarContents buttonBarContents = new ButtonBarContents(true, true, true);
      BaseForm baseForm = new BaseForm(Baseline_UI.DlgSelectActiveVariant_Title, buttonBarContents, "dest_2_2");
      FolderControl activeVariantDirControl = baseForm.AddFolderControl(Baseline_UI.DlgSelectActiveVariant_Description, settings.ActiveVariantPath, true);
      CheckBoxControl refreshMapCheckBox = baseForm.AddCheckBoxControl(Baseline_UI.DlgAddVariant_LblRefresh, false);
      // The set-indices option starts ticked, and refresh map starts unticked.
      CheckBoxControl restIndicesControl = baseForm.AddCheckBoxControl(Baseline_UI.DlgAddVariant_LblSetIndices, true);
      baseForm.ShowDialog();

      if (baseForm.DialogResult == DialogResult.OK)
      {
        result = new List<string>();
        string activeVariant = activeVariantDirControl.ReturnValue.ToString();
        // A single trailing backslash is dropped, so area\v1\ becomes area\v1. Only one is removed
        // if there are several.
        if (activeVariant.EndsWith("\\"))
        {
          activeVariant = activeVariant.Substring(0, activeVariant.Length - 1);
        }

        result.Add(activeVariant);
        result.Add(refreshMapCheckBox.ReturnValue.ToString());
        // The third entry is always the literal string false, whatever the user selects.
        result.Add("false");
        result.Add(restIndicesControl.ReturnValue.ToString());
      }

      baseForm.Dispose();

      return result;
    }
  }
}
