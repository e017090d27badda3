/*
 * Reads map definitions from the XML resource "XML/MAPS/Maps" into a table keyed by upper-cased
 * map name. Each MAP element becomes a cMapComponent whose AREA children fill cells of a 7×7 grid.
 * GetMapComponentCopy then clones a stored map and gives each cell global coordinates offset by
 * the map's block position. LoadMapsBaseInfo has to run before any copy is requested.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System;


public class cMapLoader
{
	public cMapComponent[] mapComponents;
	public int rows = 7;
	public int cols = 7;
	
	private XmlDocument xmlMaps;
	private Hashtable htMapComponents;
	
	public cMapLoader ()
	{
	}

	public void LoadMapsBaseInfo()
	{
		Settings.DebugLog("LOADMAPSBASEINFO");
		htMapComponents = new Hashtable();
		
		TextAsset textAsset = Resources.Load("XML/MAPS/Maps") as TextAsset;
		xmlMaps = new XmlDocument();
		StringReader streamReader = new StringReader(textAsset.text);
		xmlMaps.LoadXml(streamReader.ReadToEnd());
				
		XmlNodeList xmlMapsList = xmlMaps.SelectNodes("MAPS//MAP");
		foreach (XmlNode node in xmlMapsList) 
		{
			cMapComponent mCmp = CreateMapComponentFromXML(node);
			// Hashtable.Add throws ArgumentException if two maps share a name after upper-casing.
			htMapComponents.Add(mCmp.NAME.ToUpper(), mCmp);
		}
	}

	
	public void CreateMapField(string[] mapnames, int rows, int cols)
	{
		foreach (string name in mapnames) 
		{
		}
	}	

	
	private cMapComponent CreateMapComponentFromXML(XmlNode node)
	{
		cMapComponent mc = new cMapComponent();
		mc.NAME = node.Attributes["NAME"].Value.ToString().ToUpper();
		
		XmlNodeList xnl = node.SelectNodes("AREA");

		Settings.DebugLog("MAP: " + mc.NAME);
		foreach (XmlNode subNode in xnl) 
		{
            cMapArea ma = new cMapArea(mc);

			string mapAreaType = subNode.Attributes["TYPE"].Value.ToString().ToUpper();
			// A TYPE attribute that is empty becomes CLEAR. Any other value is parsed as an enum
			// name, ignoring case, and an unknown name throws.
			if (mapAreaType==string.Empty)
			{
				ma.Type = eMapAreaType.CLEAR;
			}
			else
			{
            ma.Type = (eMapAreaType)(int)System.Enum.Parse(typeof(eMapAreaType), mapAreaType, true);
			}
            string strMapAreaCoord = subNode.Attributes["COORD"].Value.ToString().ToUpper();
			// COORD holds two single 1-based digits, row then column. For example, "34" gives row
			// 2, column 3.
			ma.LOCAL_ROW = Convert.ToInt32(strMapAreaCoord.Substring(0,1))-1;
			ma.LOCAL_COL = Convert.ToInt32(strMapAreaCoord.Substring(1,1))-1;

			mc.ComponentMapAreas[ma.LOCAL_ROW, ma.LOCAL_COL] = ma;
		}
		Settings.DebugLog("MAP - Loaded: " + mc.NAME);
		return mc;
	}
	
	public cMapComponent GetMapComponentCopy(string name, int fieldROW, int fieldCOL)
	{
		cMapComponent mapComponentCopy = new cMapComponent();
		// An unknown name returns null from the table, so the next line throws
		// NullReferenceException.
		cMapComponent ma = (cMapComponent)htMapComponents[name.ToUpper()];
		
		mapComponentCopy.NAME = ma.NAME;

		mapComponentCopy.ComponentMapAreas = new cMapArea[7, 7];
		for (int i = 0; i < 7; i++) 
		{
			for (int j = 0; j < 7; j++) 
			{
				// Calls GetCopy on every one of the 49 cells, so the stored map must have all of
				// them filled. For example, block (1,2) and local (3,4) give global (10,18).
				cMapArea ma2 = ma.ComponentMapAreas[i,j].GetCopy();
				ma2.GLOBAL_ROW = i + fieldROW*7;
				ma2.GLOBAL_COL = j + fieldCOL*7;
				mapComponentCopy.ComponentMapAreas[i,j] = ma2;
			}
		}
		return mapComponentCopy;
	}
}
