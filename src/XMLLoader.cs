using System.Xml;
using UnityEngine;

/// <summary>
/// Reads an XML data file from Resources.
/// </summary>
public class XMLLoader
{
	public static XmlDocument LoadXML(string name)
	{
		TextAsset asset = Resources.Load(name) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(asset.text);
		return doc;
	}
}
