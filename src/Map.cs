/*
 * Map entity tagged "MAP" whose children may be tiles, buildings or squares; it loads deploy rows,
 * and its Zorder of 1 sorts it after entities with a higher Zorder.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



[global::IsUpdatedViaParse]
public class Map : MapEntity
{
    public Map()
    {
        
    }

    private static HashSet<String> xmlChildTags = new HashSet<string>(new String[] { "MAPTILE", "MAPBUILDING", "MAPSQUARE" });

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }
   
    [XmlGameProperty]
    public int[] DeployRows { get; set; }

    public override string XmlTag
    {
        get
        {
            return "MAP";
        }
    }

    public override int Zorder
    {
        get
        {
            return 1;
        }
    }

}
