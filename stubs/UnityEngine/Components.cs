// Stand-in for the engine's built-in components and assets (Camera, Rigidbody, Animation, Animator,
// AudioSource, renderers, colliders, particles, textures): they hold their state and nothing is drawn,
// played or simulated.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1;

        /// <summary>Orthographic projection: the camera's position is the screen centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            // Always projects orthographically, whatever the camera's projection setting, whereas
            // Unity projects with the camera's actual projection.
            float pixelsPerUnit = Screen.height / (2f * orthographicSize);
            return new Vector3(Screen.width / 2f + local.x * pixelsPerUnit, Screen.height / 2f + local.y * pixelsPerUnit, local.z);
        }
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>A velocity change is added as it is; other modes act over one fixed step on a unit mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Mass is not modelled, so a force or impulse acts as it would on a 1 kg body, whereas
            // Unity divides both by the body's mass.
            velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; private set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class AnimationClip : Object
    {
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        private string playing;

        public bool isPlaying { get { return playing != null; } }

        public bool IsPlaying(string name) { return playing == name; }

        public bool Play()
        {
            playing = clip != null ? clip.name : "";
            return true;
        }

        public bool Play(string animation)
        {
            // Any name counts as playing and true is returned, whereas Unity returns false when
            // the Animation has no clip by that name.
            playing = animation;
            return true;
        }

        public void Stop() { playing = null; }
        public void Rewind() { }
        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        public void Play(string stateName) { }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { isPaused = isPlaying; isPlaying = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width;
        public int height;
    }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();

        public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName)
        {
            Texture texture;
            return textures.TryGetValue(propertyName, out texture) ? texture : null;
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }
}
