/*
 * Shows a text string as a fixed overlay on a map view. The constructor wraps the text in a small
 * black label, Content reads and rewrites that label's text, and Control hands the same label to
 * the map view. The overlay cannot be moved or resized, and its position and starting ratios are
 * plain settable values.
 */
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Baseline.Controls.Controls
{
    public class ActiveVariantControl : IMapViewOverlayControl
    {
        private Label Label { get; set; }
        public ActiveVariantControl(string content)
        {
            // The background is white at alpha 125 of 255, about half opaque, so the map under the
            // label stays partly visible.
            var label = new Label()
            {
                Content = content,
                Foreground = Brushes.Black,
                FontSize = 11,
                Background = new SolidColorBrush(Color.FromArgb(125, 255, 255, 255))
            };

            Label = label;
        }

        #region IMapViewOverlayControl

        public string Content { get => (string)Label.Content; set => Label.Content = value; }
        public FrameworkElement Control => Label;

        public bool CanMove => false;
        public bool CanResizeHorizontally => false;
        public bool CanResizeVertically => false;

        #endregion IMapViewOverlayControl
        public OverlayControlRelativePosition RelativePosition { get; set; }
        public double InitialXRatio { get; set; }
        public double InitialYRatio { get; set; }
    }
}
