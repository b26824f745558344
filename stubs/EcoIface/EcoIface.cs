// Stands in for EcoIface, the interface to the economics engine (a whole engine, not rebuilt). The parts
// only name its namespaces in `using` lines and call none of its members, so each namespace holds one
// empty marker type and nothing else; the program reaches the engine through PRIVARA.PHD.EcoEngine.CmdProc.
namespace EcoIface
{
    internal static class NamespaceMarker { }
}

namespace EcoIface.DeclineModel
{
    internal static class NamespaceMarker { }
}

namespace EcoIface.ECaseList
{
    internal static class NamespaceMarker { }
}

namespace EcoIface.EcoGlobalVariables
{
    internal static class NamespaceMarker { }
}
