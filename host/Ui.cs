// Small helpers the scene builders share: objects, UI pieces, placeholders, and the lists `screen` reads.
using System;
using System.Collections.Generic;
using Services;
using Services.Sounds;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

static class Ui
{
    /// <summary>Every root object the host made (in creation order), and every popup it registered.</summary>
    public static readonly List<GameObject> Roots = new List<GameObject>();
    public static readonly List<GameObject> Popups = new List<GameObject>();

    public static readonly Font Font = new Font("Placeholder Font");

    public static GameObject Obj(string name, Transform parent = null, bool active = true, string tag = null)
    {
        return Place(new GameObject(name), parent, active, tag);
    }

    public static GameObject UiObj(string name, Transform parent, bool active = true)
    {
        return Place(new GameObject(name, typeof(RectTransform)), parent, active, null);
    }

    static GameObject Place(GameObject go, Transform parent, bool active, string tag)
    {
        if (parent != null) go.transform.SetParent(parent, false);
        else Roots.Add(go);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    public static GameObject At(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>An inactive object holding prefab templates: nothing under it wakes up.</summary>
    public static Transform Holder() => Obj("Prefabs", null, false).transform;

    public static GameObject Popup(string name, Transform parent)
    {
        var go = UiObj(name, parent, false);
        Popups.Add(go);
        return go;
    }

    /// <summary>The dimmed, inactive background behind popups; a tap on it runs <paramref name="onTap"/>.</summary>
    public static GameObject Backdrop(string name, Transform parent, Action onTap)
    {
        var go = UiObj(name, parent, false);
        go.AddComponent<Image>().color = new Color(0, 0, 0, 0.6f);
        On(go.AddComponent<Button>(), onTap);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "", string key = null)
    {
        var t = UiObj(name, parent).AddComponent<Text>();
        t.font = Font;
        t.fontSize = 40;
        t.color = Color.white;
        t.text = text;
        if (key != null) t.gameObject.AddComponent<LocalizationItem>().Key = key;
        return t;
    }

    public static Image Img(string name, Transform parent, bool active = true)
    {
        var image = UiObj(name, parent, active).AddComponent<Image>();
        image.color = Color.white;
        return image;
    }

    /// <summary>A button with its click sound (AudioExecutor) and the given listeners, in that order.</summary>
    public static Button Btn(string name, Transform parent, params Action[] onClick)
    {
        var b = Img(name, parent).gameObject.AddComponent<Button>();
        var sound = b.gameObject.AddComponent<AudioExecutor>();
        On(b, sound.OnButtonClick);
        foreach (var a in onClick) On(b, a);
        return b;
    }

    /// <summary>A listener as the scene wires it in the editor: persistent, it survives RemoveAllListeners.</summary>
    public static void On(Button b, Action a) => UnityEventTools.AddPersistentListener(b.onClick, () => a());

    /// <summary>A button with a localized caption under it.</summary>
    public static Button Btn(string name, Transform parent, string key, params Action[] onClick)
    {
        var b = Btn(name, parent, onClick);
        Label(name + "Label", b.transform, "", key);
        return b;
    }

    public static Toggle Tgl(string name, Transform parent, string key = null)
    {
        var t = Img(name, parent).gameObject.AddComponent<Toggle>();
        if (key != null) Label(name + "Label", t.transform, "", key);
        return t;
    }

    public static ParticleSystem Particles(string name, Transform parent, bool active = true)
    {
        return Obj(name, parent, active).AddComponent<ParticleSystem>();
    }

    public static Sprite Spr(int width, int height)
    {
        return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>A box collider of the given size whose bottom sits on the object's origin.</summary>
    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }
}
