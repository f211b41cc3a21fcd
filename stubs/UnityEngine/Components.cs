// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Built-in components that render, play or simulate. They keep the plain state the scripts set and
// read; nothing is drawn or heard. Rigidbody turns by its angularVelocity each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool m_Instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; m_Instanced = false; } }
        // The first read makes this renderer's own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Material = m_Material is null ? new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" }
                        : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public int positionCount
        {
            get => m_Positions.Count;
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_Positions.Count) positionCount = index + 1;
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    // Parameters are stored; Play remembers the state asked for in lastPlayedState (stand-in extra).
    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public string lastPlayedState { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name) h = (h ^ c) * 16777619;
                return h;
            }
        }
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => m_Params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => m_Params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetTrigger(string name) => m_Params[name] = true;
        public void ResetTrigger(string name) => m_Params[name] = false;
        public void Play(string stateName) => lastPlayedState = stateName;
        public void Play(string stateName, int layer) => Play(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
        public void Play(int stateNameHash) => lastPlayedState = stateNameHash.ToString();
        public void Play(int stateNameHash, int layer) => Play(stateNameHash);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(stateNameHash);
    }

    // Alive exactly while playing (Play ... Stop); it does not play on its own.
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying => m_Playing;
        public bool isStopped => !m_Playing;
        public void Play() => m_Playing = true;
        public void Play(bool withChildren) => m_Playing = true;
        public void Stop() => m_Playing = false;
        public void Stop(bool withChildren) => m_Playing = false;
        public bool IsAlive() => m_Playing;
        public bool IsAlive(bool withChildren) => m_Playing;
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness = 1f;
        public Color color = Color.white;
    }

    public sealed class Projector : Behaviour
    {
        public Material material;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    // isPlaying holds from Play until Stop, or until the clip's length has passed when not looping.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public bool playOnAwake = true;
        public float volume = 1f, pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        bool m_Playing;
        double m_Start, m_OneShotEnd = -1;

        public bool isPlaying =>
            (m_Playing && !(clip is null) && (loop || Time.s_Time < m_Start + clip.length)) || Time.s_Time < m_OneShotEnd;
        public void Play()
        {
            m_Playing = true;
            m_Start = Time.s_Time;
        }
        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = -1;
        }
        public void Pause() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!(clip is null)) m_OneShotEnd = Math.Max(m_OneShotEnd, Time.s_Time + clip.length);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.objects.ToArray())
                    if (!go.destroyed && go.activeInHierarchy && go.CompareTag("MainCamera"))
                        foreach (var c in go.GetComponents<Camera>())
                            if (c.enabled) return c;
                return null;
            }
        }

        // Pixels from the bottom left of Screen; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = Screen.height * 0.5f;
            float scale = orthographic ? half / orthographicSize
                : p.z == 0 ? 0 : half / (Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z);
            return new Vector3(Screen.width * 0.5f + p.x * scale, half + p.y * scale, p.z);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public bool useGravity = true, isKinematic, freezeRotation;
        public float mass = 1f, drag, angularDrag = 0.05f;

        // One physics step: the world rotation turns by angularVelocity (radians per second).
        internal void Step(float dt)
        {
            if (isKinematic || freezeRotation || angularVelocity.sqrMagnitude == 0f) return;
            float degrees = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity) * transform.rotation;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    // A simple consistent mapping: screen pixels are canvas world units (a screen-space canvas at
    // (width/2, height/2) with scale 1 maps as Unity's does); the camera only projects world points.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
