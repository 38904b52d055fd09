// Stand-in for the DevExpress WPF controls: namespaces that ValreVio imports but uses nothing from.
// Each holds one empty type only so that its using directive compiles.

namespace DevExpress.Xpf.Core.Native { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.Mvvm.Native { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.Xpf.DocumentViewer { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.Xpf.DocumentViewer.Themes { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.XtraPdf.Native { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.Docs { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
namespace DevExpress.Office { /// <summary>Empty: nothing of this namespace is used.</summary>
    public static class NamespaceAnchor { } }
