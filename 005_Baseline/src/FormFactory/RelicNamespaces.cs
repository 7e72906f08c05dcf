// Namespaces that some files of this part still name in `using` lines from the time when the core,
// the utilities and the dialog library had namespaces of their own. Their types now all sit in
// namespace Baseline; these empty declarations let those lines stand.
namespace Baseline.Core { }
namespace Baseline.Util { }
namespace Baseline.FormFactory { }
namespace Baseline.FormFactory.DAO { }
namespace Baseline.FormFactory.Translator { }
namespace Baseline.FormFactory.Interface { }
namespace Utils { }
