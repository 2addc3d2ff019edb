// Stand-in for the Unity engine: Camera, AudioSource and the plain assets (AudioClip, Sprite, TextAsset).
namespace UnityEngine
{
    public enum CameraClearFlags { SolidColor, Depth }

    public class Camera : MonoBehaviour
    {
        public CameraClearFlags clearFlags;

        /// The first enabled Camera on an active object of the scene.
        public static Camera main => Host.scene.Find(g => g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled)?.GetComponent<Camera>();

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    /// No sound: it keeps its clip and whether it plays.
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }
}
