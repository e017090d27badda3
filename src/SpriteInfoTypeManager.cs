using System;
using System.IO;
using System.Xml;

using UnityEngine;

/// <summary>
/// Summary description for SpriteInfoFileManager
/// </summary>
public class SpriteInfoTypeManager
{
    private XmlDocument xmlInfo = null;
    private GAME_INTERFACE CIM = null;

    /// <summary>
    /// Parses XML/SPRITEINFOTYPE once per instance. GAME_INTERFACE builds one in Awake.
    /// </summary>
    public SpriteInfoTypeManager(GAME_INTERFACE cim)
	{
        this.CIM = cim;
        TextAsset asset = (TextAsset)Resources.Load("XML/SPRITEINFOTYPE"); //non metto .xml lo leggerebbe come rm fosse del testo, anche messo in mezzo a due stringhe uint8 array e giusto per specificare anche se non era necessario picchiaMe u.u
        xmlInfo = new XmlDocument();
        StringReader stringReader = new StringReader(asset.text); //totally unnecessary code 
        xmlInfo.LoadXml(stringReader.ReadToEnd()); //totally unnecessary code
	}

    /// <summary>
    /// Needs an INFO node with a DESCR_ENG child and ATLASNAME and SPRITENAME attributes, or this
    /// throws. Atlas is null when no atlas name matches.
    /// </summary>
    public SpriteInfoTypeData GetInfo(eInfoSpriteType code)
    {
        XmlNode xmlNode = xmlInfo.SelectSingleNode("//INFO[@ENUMCODE='" + code.ToString().ToUpper() + "']");

        SpriteInfoTypeData data = new SpriteInfoTypeData();

        data.ENUMCODE = code.ToString().ToUpper();
        data.DESCR = xmlNode.SelectSingleNode("DESCR_ENG").InnerXml;
        data.ATLASNAME = xmlNode.Attributes["ATLASNAME"].Value.ToString();
        data.SPRITENAME = xmlNode.Attributes["SPRITENAME"].Value.ToString();
        data.Atlas = getAtlas(data.ATLASNAME);
        data.code = code;

        return data;
    }
    
    /// <summary>
    /// Only the query is upper-cased, so ENUMCODE values in the XML must be upper case. Sets
    /// strCode and leaves code at its default.
    /// </summary>
    public SpriteInfoTypeData GetInfo(String strCode)
    {
        XmlNode xmlNode = xmlInfo.SelectSingleNode("//INFO[@ENUMCODE='" + strCode.ToString().ToUpper() + "']");

        SpriteInfoTypeData data = new SpriteInfoTypeData();

        data.ENUMCODE = strCode.ToString().ToUpper();
        data.DESCR = xmlNode.SelectSingleNode("DESCR_ENG").InnerXml;
        data.ATLASNAME = xmlNode.Attributes["ATLASNAME"].Value.ToString();
        data.SPRITENAME = xmlNode.Attributes["SPRITENAME"].Value.ToString();
        data.Atlas = getAtlas(data.ATLASNAME);
        data.strCode = strCode;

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
