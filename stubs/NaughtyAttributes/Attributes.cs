// Stand-in for the NaughtyAttributes inspector attributes the game uses: markers for the editor, they change nothing at run time.
using System;

namespace NaughtyAttributes {
	public class ShowIfAttribute : Attribute {
		public ShowIfAttribute(string condition) { }
	}

	public class ButtonAttribute : Attribute {
		public ButtonAttribute(string text = null) { }
	}

	public class BoxGroupAttribute : Attribute {
		public BoxGroupAttribute(string name = "") { }
	}

	public class ReorderableListAttribute : Attribute { }

	public class ResizableTextAreaAttribute : Attribute { }
}
