// Stand-in for the NPBehave behaviour-tree library's node-editor attributes (no registry serves
// the library). They only describe how the editor shows a field; the server reads none of them,
// so each just keeps what it was given.
using System;

namespace NPBehave
{
    public enum BoolTest
    {
        ShowIfTrue,
        ShowIfFalse,
    }

    /// <summary>
    /// The label the editor shows for a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CustomLabelAttribute : Attribute
    {
        public readonly string Label;

        public CustomLabelAttribute(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// Shows the field only while the named bool member gives the wanted answer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class ConditionalAttribute : Attribute
    {
        public readonly string Condition;
        public readonly BoolTest Test;

        public ConditionalAttribute(string condition, BoolTest test = BoolTest.ShowIfTrue)
        {
            Condition = condition;
            Test = test;
        }
    }

    /// <summary>
    /// A drop-down: either fixed values with their names, or the name of a member giving the
    /// values (a PopupValues).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PopupAttribute : Attribute
    {
        public readonly string MethodName;
        public readonly bool FixedValues;
        public readonly object[] Values;
        public readonly string[] Names;

        public PopupAttribute(string methodName, bool fixedValues = false)
        {
            MethodName = methodName;
            FixedValues = fixedValues;
        }

        public PopupAttribute(int[] values, params string[] names)
        {
            Values = Array.ConvertAll(values, v => (object)v);
            Names = names;
            FixedValues = true;
        }

        public PopupAttribute(string[] values, params string[] names)
        {
            Values = values;
            Names = names;
            FixedValues = true;
        }
    }

    /// <summary>
    /// Where the node sits in the editor's create menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeMenuLabelAttribute : Attribute
    {
        public readonly string Label;

        public NodeMenuLabelAttribute(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// The method the editor calls when the field changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ChangeTriggerAttribute : Attribute
    {
        public readonly string MethodName;

        public ChangeTriggerAttribute(string methodName)
        {
            MethodName = methodName;
        }
    }

    /// <summary>
    /// Shows an enum field as a row of buttons.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumButtonsAttribute : Attribute
    {
    }

    /// <summary>
    /// A field that holds a shared value, shown with this label.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SharedValueReferenceAttribute : Attribute
    {
        public readonly string Label;

        public SharedValueReferenceAttribute(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// A field edited as a reference to another object rather than inline.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ReferenceAttribute : Attribute
    {
    }
}
