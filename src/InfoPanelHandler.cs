/*
 * Fills an info panel with a name, some text and an item sprite. The sprite is scaled down to fit
 * the size limits and surrounded by a glow copied from a prefab. Each SetItemSprite call destroys
 * the previous glow, so only one exists at a time.
 */
using UnityEngine;

public class InfoPanelHandler : MonoBehaviour
{
    public UILabel nameLab;
    public UILabel infoLab;
    public UISprite item;
    public float limitXSize;
    public float limitYSize;
    public GameObject[] glows;
    private GameObject tempGlow;

	public void SetInfos (string n, string i) {
        nameLab.text = n;
        infoLab.text = i;
	}

    public void SetItemSprite(string n, UIAtlas at, int glowType)
    {
        item.atlas = at;
        item.spriteName = n;
        item.MakePixelPerfect();
        // A limit of zero disables that axis. A tall or square sprite is fit to limitYSize and a
        // wider one to limitXSize, with both axes scaled by the same factor; for example, 200×150
        // with limitXSize 120 gives scale 0.6.
        bool scaled = false;
        if (limitYSize != 0f)
        {
            if (item.localSize.y > limitYSize && item.localSize.y >= item.localSize.x)
            {
                float f = limitYSize / item.localSize.y;
                float f2 = f;
                item.transform.localScale = new Vector3(f2, f, 1);
                scaled = true;
            }
        }
        if (!scaled && limitXSize != 0f)
        {
            if (item.localSize.x > limitXSize && item.localSize.x > item.localSize.y)
            {
                float f = limitXSize / item.localSize.x;
                float f2 = f;
                item.transform.localScale = new Vector3(f, f2, 1);

            }
        }

        if (tempGlow != null)
        {
            Destroy(tempGlow);
        }
        // glowType is 1-based, so 1 picks glows[0].
        tempGlow = Instantiate(glows[glowType - 1], transform.position, Quaternion.identity) as GameObject;
        tempGlow.transform.parent = this.transform;
        UISprite s = tempGlow.GetComponent<UISprite>();
        // Anchored to the sprite with 15 units of margin on each side and drawn at depth 11.
        s.SetAnchor(item.transform);
        s.transform.localScale = new Vector3(1, 1, 1);
        s.depth = 11;
        s.leftAnchor.absolute = -15;
        s.rightAnchor.absolute = 15;
        s.topAnchor.absolute = 15;
        s.bottomAnchor.absolute = -15;
    }
}
