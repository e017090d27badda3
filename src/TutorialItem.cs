/*
 * Describes one tutorial step read from XML under the TUTORIAL tag: conditions on phase, turn
 * count, turn side and activation count, a reached flag, focus points, squares and units, a final
 * button, and an optional action kept as XML text. Messages are stored as one raw string and
 * handed out translated and split.
 */
using System.Collections.Generic;

public class TutorialItem : XmlGameEntity
{
    /// <summary>
    /// Shared empty set, the same for every instance.
    /// </summary>
    private static readonly HashSet<string> xmlChildTags = new HashSet<string>();

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }

    public override string XmlTag
    {
        get { return "TUTORIAL"; }
    }

    [XmlGameProperty]
    public int idxChooseDirection { get; set; }

    [XmlGameProperty]
    public Phase Phase
    {
        get;
        set;
    }

    [XmlGameProperty]
    public int TurnCount
    {
        get;
        set;
    }

    [XmlGameProperty]
    public PlayerSide TurnSide
    {
        get;
        set;
    }

    [XmlGameProperty]
    public int ActivationCount
    {
        get;
        set;
    }

    [XmlGameProperty]
    public bool IsReached
    {
        get;
        set;
    }

    /// <summary>
    /// Raw message text; Messages translates it on every read and splits on '|', e.g. a translation
    /// of "Hello|Move" gives two entries.
    /// </summary>
    [XmlGameProperty]
    private string messages
    {
        get;
        set;
    }

    public TutorialItem()
    {
    }

    public TutorialItem(string messages)
    {
        this.messages = messages;
    }

    /// <summary>
    /// Not marked for XML loading; it starts at 0.
    /// </summary>
    public int CurrentMessageIndex
    {
        get;
        set;
    }

    public string[] Messages
    {
        get { return LabelTranslator.Translate(messages).Split('|'); }
    }

    [XmlGameProperty]
    public TutorialItemType Type
    {
        get;
        set;
    }

    [XmlGameProperty]
    public Unit Mirino_Unit1
    {
        get;
        set;
    }
    [XmlGameProperty]
    public Unit Mirino_Unit2
    {
        get;
        set;
    }

    [XmlGameProperty]
    public MapPoint FocusPoint
    {
        get;
        set;
    }

    [XmlGameProperty]
    public MapPoint FocusSquare
    {
        get;
        set;
    }

    [XmlGameProperty]
    public Unit FocusUnit
    {
        get;
        set;
    }

    [XmlGameProperty]
    public Unit FocusUnitAndRaiseIt
    {
        get;
        set;
    }

    [XmlGameProperty]
    public string Action
    {
        get;
        set;
    }

    [XmlGameProperty]
    public string FinalButton
    {
        get;
        set;
    }

    /// <summary>
    /// Without a given state the nearest GameState ancestor is used; an empty Action gives null,
    /// otherwise the XML is loaded against that state and its Root and cast to PlayerAction.
    /// </summary>
    public PlayerAction GetAction(GameState gameState = null)
    {
        if (gameState == null)
        {
            gameState = FindAncestor<GameState>();
        }
        
        if (string.IsNullOrEmpty(Action))
        {
            return null;
        }
        else
        {
            var action = (PlayerAction)XmlGameEntityFactory.LoadFromXmlString(Action, gameState, gameState.Root);            
            return action;
        }
    }
}
