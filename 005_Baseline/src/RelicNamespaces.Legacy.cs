// Namespaces that the older commands and dialogs still name in `using` lines (the user-interface assembly's and the
// progress window's namespaces of their time). Their types now sit in namespace Baseline and namespace Progressor;
// these empty declarations let those lines stand.
namespace Baseline.UI { }
namespace Baseline.Forms.Progressor { }
