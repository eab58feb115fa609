// Stand-in for the namespaces of the engine's player loop and the push messaging SDK: the game
// imports them and uses nothing from them. A namespace with no type does not reach other
// assemblies, so each holds an internal marker.
namespace Firebase.Messaging { internal static class Marker { } }

namespace UnityEngine.PlayerLoop { internal static class Marker { } }

namespace UnityEngine.Experimental.PlayerLoop { internal static class Marker { } }

namespace DG.Tweening.Core { internal static class Marker { } }
