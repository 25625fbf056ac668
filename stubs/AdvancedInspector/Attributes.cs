// Stand-in for the Advanced Inspector editor extension (AdvancedInspector): its inspector attributes, which only
// describe how fields show in the editor and do nothing at run time.
using System;

namespace AdvancedInspector {
	public enum HelpType { None, Info, Warning, Error }

	[AttributeUsage(AttributeTargets.All)]
	public class InspectAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HelpAttribute : Attribute {
		public readonly HelpType Type; public readonly string Message;
		public HelpAttribute(HelpType type, string message) { Type = type; Message = message; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DescriptorAttribute : Attribute {
		public readonly string Name, Description;
		public DescriptorAttribute(string name, string description) { Name = name; Description = description; }
	}

	/// <summary>Shows an enum field; true draws it as bit flags.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class EnumAttribute : Attribute {
		public readonly bool Masked;
		public EnumAttribute(bool masked) { Masked = masked; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DontAllowSceneObjectAttribute : Attribute { }
}
