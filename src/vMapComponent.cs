/*
 * Holds a map tile's grid position, tile data, orientation and name, turns the tile by the tile
 * data's rotation step, and can animate it dropping into place from above.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class vMapComponent : MonoBehaviour
{
    // matrix row and column
    public int col;
    public int row;
    public string NAME;
    public eMapOrientation Orientation;
    public MapTile mt;

    public void Setup(int c, int r, MapTile _mt, eMapOrientation o, string n)
    {
        NAME = n;
        this.col = c;
        this.row = r;
        this.mt = _mt;
        this.Orientation = o;
        
        ApplyRotation();
        
    }

    private void ApplyRotation()
    {
        Vector3 rotVector = Vector3.zero;
        Vector3 tileRot = transform.eulerAngles;
 
        // Rotation 1, 2 or 3 adds 90, 180 or 270 degrees about Y to the current angles; other
        // values add nothing. The turn is added, not set, so repeated Setup calls stack.
        if(mt.Rotation==1)
        {
            rotVector = new Vector3(0, 90, 0);
        }
        else if(mt.Rotation==2)
        {
            rotVector = new Vector3(0, 180, 0);
        }
        else if (mt.Rotation == 3)
        {
            rotVector = new Vector3(0, 270, 0);
        }

        tileRot = tileRot + rotVector;
        transform.eulerAngles = tileRot;
       
    }

    public void RaiseTileDownFromTheSky()
    {
        StartCoroutine(AnimateRaiseTileDownFromTheSky());
    }

    private IEnumerator AnimateRaiseTileDownFromTheSky()
    {
        Debug.Log("TILE " + this.col + this.row);
        iTween.EaseType easetype = iTween.EaseType.easeInCirc;
        Vector3 vOrigUnit = transform.position;
        Vector3 vStart = vOrigUnit;
        // Lifts the tile to height 120, then iTween eases it back to its original position over 1
        // s with easeInCirc.
        vStart.y = 120;

        transform.position = vStart;
        Debug.Log(vOrigUnit + " " + vStart);
        iTween.MoveTo(gameObject, iTween.Hash("position", vOrigUnit, "time", 1f, "easetype", easetype));

        yield return new WaitForSeconds(1);
    }
}
