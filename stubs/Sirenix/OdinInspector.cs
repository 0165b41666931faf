// Stand-in for Sirenix Odin Inspector: the inspector attributes the scripts use (metadata only), the Odin-serialized base classes and ValueDropdownList.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Odin also defines Medium and Gigantic, and gives each size a button height in pixels as its
    /// value; here only Small and Large exist, as 0 and 1.
    /// </summary>
    public enum ButtonSizes { Small, Large }
    /// <summary>
    /// Odin also offers OneLine, Foldout and ExpandedFoldout as display modes; this stub keeps only
    /// CollapsedFoldout.
    /// </summary>
    public enum DictionaryDisplayOptions { CollapsedFoldout }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName, Title; public float Order;
        public FoldoutGroupAttribute(string groupName, float order = 0) { GroupName = groupName; Order = order; }
        public FoldoutGroupAttribute(string groupName, string title, float order) { GroupName = groupName; Title = title; Order = order; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TabGroupAttribute : Attribute
    {
        public string Tab; public float Order;
        public TabGroupAttribute(string tab) { Tab = tab; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class BoxGroupAttribute : Attribute
    {
        public string GroupName;
        public BoxGroupAttribute(string groupName) { GroupName = groupName; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        public string Condition; public bool Value;
        public ShowIfAttribute(string condition, bool value = true) { Condition = condition; Value = value; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public string Condition; public bool Value;
        public HideIfAttribute(string condition, bool value = true) { Condition = condition; Value = value; }
    }

    public class LabelTextAttribute : Attribute
    {
        public string Text;
        public LabelTextAttribute(string text) { Text = text; }
    }

    public class TitleAttribute : Attribute
    {
        public string Title;
        public TitleAttribute(string title) { Title = title; }
    }

    public class ButtonAttribute : Attribute
    {
        public string Name; public ButtonSizes Size;
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { Name = name; }
        public ButtonAttribute(string name, ButtonSizes size) { Name = name; Size = size; }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public string MethodName; public bool IncludeChildren;
        public OnValueChangedAttribute(string methodName, bool includeChildren = false) { MethodName = methodName; IncludeChildren = includeChildren; }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public float MinValue, MaxValue; public bool ShowFields;
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { MinValue = minValue; MaxValue = maxValue; ShowFields = showFields; }
    }

    public class GUIColorAttribute : Attribute
    {
        public float R, G, B, A;
        public GUIColorAttribute(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
    }

    public class PropertyOrderAttribute : Attribute
    {
        public float Order;
        public PropertyOrderAttribute(float order) { Order = order; }
    }

    public class ListDrawerSettingsAttribute : Attribute
    {
        public int NumberOfItemsPerPage { get; set; }
        public bool ShowPaging { get; set; }
        public bool Expanded { get; set; }
        public bool DraggableItems { get; set; }
        public string OnBeginListElementGUI { get; set; }
    }

    public class DictionaryDrawerSettingsAttribute : Attribute
    {
        public DictionaryDisplayOptions DisplayMode { get; set; }
    }

    public class HideLabelAttribute : Attribute { }
    public class ReadOnlyAttribute : Attribute { }
    public class ShowInInspectorAttribute : Attribute { }
    public class ToggleLeftAttribute : Attribute { }

    // MonoBehaviour / ScriptableObject whose dictionaries and other non-Unity fields Odin serializes;
    // here the engine stand-in's serializer handles them, so these add nothing.
    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject { }

    public struct ValueDropdownItem<T>
    {
        public string Text; public T Value;
        public ValueDropdownItem(string text, T value) { Text = text; Value = value; }
    }

    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value) { Add(new ValueDropdownItem<T>(text, value)); }
    }
}
