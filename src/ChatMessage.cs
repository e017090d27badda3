/*
 * XML-backed chat message entity under the CHATMESSAGE tag, holding text, avatar, owner and an
 * action id.
 */
using UnityEngine;

public class ChatMessage : XmlGameEntity
{
	[XmlGameProperty]
	public string Message {get;set;}

	[XmlGameProperty]
	public string Avatar {get;set;}
	
	[XmlGameProperty]
	public string Owner {get;set;}
	
	[XmlGameProperty]
	public int ActionID {get;set;}
	
	public override string XmlTag
	{
		get
		{
			return "CHATMESSAGE";
		}
	}
}
