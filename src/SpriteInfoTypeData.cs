/*
 * Record for one info sprite type, holding the XML atlas name, sprite name and description, the
 * resolved atlas, and whichever lookup key GetInfo was given.
 */
using System;
using UnityEngine;

/// <summary>
/// Summary description for SpriteInfoTypeData
/// </summary>
public class SpriteInfoTypeData
{
    public String ATLASNAME = String.Empty;
    public String ENUMCODE = String.Empty;
    public String SPRITENAME = String.Empty;
    public String DESCR = String.Empty;

    public UIAtlas Atlas;
    public eInfoSpriteType code;
    public String strCode;

	public SpriteInfoTypeData()
	{
	}
}
