// Stand-in for the Universal Render Pipeline's camera data and post-processing volumes: data holders.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : Object { }
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public List<Camera> cameraStack { get; } = new List<Camera>();
    }
    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            return data != null ? data : camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
        }
    }
}

// only the namespace is imported by the game
namespace UnityEngine.U2D { internal static class Namespace { } }
namespace UnityEngine.Serialization
{
    // only the namespace is imported by the game
    internal static class Namespace { }
}
