/*
 * Map entity saved under the MAPTILE tag that may hold MAPBUILDING and MAPSQUARE children. It
 * defaults to 7 by 7 and has a lower Zorder (2) than MapSquare (3).
 */
using System.Collections.Generic;

public class MapTile : MapEntity {
    public MapTile() {}

    private static HashSet<string> xmlChildTags = new HashSet<string>(new string[]{"MAPBUILDING", "MAPSQUARE"});
    public override HashSet<string> XmlChildTags {
        get {
            return xmlChildTags;
        }
    }

    public override int DefaultWidth {
        get {
            return 7;
        }
    }

    public override int DefaultHeight {
        get {
            return 7;
        }
    }

    public override string XmlTag {
        get { return "MAPTILE"; }
    }

    public override int Zorder {
        get { return 2; }
    }
}
