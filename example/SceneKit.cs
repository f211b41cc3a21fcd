// Helpers for the scene builders: paths of objects, UI parts, blank art and silent clips.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

static class SceneKit
{
    /// <summary>
    /// The objects along path under parent (a new root when parent is null), made where missing; returns
    /// the last. A new last object gets the given active state. UI objects (ui, or under a RectTransform)
    /// get RectTransforms.
    /// </summary>
    public static GameObject Obj(Transform parent, string path, bool active = true, bool ui = false)
    {
        GameObject go = null;
        bool made = false;
        foreach (string name in path.Split('/'))
        {
            Transform found = parent == null ? null : parent.Find(name);
            made = found == null;
            if (made)
            {
                go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                if (parent != null)
                    go.transform.SetParent(parent, false);
            }
            else
                go = found.gameObject;
            parent = go.transform;
        }
        if (made)
            go.SetActive(active);
        return go;
    }

    /// <summary>A root canvas: UI objects under it get RectTransforms.</summary>
    public static GameObject CanvasRoot(string name)
    {
        GameObject go = Obj(null, name, true, true);
        go.AddComponent<Canvas>();
        return go;
    }

    public static T Add<T>(this GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    public static T Add<T>(Transform parent, string path, bool active = true) where T : Component
    {
        return Obj(parent, path, active).Add<T>();
    }

    public static Text Label(Transform parent, string path, string text = "", bool active = true)
    {
        Text t = Add<Text>(parent, path, active);
        t.text = text;
        return t;
    }

    public static Image Img(Transform parent, string path, bool active = true)
    {
        Image img = Add<Image>(parent, path, active);
        img.sprite = BlankSprite;
        return img;
    }

    /// <summary>A button object (Image + Button + tap sound), with a caption when given.</summary>
    public static GameObject Btn(Transform parent, string path, string caption = null, bool active = true)
    {
        Image img = Img(parent, path, active);
        img.gameObject.Add<Button>();
        img.gameObject.Add<UITapSound>().tapSoundName = "Tap";
        if (caption != null)
            Label(img.transform, "Text", caption);
        return img.gameObject;
    }

    public static RectTransform RectObj(Transform parent, string path, bool active = true)
    {
        return (RectTransform)Obj(parent, path, active).transform;
    }

    public static ScrollRect Scroll(Transform parent, string path, out RectTransform content)
    {
        ScrollRect scroll = Add<ScrollRect>(parent, path);
        content = RectObj(scroll.transform, "Content");
        scroll.content = content;
        return scroll;
    }

    /// <summary>The blank art shared by one scene.</summary>
    static Texture2D BlankTexture;
    static Sprite BlankSprite;

    /// <summary>Starts a scene: new blank art.</summary>
    public static void Begin()
    {
        BlankTexture = new Texture2D(1, 1);
        BlankSprite = NewSprite("Blank");
    }

    public static Sprite NewSprite(string name)
    {
        Sprite s = Sprite.Create(BlankTexture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    /// <summary>A silent one-second clip.</summary>
    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    /// <summary>An AudioPlayer holding a clip for every game sound and the given names.</summary>
    public static AudioPlayer Audio(params string[] names)
    {
        var clips = new List<AudioClip>();
        foreach (string name in System.Enum.GetNames(typeof(XGlobal.GameSound)))
            clips.Add(Clip(name));
        foreach (string name in names)
            clips.Add(Clip(name));
        AudioPlayer player = Obj(null, "AudioPlayer").AddComponent<AudioPlayer>();
        player.clips = clips.ToArray();
        return player;
    }
}
