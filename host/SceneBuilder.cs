using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Small helpers to make the objects a scene would hold. Fill and Nest work by reflection:
    /// they give a component's empty widget or object fields a child object to point at, as
    /// a scene's author would have dragged one in.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>Components that exist once in the scene; a field of that type points at it.</summary>
        public static readonly Dictionary<Type, Component> Shared = new Dictionary<Type, Component>();

        public static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static Component Child(Transform parent, string name, Type type)
        {
            GameObject go = Child(parent, name);
            if (typeof(Gui.GuiButton).IsAssignableFrom(type) || type == typeof(UIButton))
            {
                go.AddComponent<UISprite>().spriteName = "ButtonB";
                go.AddComponent<UIButton>();
                Child(go.transform, "Label", typeof(UILabel));
                Child(go.transform, "Icon").AddComponent<UISprite>();
            }
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            if (component is UILabel)
            {
                go.AddComponent<UILocalize>();
            }
            if (component is UISprite sprite && string.IsNullOrEmpty(sprite.spriteName))
            {
                sprite.spriteName = name;
            }
            if (component is Gui.AbstractGuiPanel panel)
            {
                panel._uiPanel = go.GetComponent<UIPanel>() ?? go.AddComponent<UIPanel>();
            }
            return component;
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            return (T)Child(parent, name, typeof(T));
        }

        /// <summary>Fills every game script under root, after the scene's own values are set.</summary>
        public static void FillAll(GameObject root)
        {
            foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (component.GetType().Assembly == typeof(Core.Game).Assembly)
                {
                    Fill(component);
                }
            }
        }

        /// <summary>A button named after the handler it calls, with a label that shows the handler's localisation key.</summary>
        public static UIButton Button(Transform parent, MonoBehaviour target, string handler)
        {
            UIButton button = (UIButton)Child(parent, handler, typeof(UIButton));
            button.onClick.Add(new EventDelegate(target, handler));
            UILabel label = button.GetComponentInChildren<UILabel>(true);
            label.GetComponent<UILocalize>().key = handler;
            return button;
        }

        /// <summary>Renames a button; its label then shows the localisation of key (none where the code writes the label itself).</summary>
        public static UIButton Named(UIButton button, string name, string key = "")
        {
            button.name = name;
            button.GetComponentInChildren<UILocalize>(true).key = key;
            return button;
        }

        /// <summary>A trigger on go that calls target's press handler while go is held and its release handler when it is let go.</summary>
        public static void Trigger(GameObject go, MonoBehaviour target, string press, string release)
        {
            UIEventTrigger trigger = go.AddComponent<UIEventTrigger>();
            trigger.onPress.Add(new EventDelegate(target, press));
            trigger.onRelease.Add(new EventDelegate(target, release));
        }

        public static void Buttons(Transform parent, MonoBehaviour target, params string[] handlers)
        {
            foreach (string handler in handlers)
            {
                Button(parent, target, handler);
            }
        }

        /// <summary>Points each empty object or widget field of the component at a new child (or the shared one of its type).</summary>
        public static void Fill(Component component, int depth = 0)
        {
            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    object value = field.GetValue(component);
                    if (value is UnityEngine.Object unityObject ? unityObject : value != null)
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(component, Child(component.transform, field.Name));
                    }
                    else if (fieldType == typeof(Transform))
                    {
                        field.SetValue(component, Child(component.transform, field.Name).transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        if (Shared.TryGetValue(fieldType, out Component shared))
                        {
                            field.SetValue(component, shared);
                        }
                        else if (depth < 3)
                        {
                            Component child = Child(component.transform, field.Name, fieldType);
                            field.SetValue(component, child);
                            Fill(child, depth + 1);
                        }
                    }
                    else if (fieldType.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                    else if (fieldType == typeof(EventDelegate))
                    {
                        field.SetValue(component, new EventDelegate());
                    }
                    else if (fieldType == typeof(AnimationCurve))
                    {
                        field.SetValue(component, AnimationCurve.Linear(0f, 0f, 1f, 1f));
                    }
                }
            }
        }

        /// <summary>Where a view has all the fields, puts the widgets named childFields under the object or widget named parentField, so showing the one shows the others.</summary>
        public static void Nest(Component component, string parentField, params string[] childFields)
        {
            FieldInfo parent = component.GetType().GetField(parentField);
            if (parent == null || Array.Exists(childFields, name => component.GetType().GetField(name) == null))
            {
                return;
            }
            Component widget = parent.FieldType == typeof(GameObject) ? null : Child(component.transform, parentField, parent.FieldType);
            GameObject holder = widget == null ? Child(component.transform, parentField) : widget.gameObject;
            parent.SetValue(component, widget == null ? (object)holder : widget);
            foreach (string name in childFields)
            {
                FieldInfo child = component.GetType().GetField(name);
                child.SetValue(component, Child(holder.transform, name, child.FieldType));
            }
        }

        public static T[] Children<T>(Transform parent, string name, int count) where T : Component
        {
            T[] result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = Child<T>(parent, name + i);
            }
            return result;
        }
    }
}
