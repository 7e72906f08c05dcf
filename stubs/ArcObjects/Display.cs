// Stand-in for ArcObjects namespace ESRI.ArcGIS.Display: only the types and members the project's code calls.
// Nothing is drawn here: symbols are plain property holders and the screen display draws nothing.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public enum esriScreenCache { esriNoScreenCache = -2, esriAllScreenCaches = -1 }
    public enum esriRasterOpCode { esriROPCopyPen = 13, esriROPNotXOrPen = 10 }
    public enum esriSimpleMarkerStyle { esriSMSCircle = 0, esriSMSSquare = 1, esriSMSCross = 2, esriSMSX = 3, esriSMSDiamond = 4 }

    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public partial interface IColor { }

    public partial interface IRgbColor : IColor
    {
        int Red { get; set; }
        int Green { get; set; }
        int Blue { get; set; }
    }

    public partial interface RgbColor : IRgbColor { }

    public partial class RgbColorClass : RgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }

    public partial interface ISymbol
    {
        esriRasterOpCode ROP2 { get; set; }
    }

    public partial class SimpleMarkerSymbolClass : ISymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public esriSimpleMarkerStyle Style { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
        public double OutlineSize { get; set; }
    }

    public partial class SimpleLineSymbolClass : ISymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public IColor Color { get; set; }
        public double Width { get; set; }
    }

    public partial class CharacterMarkerSymbolClass : ISymbol
    {
        public esriRasterOpCode ROP2 { get; set; }
        public stdole.IFontDisp Font { get; set; }
        public int CharacterIndex { get; set; }
        public IColor Color { get; set; }
        public double Size { get; set; }
    }

    public partial interface IDisplayTransformation
    {
        tagRECT DeviceFrame { get; }
        IEnvelope VisibleBounds { get; }
        IPoint ToMapPoint(int x, int y);
    }

    public partial interface IScreenDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        void StartDrawing(int hDC, short cacheID);
        void SetSymbol(ISymbol symbol);
        void DrawPoint(IGeometry geometry);
        void DrawPolyline(IGeometry geometry);
        void FinishDrawing();
    }

    /// <summary>A screen of 1000 x 1000 pixels showing the visible bounds; drawing does nothing.</summary>
    public partial class ScreenDisplayImpl : IScreenDisplay, IDisplayTransformation
    {
        public ScreenDisplayImpl() { VisibleBounds = new EnvelopeClass { XMin = 0, YMin = 0, XMax = 1000, YMax = 1000 }; }
        public IDisplayTransformation DisplayTransformation { get { return this; } }
        public tagRECT DeviceFrame { get { return new tagRECT { left = 0, top = 0, right = 1000, bottom = 1000 }; } }
        public IEnvelope VisibleBounds { get; set; }
        public IPoint ToMapPoint(int x, int y)
        {
            // Pixels map linearly onto the visible bounds of a fixed 1000 by 1000 frame, with y
            // counted downward: with bounds 0 to 1000, pixel (250, 100) gives map point (250,
            // 900). ArcObjects uses the window's real device frame instead.
            return new PointClass { X = VisibleBounds.XMin + x * VisibleBounds.Width / 1000.0, Y = VisibleBounds.YMax - y * VisibleBounds.Height / 1000.0 };
        }
        public void StartDrawing(int hDC, short cacheID) { }
        public void SetSymbol(ISymbol symbol) { }
        public void DrawPoint(IGeometry geometry) { }
        public void DrawPolyline(IGeometry geometry) { }
        public void FinishDrawing() { }
    }

    public partial interface INewEnvelopeFeedback2
    {
        IScreenDisplay Display { get; set; }
    }

    public partial class NewEnvelopeFeedbackClass : INewEnvelopeFeedback2
    {
        public IScreenDisplay Display { get; set; }
    }

    public partial interface INumberFormat
    {
        string ValueToString(double value);
    }
}
