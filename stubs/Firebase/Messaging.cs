// Stand-in for the namespaces of the push messaging SDK, of the engine's player loop (two) and of the
// tween library's core: the game imports them and uses nothing from them. A namespace with no type does not reach other
// assemblies, so each holds an internal marker.
namespace Firebase.Messaging { internal static class Marker { } }

namespace UnityEngine.PlayerLoop { internal static class Marker { } }

namespace UnityEngine.Experimental.PlayerLoop { internal static class Marker { } }

namespace DG.Tweening.Core { internal static class Marker { } }
