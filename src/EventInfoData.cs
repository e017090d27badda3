/*
 * Record for one event's display info: enum code, title, description, texture name and sprite
 * atlas, filled field by field by EventsInfoManager.GetInfo.
 */
using System;
using UnityEngine;

/// <summary>
/// Summary description for SpriteInfoTypeData
/// </summary>
public class EventInfoData
{
    public UIAtlas ATLAS = null;
    public String ENUMCODE = String.Empty;
    public String TITLE = String.Empty;
    public String OBJECT_NAME = String.Empty;
    public String DESCR = String.Empty;

    public String TEXTURENAME = String.Empty;

	public EventInfoData()
	{
	}
}
