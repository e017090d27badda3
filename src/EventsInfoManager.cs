using System;
using UnityEngine;
using System.IO;
using System.Xml;

/// <summary>
/// Summary description for EventsInfoManager
/// </summary>
public class EventsInfoManager
{
    private XmlDocument xmlInfo = null;
    private GAME_INTERFACE CIM = null;

    /// <summary>
    /// Parses XML/EVENTSINFO from Resources once per instance. If the asset is missing, asset is
    /// null and the constructor throws.
    /// </summary>
    public EventsInfoManager(GAME_INTERFACE cim)
	{
        this.CIM = cim;
        TextAsset asset = (TextAsset)Resources.Load("XML/EVENTSINFO"); //non metto .xml lo leggerebbe come rm fosse del testo, anche messo in mezzo a due stringhe uint8 array e giusto per specificare anche se non era necessario picchiaMe u.u
        xmlInfo = new XmlDocument();
        StringReader stringReader = new StringReader(asset.text); //totally unnecessary code 
        xmlInfo.LoadXml(stringReader.ReadToEnd()); //totally unnecessary code
	}

    /// <summary>
    /// Needs an INFO node whose ENUMCODE is the upper-cased enum name, with DESCR_ENG, TITLE,
    /// TEXTURENAME and ATLASNAME. If any is missing, this throws NullReferenceException.
    /// </summary>
    public EventInfoData GetInfo(eEventName code)
    {
        XmlNode xmlNode = xmlInfo.SelectSingleNode("//INFO[@ENUMCODE='" + code.ToString().ToUpper() + "']");

        EventInfoData data = new EventInfoData();

        data.ENUMCODE = code.ToString().ToUpper();
        data.DESCR = xmlNode.SelectSingleNode("DESCR_ENG").InnerXml;
        data.TITLE = xmlNode.Attributes["TITLE"].Value.ToString();
        data.TEXTURENAME = xmlNode.Attributes["TEXTURENAME"].Value.ToString();
        data.ATLAS = getAtlas(xmlNode.Attributes["ATLASNAME"].Value.ToString());
        
        return data;
    }

    private UIAtlas getAtlas(String name)
    {
        foreach (UIAtlas a in this.CIM.SpriteInfoAtlases)
        {
            if (a.name.ToUpper() == name.ToUpper()) return a;
        }
        return null;
    }
}
