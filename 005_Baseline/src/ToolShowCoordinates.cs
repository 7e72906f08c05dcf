/*
 * Implements an ArcMap tool that writes the vertices of features under a dragged rectangle into a
 * point layer, each labelled with its Z value. Clicking the tool looks up the breakline and
 * terrain-jump route layers. It then prepares a scratch point layer named vertexCoordinates in the
 * default file geodatabase scratch workspace, creating it the first time and emptying it on later
 * clicks. Dragging a rectangle then collects geometries from the visible layers that overlap it.
 * One point per vertex goes into the scratch layer, and the tool deactivates. The layer list,
 * scratch layer and rectangle feedback are fields shared by OnClick and the mouse handlers, so
 * OnClick must run before a drag.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Baseline
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("659846e6-f819-49d5-af7a-6c5c6e7dbc69")]
    [ProgId("Baseline.ToolShowCoordinates")]
    public sealed class ToolShowCoordinates : BaseTool
    {
        /// <summary>
        /// Set from the hook in OnCreate; used to find the extension and to deactivate the tool.
        /// </summary>
        IApplication _application;
        /// <summary>
        /// Layers found by dataset name in OnClick; OnMouseUp searches only those that are visible.
        /// </summary>
        List<ESRI.ArcGIS.Carto.IFeatureLayer> featureLayers;
        /// <summary>
        /// Point layer receiving one labelled feature per vertex; created on the first OnClick,
        /// then reused with its rows deleted on each later click.
        /// </summary>
        ESRI.ArcGIS.Carto.IFeatureLayer _verticesScratchLayer;
        /// <summary>
        /// Non-null only while a rectangle drag is in progress: set in OnMouseDown, cleared in
        /// OnMouseUp.
        /// </summary>
        ESRI.ArcGIS.Display.INewEnvelopeFeedback2 _rectangleFeedback;


        #region COM Registration Function(s)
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
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        static void ArcGISCategoryRegistration(Type registerType)
        {
            // Registers the class CLSID key, built from the Guid attribute, in the ArcMap commands
            // category.
            String regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);
        }
        static void ArcGISCategoryUnregistration(Type registerType)
        {
            String regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);
        }
        #endregion
        #endregion

        public ToolShowCoordinates()
            : base()
        {
            m_category = "Baseline";
            m_caption = "3d line coordinates";
            m_message = "Start drawing an envelope in the map after the cursor has turned to a cross";
            m_toolTip = "3d line vertices";
            m_name = "Baseline_ToolShowCoordinates";

            // A missing bitmap resource is only traced; the cross cursor sits in the same try
            // block and is then not set either.
            try
            {
                m_bitmap = global::Baseline.Properties.Resources.ToolShowCoordinates;
                m_cursor = System.Windows.Forms.Cursors.Cross;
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
        public override void OnCreate(object hook)
        {
            // The as cast gives null for a hook that is not an IApplication; m_enabled is true
            // only for an ArcMap hook.
            _application = hook as IApplication;

            // Disable if it is not ArcMap
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        /// <summary>
        /// Handle the Enable / Disable behaviour
        /// </summary>
        public override bool Enabled
        {
            get
            {
                bool enabled = false;

                // Looks up the Baseline ArcMap extension by ProgID. The tool is available only
                // when that extension is loaded and in the enabled state, and the base class also
                // reports enabled.
                ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass() as ESRI.ArcGIS.esriSystem.UID;
                uid.Value = "Baseline.ArcMapExtension";
                var extension = _application.FindExtensionByCLSID(uid);

                if (extension != null)
                    enabled = ((ESRI.ArcGIS.esriSystem.IExtensionConfig)extension).State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled;

                return base.Enabled && enabled;
            }
        }

        public override void OnClick()
        {
            var baselineSystem = BaselineSystem.GetInstance();

            try
            {
                List<string> layerNames = new List<string> { DataProtocol.Breaklines.DatasetName, DataProtocol.TerrainJumpsRoutes.DatasetName };
                featureLayers = baselineSystem.MapHelper.ReturnLayers(layerNames);

                // With no layers found, the tool is deactivated, but the method still goes on to
                // prepare the scratch layer.
                if (featureLayers.Count == 0)
                {
                    MessageBox.Show(Localization.Baseline_UI.Error3dLayersNotFound);
                    //Disable tool
                    _application.CurrentTool = null;
                }

                // If the scratch layer does not exist, create it before continuing
                if (_verticesScratchLayer == null)
                {
                    // A wait cursor shows while the workspace and feature class are prepared; the
                    // cross is restored after the layer is added.
                    m_cursor = System.Windows.Forms.Cursors.WaitCursor;
                    ESRI.ArcGIS.Geodatabase.IWorkspace pScratchWorkspace = GdbWorkspaceHelper.ReturnFileGdbDefaultScratchWorkspace();
                    ESRI.ArcGIS.Geodatabase.IFeatureClass pFeatureClass;
                    string verticesFeatureClassName = "vertexCoordinates";

                    //Verify if the feature class already exists
                    if (!FeatureClassHelper.ExistsFeatureClass(pScratchWorkspace, verticesFeatureClassName))
                    {
                        pFeatureClass = baselineSystem.GeoProcessor.CreateFeatureClass(pScratchWorkspace.PathName,
                                                                                            verticesFeatureClassName,
                                                                                            baselineSystem.MapHelper.GetSpatialReference(),
                                                                                            ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint,
                                                                                            true);

                        baselineSystem.GeoProcessor.AddFieldToFeatureClassVoid(pFeatureClass, "label", "TEXT", 20);
                    }
                    else
                    {
                        pFeatureClass = FeatureClassHelper.OpenFeatureClass(pScratchWorkspace, verticesFeatureClassName);
                    }

                    //Add the layer to the map
                    _verticesScratchLayer = baselineSystem.MapHelper.AddFeatureLayer(pFeatureClass, verticesFeatureClassName, true, true);
                    // A layer file beside the assembly, if present, is applied to the new layer;
                    // without it the layer keeps its default drawing.
                    string templateFile = string.Format(SystemHelper.AssemblyDir + @"\Template\vertexCoordinates.lyr");
                    if (System.IO.File.Exists(templateFile))
                        baselineSystem.MapHelper.ApplyLayerFilerToLayer(_verticesScratchLayer, templateFile);

                    m_cursor = System.Windows.Forms.Cursors.Cross;
                }
                else
                {
                    // Clear previous results
                    ((ITable)_verticesScratchLayer.FeatureClass).DeleteSearchedRows(null);
                    // Redraws so the deleted points disappear from the map.
                    baselineSystem.MapHelper.RefreshGeographyActiveView();
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user and logged with their stack trace, followed by a
                // timestamped note that the tool did not finish.
                MessageBox.Show(e.Message);
                baselineSystem.Log.Error(EnumLogType.Normal, e.Message);
                baselineSystem.Log.Error(EnumLogType.Normal, e.StackTrace);
                baselineSystem.Log.Info(EnumLogType.Normal, string.Format("Tool {0} incorrectly finished at {1:dd-MM-yyyy HH:mm:ss}",
                                                                                        "ShowCoordinates", DateTime.Now));
            }
        }

        #region Mouse Events

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            var baselineSystem = BaselineSystem.GetInstance();
            ESRI.ArcGIS.Geometry.IPoint point = baselineSystem.MapHelper.GetMapPoint(x, y);

            // Starts a rectangle only when none is in progress, so a second press during a drag is
            // ignored.
            if (_rectangleFeedback == null)
            {
                _rectangleFeedback = baselineSystem.MapHelper.CreateEnvelopeFeedback();
                _rectangleFeedback.Start(point);
            }
        }

        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            if (_rectangleFeedback != null)
            {
                var baselineSystem = BaselineSystem.GetInstance();
                ESRI.ArcGIS.Geometry.IPoint point = baselineSystem.MapHelper.GetMapPoint(x, y);
                // Stretches the rectangle to the cursor; moves without an active drag do nothing.
                _rectangleFeedback.MoveTo(point);
            }
        }

        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            if (_rectangleFeedback != null)
            {
                var baselineSystem = BaselineSystem.GetInstance();
                ESRI.ArcGIS.Geometry.IPoint point = baselineSystem.MapHelper.GetMapPoint(x, y);
                // Stop returns the drawn envelope. Clearing the field lets the next press start a
                // new rectangle, and the tool is deactivated after one rectangle.
                ESRI.ArcGIS.Geometry.IGeometry envelope = _rectangleFeedback.Stop();
                _rectangleFeedback = null;

                //Disable tool
                _application.CurrentTool = null;

                // A null or empty envelope ends here, with nothing written to the scratch layer.
                if (envelope == null || (envelope != null && envelope.IsEmpty))
                    return;

                ESRI.ArcGIS.Geometry.IGeometryCollection geometryCollectionSearch = new ESRI.ArcGIS.Geometry.GeometryBagClass();

                // Layers hidden in the map are skipped, so only visible data is searched.
                foreach (ESRI.ArcGIS.Carto.IFeatureLayer featureLayer in featureLayers)
                {
                    if (featureLayer.Visible)
                        GeometryHelper.AddGeometriesOverlappingGivenGeometry(featureLayer.FeatureClass, envelope, geometryCollectionSearch);
                }

                if (geometryCollectionSearch.GeometryCount == 0)
                {
                    BaselineMessageBox.ShowMessage("Found no geometries intersecting the given envelope");
                    return;
                }

                // Insert(false) opens an unbuffered insert cursor; every vertex of every found
                // geometry becomes one feature through it.
                IFeatureCursor insertCursor = _verticesScratchLayer.FeatureClass.Insert(false);

                for (int i = 0; i < geometryCollectionSearch.GeometryCount; i++)
                {
                    // Each found geometry is treated as a point collection. For example, a
                    // polyline with three vertices at Z 10, 10.456 and 12 yields three points
                    // labelled "10.00", "10.46" and "12.00".
                    ESRI.ArcGIS.Geometry.IPointCollection4 pointSetGeometry = (ESRI.ArcGIS.Geometry.IPointCollection4)geometryCollectionSearch.Geometry[i];

                    for (int j = 0; j < pointSetGeometry.PointCount; j++)
                    {
                        var vertexPoint = pointSetGeometry.get_Point(j);
                        //create feature
                        IFeatureBuffer featureBuffer = _verticesScratchLayer.FeatureClass.CreateFeatureBuffer();
                        // The label holds Z formatted with at least one integer digit and exactly
                        // two decimals; the field index is looked up again for every vertex.
                        featureBuffer.set_Value(_verticesScratchLayer.FeatureClass.FindField("label"), string.Format("{0:#0.00}", vertexPoint.Z));
                        featureBuffer.Shape = vertexPoint;

                        //Insert the new record
                        insertCursor.InsertFeature(featureBuffer);
                    }
                }

                // Releases the COM insert cursor at once rather than leaving it to garbage
                // collection, then redraws to show the new points.
                if (System.Runtime.InteropServices.Marshal.IsComObject(insertCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(insertCursor);
                baselineSystem.MapHelper.RefreshGeographyActiveView();
            }
        }

        #region Event Handlers

        private void FormVerticesNewCoordinateChosen(double x, double y, double z)
        {
            var baselineSystem = BaselineSystem.GetInstance();

            try
            {
                // Refreshes the view and runs Application.DoEvents so pending paint messages are
                // handled before the point is flashed and drawn at (x, y); z is not used.
                baselineSystem.MapHelper.RefreshBackgroundActiveView();
                Application.DoEvents();

                ESRI.ArcGIS.Geometry.IPoint queryPointGeometry = new ESRI.ArcGIS.Geometry.PointClass();
                queryPointGeometry.X = x;
                queryPointGeometry.Y = y;

                baselineSystem.MapHelper.FlashPoint(queryPointGeometry);
                baselineSystem.MapHelper.DrawPoint(queryPointGeometry);
            }
            catch (Exception e)
            {
                // Errors go to a message box and to both the user-interface and normal logs.
                MessageBox.Show(e.Message);
                baselineSystem.Log.Error(EnumLogType.ArcObjectsUserInterface, e.Message);
                baselineSystem.Log.Error(EnumLogType.ArcObjectsUserInterface, e.StackTrace);
                baselineSystem.Log.Error(EnumLogType.Normal, e.Message);
                baselineSystem.Log.Error(EnumLogType.Normal, e.StackTrace);
                baselineSystem.Log.Info(EnumLogType.Normal, "Error in event FormVertices_NewCoordinateChosen of Tool " + "ShowCoordinates");
            }
        }
        #endregion
        #endregion

        #endregion
        #region Utility Functions

        /// <summary>
        /// Fills a table with X, Y and Z of every vertex of foundGeometry. It sets indexClosest to
        /// the first vertex within 0.001 of nearestVertex. If none is that close, indexClosest
        /// stays 0, so 0 can also mean no match.
        /// </summary>
        private DataTable AddVerticesToDataTableAndFindIndexOfClosestVertex(ESRI.ArcGIS.Geometry.IGeometry foundGeometry,
                                                                                ESRI.ArcGIS.Geometry.IPoint nearestVertex,
                                                                                out int indexClosest)
        {
            //Create data table for form
            DataTable table = new System.Data.DataTable();
            table.Columns.Add(Localization.Baseline_UI.ColX, typeof(double));
            table.Columns.Add(Localization.Baseline_UI.ColY, typeof(double));
            table.Columns.Add(Localization.Baseline_UI.ColZ, typeof(double));

            //Extract all points of the feature.
            ESRI.ArcGIS.Geometry.IPointCollection4 pc = (ESRI.ArcGIS.Geometry.IPointCollection4)foundGeometry;
            ESRI.ArcGIS.Geometry.IPoint point;

            //Extract the vertex in the selected geometry closest to the given coordinat, and insert
            //each point in the datatable.
            bool exactPointFound = false;
            indexClosest = 0;

            for (int i = 0; i < pc.PointCount; i++)
            {
                point = pc.get_Point(i);
                table.Rows.Add(point.X, point.Y, point.Z);

                //find the vertex with identical coordinates
                if (!exactPointFound)
                {
                    // Distance is the length of a line between the two points. For example, (5, 5)
                    // and (5, 5.0004) give 0.0004, under the tolerance, so that index is taken;
                    // later vertices still get rows but are no longer compared.
                    ESRI.ArcGIS.Geometry.ILine line = new ESRI.ArcGIS.Geometry.LineClass();
                    line.FromPoint = point;
                    line.ToPoint = nearestVertex;
                    if (line.Length < 0.001)
                    {
                        exactPointFound = true;
                        indexClosest = i;
                    }
                }
            }

            return table;
        }

        #endregion
    }
}
