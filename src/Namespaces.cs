// Namespaces of the module that some of its files import; nothing of them is called.
namespace Welririx.CDR.BusinessLicense.UI.Web.Controls { internal class NamespaceMarker { } }
namespace Welririx.CDR.BusinessLicense.Helper { internal class NamespaceMarker { } }
