/*
 * Shows a dialog for merging a land variant with a sea variant and returns the answers as an
 * object list, or null when cancelled. The list holds the land folder, the sea folder, a bool for
 * the direction, the clipping polygon and the datum transformation name, in that order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.Catalog;

namespace Baseline
{
  namespace Functions
  {
    public class FunctionMergeLandAndSeaUI
    {

      public object Execute()
      {
        List<object> parameters = null;
        Settings settings = BaselineSystem.GetInstance().Settings;

        //pre-set the values if data already available
        var btnbar = new ButtonBarContents(true, true, true);
        var baseForm = new BaseForm("Merge Land and Sea variants", btnbar, "dest_3_7");


        var prInputFolderLand = baseForm.AddFolderControl("Select an input LAND variant", "", true);
        var prInputFolderSea = baseForm.AddFolderControl("Select an input SEA variant", "", true);

        var transformationTypes = new List<string>() { "Land to Sea", "Sea to Land" };
        // The radio values are the texts True and False; index 0 preselects Land to Sea, and
        // Convert.ToBoolean turns the chosen text back into a bool.
        var transformationTypeValues = new List<string>() { true.ToString(), false.ToString() };
        var transformationType = baseForm.AddRadioButtonListControl("Transformation direction", transformationTypes, transformationTypeValues, 0);
        
        IGxObjectFilter filter = new GxFilterPolygonFeatureClassesClass();
        // The caption tells the user which coordinate system the polygon should be in for each
        // direction; the polygon is returned as the control's value.
        var box = new OpenFeatureClassDialogControl("Select a clipping polygon (WGS84 if Land to Sea, in configured projected system if Sea to Land)", "", filter);
        baseForm.AddCustomControl(box);

        // Prefilled with a default transformation name that the user may overwrite; the value is
        // passed on unchanged.
        var prInputGeographicTransition = baseForm.AddStringControl("Geographic (datum) transformation name (check ArcGIS geographic transformation pdf)", "Amersfoort_To_WGS_1984_4X", true);


        baseForm.ShowDialog();
        if (baseForm.DialogResult == DialogResult.OK)
        {
          bool isTransformationTypeLandToSea = Convert.ToBoolean(transformationType.ReturnValue);
          parameters = new List<object>();
          parameters.Add(prInputFolderLand.ReturnValue);
          parameters.Add(prInputFolderSea.ReturnValue);
          parameters.Add(isTransformationTypeLandToSea);
          parameters.Add(box.ReturnValue);
          parameters.Add(prInputGeographicTransition.ReturnValue);

        }
        // Disposed on both outcomes, after the values have been read.
        baseForm.Dispose();
        return parameters;
      }
    }
  }
}
