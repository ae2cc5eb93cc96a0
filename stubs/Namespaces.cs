// Stand-in for the Welririx platform: namespaces that the module imports but whose members it does not call.
namespace Welririx.UI { internal class NamespaceMarker { } }
namespace Welririx.Core.Business { internal class NamespaceMarker { } }
namespace Welririx.Core.SystemParameters { internal class NamespaceMarker { } }
namespace Welririx.Core.UserAccess { internal class NamespaceMarker { } }
namespace Welririx.Core.Navigation { internal class NamespaceMarker { } }
namespace Welririx.Core.EventDef { internal class NamespaceMarker { } }
namespace Welririx.Core.Search { internal class NamespaceMarker { } }
namespace Welririx.Core.ParameterEngine { internal class NamespaceMarker { } }
