// Part of the plain stand-in for the Unity engine (UnityEngine), used because Unity cannot run here.
// Built-in components that render, play or simulate. They keep the plain state the scripts set and
// read; nothing is drawn or heard. Rigidbody turns by its angularVelocity each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        bool m_Instanced;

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
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_Positions.Count) positionCount = index + 1;
            m_Positions[index] = position;
        }
    }

    // Integer parameters are stored; Play changes nothing.
    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();

        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => m_Params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void Play(string stateName) { }
        public void Play(int stateNameHash) { }
    }

    // Nothing starts it (it does not play on its own), so it is never alive.
    public sealed class ParticleSystem : Component
    {
        public void Stop() { }
        public bool IsAlive(bool withChildren) => false;
    }

    public sealed class LensFlare : Behaviour { }

    public sealed class Projector : Behaviour { }

    // isPlaying holds from Play until the clip's length has passed (for good when looping), and
    // while a one-shot clip plays.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public bool playOnAwake = true;
        public float volume = 1f, spatialBlend, maxDistance = 500f;
        bool m_Playing;
        double m_Start, m_OneShotEnd = -1;

        public bool isPlaying =>
            (m_Playing && !(clip is null) && (loop || Time.s_Time < m_Start + clip.length)) || Time.s_Time < m_OneShotEnd;
        public void Play()
        {
            m_Playing = true;
            m_Start = Time.s_Time;
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!(clip is null)) m_OneShotEnd = Math.Max(m_OneShotEnd, Time.s_Time + clip.length);
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f;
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
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 angularVelocity, centerOfMass;
        public bool useGravity = true, freezeRotation;

        // One physics step: the world rotation turns by angularVelocity (radians per second).
        internal void Step(float dt)
        {
            if (freezeRotation || angularVelocity.sqrMagnitude == 0f) return;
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
