/*
 * Base NGUI window component that finds widgets among the direct children of a panel by name and
 * stores each one it finds in htButtons, so the whole set can later be shown, hidden or looked up
 * by name. Subclasses call the single getters once per name, or the counted getters for numbered
 * series such as name1, name2. Each hit is stored under the widget's name, so fetching the same
 * name twice makes Hashtable.Add throw. vNguiWindowsManager fills in game_world when it collects
 * the window, and the info-sprite helpers set up a scriptSpriteInfoType on a sprite.
 */
using System;
using UnityEngine;
using System.Collections;
public class vNguiWindow : MonoBehaviour
{
       

    /// <summary>
    /// Set by vNguiWindowsManager.Awake for each window it finds. currentState and
    /// assignInfoSprite_SpriteUpdate read through it, so they work only after that step.
    /// </summary>
    [HideInInspector]
    public GAME_WORLD game_world;  

    public UIPanel Panel;
    public AudioSource audioSource;
    /// <summary>
    /// Maps a name to a GameObject for every widget the get* helpers register, not only buttons.
    /// Keys are widget names, and a second Add with the same name throws ArgumentException.
    /// </summary>
    protected Hashtable htButtons = new Hashtable();

    /// <summary>
    /// Reads the game state through the global Settings.GAMEWORLD, not the game_world field, so it
    /// also works before the manager has set game_world.
    /// </summary>
    public GameState gs {
        get {return Settings.GAMEWORLD.GAME_Model.gameState; }

    }

    public FSMState currentState
    {
        get { return game_world.CIM.GameStateBasic.CurrentState; }
    }
    private void Start()
    {
       
      
    }

    private void Awake()
    {
        // AddMissingComponent adds an AudioSource only if the object has none, so the GetComponent
        // below gets either the existing source or the new one. The exception covers the case
        // where neither is present.
        NGUITools.AddMissingComponent<AudioSource>(gameObject);
        audioSource = gameObject.GetComponent<AudioSource>();
        if(audioSource == null)
            throw new System.Exception("AS NULL");
       
    }


    /// <summary>
    /// Deactivates every registered GameObject, including textures, sprites, labels and sliders as
    /// well as buttons. Objects fetched with getSpriteDontAddToHtButtons or GetGameObjectChild are
    /// not touched.
    /// </summary>
    public virtual void HideAllButtons()
    {
        foreach(GameObject gO in htButtons.Values)
        {
            gO.SetActive(false);  

        }
        
    }
    /// <summary>
    /// Reactivates every registered object, whatever its state was before HideAllButtons.
    /// </summary>
    public virtual void ShowAllButtons()
    {
       

        foreach (GameObject gO in htButtons.Values)
        {
            gO.SetActive(true);
            
        }
    }

    /// <summary>
    /// Scans the hashtable linearly and matches the key's text exactly, with case. Returns null
    /// when no widget with that name was registered.
    /// </summary>
    public GameObject GetButtonFromHT(string name)
    {
        foreach(DictionaryEntry de in htButtons)
        {
            if (de.Key.ToString() == name)
                return (GameObject)de.Value;
        }
        return null;
    }
   
    /// <summary>
    /// NGUI sets UIButton.current only while it is dispatching a button click, so this log is
    /// meaningful only when called from such a callback.
    /// </summary>
    public virtual void Button_Click()
    {
        Debug.Log("CLICKED " + UIButton.current.name);
    }
    /// <summary>
    /// Returns a type name as a string. Because it hides object.GetType, code that holds a
    /// vNguiWindow reference gets this string. vNguiWindowsManager compares it to fill its typed
    /// fields, and GetWindow matches it without case.
    /// </summary>
    public virtual string GetType()
    {
        return "vNguiWindow";
    }
    /// <summary>
    /// Searches only the Panel's direct children, ignoring case; grandchildren are not visited.
    /// Unlike the get* helpers, it does not register the result.
    /// </summary>
    public GameObject GetGameObjectChild(string name)
    {
        for (int i = 0; i < Panel.transform.childCount; i++)
        {
            GameObject child = Panel.transform.GetChild(i).gameObject;
           
            if(child.name.ToUpper() == name.ToUpper())
                return child;
           
        }
        return null;
    }
    protected UITexture getTexture(string name)
    {
        return getTexture(name, Panel);  //valors per defecte! Busca en el Panel de la pantalla en curs
    }

