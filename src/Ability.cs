/*
 * An XML-loaded ability with no child tags whose display text for name, sprite and description is
 * built by replacing each "[v]" marker with the current Value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class Ability : XmlGameEntity {

	public Ability() {
	}

									private static HashSet<String> xmlChildTags = new HashSet<String>(new String[0]
										);
	
	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}
	
	public override String XmlTag {
		get {
			return "ABILITY";
		}
	}

				public Object Value {get; set;}

		protected String EvalString(String str) {
		// A null Value puts an empty string in place of "[v]", and a null input is returned
		// unchanged.
		if (str != null) str = str.Replace("[v]", (Value ?? String.Empty).ToString());
		return str;
	}

			public String FullName {
		get { 

						// The FULLNAME child is picked by its LANG attribute matching Language, so
						// the text shown depends on that property.
						XmlNode node = XmlNode.SelectSingleNode("FULLNAME[@LANG='"+Language+"']");
			String name = EvalString(node.InnerText);
			// A nonzero int Value is appended unless HideNumber is set: Value 3 turns "Name" into
			// "Name (3)", while 0 or a non-int Value adds nothing.
			if (!HideNumber && (Value is int) && ((int) Value) != 0) name += " ("+Value+")";
			return name;
		}
	}

				public String Language {
		get {
			return "ITA";
		}
	}

	[XmlGameProperty (TagName="SPRITE")]
	protected String SpriteName {get; private set;}

				public String Sprite {
		get { 
			
			return EvalString(SpriteName);
		}
	}

	[XmlGameProperty]
	public Boolean HideNumber {get; set;}

	[XmlGameProperty]
	protected String Descr {get; set;}

				public String Description {
		get {
			return EvalString(Descr);
		}
	}

}
