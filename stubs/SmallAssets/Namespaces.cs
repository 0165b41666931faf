// Namespaces of small assets that the code imports but whose types it does not use (CnControls, MarchingBytes'
// EasyObjectPool, ProceduralWorlds' progress bar, Pixel Crushers' Dialogue System, UnityEngine.Internal):
// one internal type each so the imports compile.
namespace CnControls { internal static class CnControlsNamespace { } }
namespace MarchingBytes { internal static class MarchingBytesNamespace { } }
namespace ProceduralWorlds.UI.ProgressBar { internal static class ProgressBarNamespace { } }
namespace PixelCrushers.DialogueSystem.ArticyDraftIntegration { internal static class ArticyNamespace { } }
namespace PixelCrushers.DialogueSystem.Demo { internal static class DemoNamespace { } }
namespace UnityEngine.Internal { internal static class InternalNamespace { } }
