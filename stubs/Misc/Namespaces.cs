// Stand-ins for namespaces the scripts import but use nothing from (Ricimi, Behavior Designer, Google Play Games BasicApi).
namespace Ricimi { internal class RicimiNamespace { } }
namespace BehaviorDesigner.Runtime.Tasks.Unity.ThirdPersonController { internal class ThirdPersonControllerNamespace { } }
namespace GooglePlayGames.BasicApi { internal class BasicApiNamespace { } }
