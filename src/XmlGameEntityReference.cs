using System;

/// <summary>
/// A reference read from XML whose target was not in the tree yet: the entity, its member and the path
/// (or comma-separated paths, for an array). Resolve sets the member once the whole tree is loaded.
/// </summary>
public class XmlGameEntityReference
{
	public XmlGameEntity Entity;
	public XmlGameEntity.XmlMember Member;
	public string Path;

	public XmlGameEntityReference(XmlGameEntity entity, XmlGameEntity.XmlMember member, string path)
	{
		Entity = entity;
		Member = member;
		Path = path;
	}

	public void Resolve(XmlGameEntity root)
	{
		Member.SetValue(Entity, XmlGameEntity.GetXmlAttribute(Path, null, Member.Type, root));
	}
}
