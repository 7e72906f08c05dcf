namespace Baseline.Logic.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class BaselineUI {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Baseline.Logic.Properties.BaselineUI", typeof(BaselineUI).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Error3dLayersNotFound {
            get {
                return ResourceManager.GetString("Error3dLayersNotFound", Culture);
            }
        }

        internal static string MapNotFound {
            get {
                return ResourceManager.GetString("MapNotFound", Culture);
            }
        }
    }
}
