/*
 * Builds scene contents in code. Obj creates each GameObject with a RectTransform and parents it
 * without keeping its world position, and the other helpers add the components a UI control needs,
 * placing label and placeholder children at fixed child indexes that scene builders index into.
 * Set and Get reach private and inherited fields by reflection. Wire fills a component's empty
 * serialized references by matching field names to object names: it searches the component's
 * descendants, then an optional scope, then every root object. Wire only fills what it can find
 * when it is called, so it has to run after the objects it links have been built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What a scene builder uses to create what a Unity scene file holds: objects, components, serialized fields,
    /// prefab templates and the clicks the Inspector wires.
    /// </summary>
    public static class B
    {
        /// <summary>
        /// Instance fields of any visibility. Callers add DeclaredOnly and walk base types
        /// themselves, because a lookup on a derived type does not return private fields declared
        /// on its base classes.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static GameObject Obj(string _name, Transform _parent = null, bool _active = true)
        {
            GameObject go = new GameObject(_name);
            // Every object gets a RectTransform, so its transform is a RectTransform from then on
            // and it can sit under a UI canvas.
            go.AddComponent<RectTransform>();
            if (_parent != null)
                go.transform.SetParent(_parent, false);
            // Activation is applied after parenting. An object made inactive here stays inactive
            // even under an active parent.
            go.SetActive(_active);
            return go;
        }

        public static T Add<T>(string _name, Transform _parent = null, bool _active = true) where T : Component
        {
            return Obj(_name, _parent, _active).AddComponent<T>();
        }

        public static Text Text(string _name, Transform _parent, string _text = "")
        {
            Text txt = Add<Text>(_name, _parent);
            txt.text = _text;
            return txt;
        }

        public static Image Image(string _name, Transform _parent, bool _active = true)
        {
            Image img = Add<Image>(_name, _parent, _active);
            // The sprite's texture is named after the object, so each image can be told apart.
            img.sprite = Sprite(_name);
            return img;
        }

        /// <summary>
        /// A button with an Image and its label Text as child 0.
        /// </summary>
        public static Button Button(string _name, Transform _parent, string _label = "", bool _active = true)
        {
            GameObject go = Obj(_name, _parent, _active);
            go.AddComponent<Image>();
            Button btn = go.AddComponent<UnityEngine.UI.Button>();
            // The label is the first child added, so callers reach it with GetChild(0).
            Text("Text", go.transform, _label);
            return btn;
        }

        /// <summary>
        /// A button wired as the Inspector does: a click calls _method on _target.
        /// </summary>
        public static Button Button(string _name, Transform _parent, UnityEngine.Object _target, string _method, params object[] _args)
        {
            Button btn = Button(_name, _parent);
            btn.onClick.AddPersistentListener(_target, _method, _args);
            return btn;
        }

        /// <summary>
        /// An input field with its placeholder Text as child 0 and its text component as child 1.
        /// </summary>
        public static InputField Input(string _name, Transform _parent)
        {
            GameObject go = Obj(_name, _parent);
            go.AddComponent<Image>();
            InputField input = go.AddComponent<InputField>();
            // Placeholder is created before Text, which fixes child indexes 0 and 1. Only Text is
            // assigned to the field, as textComponent.
            Text("Placeholder", go.transform);
            input.textComponent = Text("Text", go.transform);
            return input;
        }

        public static Toggle Toggle(string _name, Transform _parent, bool _isOn = false, ToggleGroup _group = null)
        {
            GameObject go = Obj(_name, _parent);
            Toggle tg = go.AddComponent<UnityEngine.UI.Toggle>();
            // Background becomes child 0 and Label child 1. HomeScene.Tab relies on this order
            // when it sets the label through GetChild(1).
            Image("Background", go.transform);
            Text("Label", go.transform);
            tg.isOn = _isOn;
            tg.group = _group;
            return tg;
        }

        public static Slider Slider(string _name, Transform _parent, float _min = 0, float _max = 1)
        {
            Slider sl = Add<Slider>(_name, _parent);
            sl.minValue = _min;
            sl.maxValue = _max;
            return sl;
        }

        public static Sprite Sprite(string _name)
        {
            // A 1x1 texture named _name, using the full texture rect and a centred pivot.
            return UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = _name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        }

        public static Sprite[] Sprites(string _prefix, int _count)
        {
            Sprite[] sprs = new Sprite[_count];
            for (int i = 0; i < _count; i++)
                sprs[i] = Sprite(_prefix + i);
            return sprs;
        }

        /// <summary>
        /// The inactive holder under which a scene keeps its prefab templates.
        /// </summary>
        public static Transform Prefabs()
        {
            // An existing root named Prefabs is reused, so all of a scene's templates share one
            // holder. The first root with that name wins.
            foreach (GameObject root in EngineLoop.RootObjects)
                if (root.name == "Prefabs")
                    return root.transform;
            // The holder is created inactive at root level. Templates under it stay hidden, and
            // Screen and Commands.Find skip them, but Wire's search still reaches them because it
            // ignores activity.
            return Obj("Prefabs", null, false).transform;
        }

        /// <summary>
        /// Sets a serialized field (private ones too, those of base classes too).
        /// </summary>
        public static void Set(object _target, string _field, object _value)
        {
            // The lookup includes base classes. An unknown name throws an ArgumentException rather
            // than leaving the field silently unset.
            FieldInfo f = Field(_target.GetType(), _field);
            if (f == null)
                throw new ArgumentException(_target.GetType().Name + " has no field " + _field);
            f.SetValue(_target, _value);
        }

        public static object Get(object _target, string _field)
        {
            // An unknown name makes Field return null, so this call throws instead of returning a
            // value.
            return Field(_target.GetType(), _field).GetValue(_target);
        }

        private static FieldInfo Field(Type _type, string _name)
        {
            // Walks from the runtime type up to object. The most derived declaration wins, so a
            // field hidden by a subclass resolves to the subclass's own field.
            for (Type t = _type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_name, Fields | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Fills every empty serialized reference of the component with the object named after the field: first
        /// among the component's descendants, then under _scope, then anywhere in the scene.
        /// </summary>
        public static T Wire<T>(T _component, Transform _scope = null) where T : Component
        {
            // The walk stops before MonoBehaviour, so only fields from the component's own class
            // chain are considered.
            for (Type t = _component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    // Only fields Unity would serialize are kept: public or marked SerializeField,
                    // not static and not readonly.
                    if (f.IsStatic || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        continue;
                    // Only Unity object references are filled. Sprite fields are skipped and must
                    // be given with Set.
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Sprite))
                        continue;
                    // The cast makes Unity's null comparison apply, so a destroyed object counts
                    // as empty. References that already hold an object, whether from Set or an
                    // earlier Wire, are never overwritten.
                    if ((UnityEngine.Object)f.GetValue(_component) != null)
                        continue;
                    // Descendants are searched first, so a popup's own txtTitle wins over a
                    // namesake elsewhere. In the scene-wide pass, the first root in RootObjects
                    // order that holds a match wins.
                    UnityEngine.Object found = Find(_component.transform, f.Name, f.FieldType);
                    if (found == null && _scope != null)
                        found = Find(_scope, f.Name, f.FieldType);
                    if (found == null)
                        foreach (GameObject root in EngineLoop.RootObjects)
                            if ((found = Find(root.transform, f.Name, f.FieldType)) != null)
                                break;
                    // A field with no match anywhere stays null, and no error is raised.
                    if (found != null)
                        f.SetValue(_component, found);
                }
            }
            return _component;
        }

        private static UnityEngine.Object Find(Transform _root, string _name, Type _type)
        {
            // The search is depth-first, visiting a parent before its children. It returns the
            // first object in child order whose name matches and that carries the field's type, or
            // any object when the field is a GameObject. A name match that lacks the component
            // keeps the search going below it.
            if (_root.name == _name)
            {
                if (_type == typeof(GameObject))
                    return _root.gameObject;
                Component c = _root.GetComponent(_type);
                if (c != null)
                    return c;
            }
            for (int i = 0; i < _root.childCount; i++)
            {
                UnityEngine.Object found = Find(_root.GetChild(i), _name, _type);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
