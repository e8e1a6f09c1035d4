// Stand-in for Full Inspector, an editor extension (not served by any registry): its attributes
// only decorate the inspector, so here they hold nothing; BaseBehavior and BaseScriptableObject are
// the plain Unity base classes under them. Written from this project's callers.
using System;
using UnityEngine;

namespace FullInspector
{
    public enum CommentType { None, Info, Warning, Error }

    public interface ISerializer { }
    public class FullSerializerSerializer : ISerializer { }

    public class BaseBehavior : MonoBehaviour
    {
        /// <summary>
        /// Full Inspector's BaseBehavior restores its serialized state in Awake; here Awake does
        /// nothing.
        /// </summary>
        protected virtual void Awake() { }
    }

    public class BaseScriptableObject<TSerializer> : ScriptableObject where TSerializer : ISerializer { }

    [AttributeUsage(AttributeTargets.All)] public sealed class ShowInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class NotSerializedAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorHidePrimaryAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorDividerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorIndentAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorCollapsedFoldoutAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorDisabledAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorButtonAttribute : Attribute { }
    /// <summary>
    /// These constructors drop their arguments, so the values given cannot be read back from the
    /// attribute, unlike Full Inspector's.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(double order) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorMarginAttribute : Attribute { public InspectorMarginAttribute(int margin) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorRangeAttribute : Attribute { public InspectorRangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class InspectorCategoryAttribute : Attribute { public InspectorCategoryAttribute(string category) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorCommentAttribute : Attribute { public InspectorCommentAttribute(CommentType type, string comment) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string member) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorHideIfAttribute : Attribute { public InspectorHideIfAttribute(string member) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorTooltipAttribute : Attribute { public InspectorTooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorNameAttribute : Attribute { public InspectorNameAttribute(string name) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class InspectorHeaderAttribute : Attribute { public InspectorHeaderAttribute(string header) { } }
}
