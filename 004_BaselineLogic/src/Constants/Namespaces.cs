// Namespaces imported by the code that hold nothing it uses.
namespace Baseline.Logic.Constants.Logging { }
namespace Baseline.Logic.Classes { }
