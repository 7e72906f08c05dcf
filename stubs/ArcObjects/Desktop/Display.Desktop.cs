// Stand-in for ArcObjects ESRI.ArcGIS.Display, the rubber-band rectangle the coordinates tool drags on the map:
// Start at a point, MoveTo follows the mouse, Stop gives the envelope of the two corners.
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public partial interface INewEnvelopeFeedback2
    {
        void Start(IPoint point);
        void MoveTo(IPoint point);
        IEnvelope Stop();
    }

    public partial class NewEnvelopeFeedbackClass
    {
        private IPoint _start;
        private IPoint _current;

        public void Start(IPoint point)
        {
            _start = point;
            _current = point;
        }

        public void MoveTo(IPoint point)
        {
            _current = point;
        }

        public IEnvelope Stop()
        {
            if (_start == null)
                return null;
            IEnvelope envelope = new EnvelopeClass();
            envelope.XMin = System.Math.Min(_start.X, _current.X);
            envelope.XMax = System.Math.Max(_start.X, _current.X);
            envelope.YMin = System.Math.Min(_start.Y, _current.Y);
            envelope.YMax = System.Math.Max(_start.Y, _current.Y);
            _start = null;
            return envelope;
        }
    }
}
