// Stand-in for UnityEngine's script attributes (inspector and editor hints; no effect here).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
	public sealed partial class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