    /// <summary>
    /// Returns the UITexture of the first direct child whose name matches exactly, or null when
    /// nothing matches. The child must carry a UITexture. Passing false for addToHashtable skips
    /// registration, so the same name can be fetched again without a duplicate-key error.
    /// </summary>
    protected UITexture getTexture(string name,UIPanel parentPanel, bool addToHashtable=true)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                UITexture uiTexture = child.GetComponent<UITexture>();
                if(addToHashtable)
                    htButtons.Add(uiTexture.name, uiTexture.gameObject);
                return uiTexture;
            }
        }
        return null;
    }
    


    protected UITexture[] getTextures(int count, int start, int end, string name)
    {
        return getTextures( count,  start,  end,  name, Panel);  //cridem a la mateixa funcio amb valors per defecte
    }
    /// <summary>
    /// Collects a numbered series in hierarchy order. n starts at start and moves on only after a
    /// hit, so each child is compared, ignoring case, with the next expected name. With name "tex",
    /// start 1 and children tex1, frame, tex2, the result is [tex1, tex2]. If tex2 came before
    /// tex1, it would be passed over while n was still 1 and never picked up. The array has count
    /// slots: fewer hits leave trailing nulls, and more hits overflow it.
    /// </summary>
    protected UITexture[] getTextures(int count,int start,int end,string name,UIPanel parentPanel)
    {
        UITexture[] textures = new UITexture[count];
        
        int n = start;
        int tex = 0;
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;    
            string s = name + n.ToString();
            if(child.name.ToUpper() == s.ToUpper())
            {
                textures[tex] = child.GetComponent<UITexture>();
                htButtons.Add(textures[tex].name, textures[tex].gameObject);
                tex++;
                n++;

            }
           
        }

        return textures;
    }


    /// <summary>
    /// Uses the same exact-name search, but returns and registers the child itself.
    /// </summary>
    protected GameObject getGameObject(string name,UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                htButtons.Add(child.name, child.gameObject);
                return child;
            }
        }
        return null;
    }
    /// <summary>
    /// getSlider, getToggle, getButton and getWidget share one pattern. They take the first direct
    /// child with exactly this name, read its component and register it under the component's name,
    /// which is the GameObject's name. The child must carry that component, and null comes back
    /// only when no name matches.
    /// </summary>
    protected UISlider getSlider(string name, UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                UISlider slider = child.GetComponent<UISlider>();
                htButtons.Add(slider.name, slider.gameObject);
                return slider;
            }
        }
        return null;
    }

    protected UIToggle getToggle(string name, UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                UIToggle toggle = child.GetComponent<UIToggle>();
                htButtons.Add(toggle.name, toggle.gameObject);
                return toggle;
            }
        }
        return null;
    }

    protected UIButton getButton(string name, UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if(child.name == name)
            {
                UIButton button = child.GetComponent<UIButton>();
                htButtons.Add(button.name, button.gameObject);
                return button;              
            }
        }
        return null;
    }

    protected UIWidget getWidget(string name, UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if(child.name == name)
            {
                UIWidget widget = child.GetComponent<UIWidget>();
                htButtons.Add(widget.name, widget.gameObject);
                return widget;              
            }
        }
        return null;
    }

    protected UIWidget[] getWidgets(int count, int start, int end, string name)
    {
        return getWidgets( count,  start,  end,  name, Panel); 
    }

    /// <summary>
    /// Runs the same numbered, case-insensitive scan as getTextures, for any UIWidget-derived
    /// component.
    /// </summary>
    protected UIWidget[] getWidgets(int count, int start, int end, string name,UIPanel panel)
    {
        UIWidget[] widgets = new UIWidget[count];

        int n = start;
        int tex = 0;
      
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            GameObject child = panel.transform.GetChild(i).gameObject;
            string s = name + n.ToString();
            if (child.name.ToUpper() == s.ToUpper())
            {
                widgets[tex] = child.GetComponent<UIWidget>();
                htButtons.Add(widgets[tex].name, widgets[tex].gameObject);
                tex++;
                n++;

            }
                                   
        }
        
        return widgets;
    }

    protected UISprite getSprite(string name)
    {
        return getSprite(name, Panel);
    }

    protected UISprite getSprite(string name,UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;    
            if (child.name == name)
            {
                UISprite sprite = child.GetComponent<UISprite>();
                htButtons.Add(sprite.name,sprite.gameObject);
                return sprite;
            }
        }
        return null;
    }
    /// <summary>
    /// Overload for sprites that sit under a plain GameObject instead of a panel.
    /// </summary>
    protected UISprite getSprite(string name, GameObject parentObject)
    {
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            GameObject child = parentObject.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                UISprite sprite = child.GetComponent<UISprite>();
                htButtons.Add(sprite.name, sprite.gameObject);
                return sprite;
            }
        }
        return null;
    }
    /// <summary>
    /// Does the same lookup as getSprite without registering the sprite. HideAllButtons and
    /// ShowAllButtons therefore leave it alone, and it can be looked up again without a
    /// duplicate-key error.
    /// </summary>
    protected UISprite getSpriteDontAddToHtButtons(string name, UIPanel parentPanel)
    {
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;    
            if (child.name == name)
            {
                UISprite sprite = child.GetComponent<UISprite>();
                return sprite;
            }
        }
        return null;
    }
    

    protected UISprite[] getSprites(int count, int start, int end, string name)
    {
        return getSprites(count, start, end, name,Panel);
    }
    protected UISprite[] getSprites(int count,int start,int end,string name,UIPanel parentPanel)
    {
        UISprite[] sprites = new UISprite[count];

        int n = start;
        int tex = 0;

        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            string s = name + n.ToString();
            if (child.name.ToUpper() == s.ToUpper())
            {
                sprites[tex] = child.GetComponent<UISprite>();
                htButtons.Add(sprites[tex].name, sprites[tex].gameObject);
                tex++;
                n++;

            }
          
        }
         
        return sprites;
    }
    /// <summary>
    /// GameObject-parent version of the numbered sprite scan.
    /// </summary>
    protected UISprite[] getSprites(int count, int start, int end, string name, GameObject parentObject)
    {
        UISprite[] sprites = new UISprite[count];

        int n = start;
        int tex = 0;

        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            GameObject child = parentObject.transform.GetChild(i).gameObject;
            string s = name + n.ToString();
            if (child.name.ToUpper() == s.ToUpper())
            {
                sprites[tex] = child.GetComponent<UISprite>();
                htButtons.Add(sprites[tex].name, sprites[tex].gameObject);
                tex++;
                n++;

            }

        }

        return sprites;
    }



    protected UIButton[] getButtons(int count, int start, int end, string name)
    {
        return getButtons( count,  start,  end,  name, Panel);
    }
    /// <summary>
    /// Numbered scan like getTextures, but this name test is case-sensitive: with name "Btn", a
    /// child called "btn1" is not matched.
    /// </summary>
    protected UIButton[] getButtons(int count, int start, int end, string name,UIPanel parentPanel)
    {
        UIButton[] buttons = new UIButton[count];
      

        int n = start;
        int tex = 0;

        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            string s = name + n.ToString();
            if (child.name == s)
            {
                buttons[tex] = child.GetComponent<UIButton>();   
                htButtons.Add(buttons[tex].name,buttons[tex].gameObject);
                tex++;
                n++;
            }
          
        }    
      
        return buttons;
    }

    /// <summary>
    /// Same lookup as getButton(name, parentPanel), limited to this window's Panel.
    /// </summary>
    protected UIButton getButton(string name)
    {
        UIButton button = null;
        for(int i=0;i<Panel.transform.childCount;i++)
        {
            GameObject child = Panel.transform.GetChild(i).gameObject;    
            if(child.name == name)
            {
                button = child.GetComponent<UIButton>();
                htButtons.Add(button.name,button.gameObject);
                return button;              
            }
        }
        return button;
    }
    protected UILabel[] getLabels(int count, int start, int end, string name)
    {
        return getLabels( count,  start,  end,  name, Panel);
    }
    /// <summary>
    /// Case-sensitive numbered scan, as in getButtons.
    /// </summary>
    protected UILabel[] getLabels(int count,int start,int end,string name,UIPanel parentPanel)
    {
        UILabel[] labels = new UILabel[count];
  

        int n = start;
        int tex = 0;

        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            string s = name + n.ToString();
            if (child.name == s)
            {
                labels[tex] = child.GetComponent<UILabel>();
                htButtons.Add(labels[tex].name, labels[tex].gameObject);
                tex++;
                n++;
            }
          
        }       
        return labels;
    }

    protected UILabel getLabel(string name)
    {
        return getLabel(name, Panel);
    }

    /// <summary>
    /// Exact-name label lookup that registers the label; returns null when no child matches.
    /// </summary>
    protected UILabel getLabel(string name, UIPanel parentPanel)
    {
        UILabel label = null;
        for (int i = 0; i < parentPanel.transform.childCount; i++)
        {
            GameObject child = parentPanel.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                label = child.GetComponent<UILabel>();
                htButtons.Add(label.name, label.gameObject);
                return label;
            }
        }
        return null;
    }
    protected UILabel getLabel(string name, GameObject parentObject)
    {
        UILabel label = null;
        for (int i = 0; i < parentObject.transform.childCount; i++)
        {
            GameObject child = parentObject.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                label = child.GetComponent<UILabel>();
                htButtons.Add(label.name, label.gameObject);
                return label;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the panel's GameObject and each direct child to the value of show. The UIPanel
    /// component is enabled when showing but left as it is when hiding, so a panel disabled by
    /// vNguiWindowsManager.HideAllPanels is enabled again once shown here.
    /// </summary>
    public void ShowPanel(bool show,UIPanel panel)
    {
        panel.gameObject.SetActive(show);
        if (show)
            panel.enabled = true;
        foreach (UnityEngine.Transform child in panel.transform)
        {
            child.gameObject.SetActive(show);

        }
    }
    /// <summary>
    /// Same as ShowPanel(true, Panel).
    /// </summary>
    public void ShowPanel()
    {
        Panel.gameObject.SetActive(true);
        Panel.enabled = true;
        foreach (UnityEngine.Transform child in Panel.transform)
        {
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Uses the global Settings.GAMEWORLD, so it does not need game_world to be set. It activates
    /// the sprite and sets up its scriptSpriteInfoType, adding one if missing, from the info for
    /// st. spriteName stays as it is.
    /// </summary>
    public void assignInfoSprite_NoSprite(UISprite sprite, eInfoSpriteType st)
    {
        SpriteInfoTypeData info = Settings.GAMEWORLD.CIM.InfoTypeManager.GetInfo(st);
        sprite.gameObject.SetActive(true);
        NGUITools.AddMissingComponent<scriptSpriteInfoType>(sprite.gameObject);
        scriptSpriteInfoType s = sprite.gameObject.GetComponent<scriptSpriteInfoType>();
        s.Setup(info,null);

    }

    /// <summary>
    /// Same as assignInfoSprite_NoSprite, but it also sets spriteName from info.SPRITENAME. It
    /// reads the info manager through game_world, which must already be set.
    /// </summary>
    public void assignInfoSprite_SpriteUpdate(UISprite sprite, eInfoSpriteType st)
    {
        SpriteInfoTypeData info = game_world.CIM.InfoTypeManager.GetInfo(st);
        sprite.gameObject.SetActive(true);
        sprite.spriteName = info.SPRITENAME;
        NGUITools.AddMissingComponent<scriptSpriteInfoType>(sprite.gameObject);
        scriptSpriteInfoType s = sprite.gameObject.GetComponent<scriptSpriteInfoType>();
        s.Setup(info,null);
    }
}
