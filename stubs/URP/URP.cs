// Stand-in for the Universal Render Pipeline's camera data and post-processing volumes: data holders.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : Object { }
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
        public VolumeProfile profile;
        public VolumeProfile sharedProfile { get => profile; set => profile = value; }
        public bool isGlobal = true;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public List<Camera> cameraStack { get; } = new List<Camera>();
        public CameraRenderType renderType { get; set; }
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

namespace UnityEngine.U2D { public class SpriteAtlas : Object { public Sprite GetSprite(string name) => new Sprite { name = name }; } }
namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
