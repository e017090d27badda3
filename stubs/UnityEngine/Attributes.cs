// Stand-in for UnityEngine's script attributes (inspector and editor hints; no effect here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
	public sealed partial class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed partial class RequireComponent : Attribute
	{
		public RequireComponent(Type t) { }
		public RequireComponent(Type t, Type t2) { }
		public RequireComponent(Type t, Type t2, Type t3) { }
	}
	[AttributeUsage(AttributeTargets.Field)] public partial class PropertyAttribute : Attribute { }
	public sealed partial class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public sealed partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	public sealed partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed partial class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
