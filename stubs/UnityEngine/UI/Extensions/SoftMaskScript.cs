// Stand-in for UnityEngine.UI.Extensions' SoftMaskScript: holds the alpha mask texture it is given.
namespace UnityEngine.UI.Extensions
{
    public class SoftMaskScript : MonoBehaviour
    {
        public Texture AlphaMask;
    }
}
