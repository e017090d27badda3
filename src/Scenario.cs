/*
 * Models the root entity of a scenario: its title, texts, objectives and mode flags come from XML,
 * and its accepted child tags span game state, armies, recruitment, map and condition elements.
 * GameState is looked up among the direct children on first read, created and attached when
 * absent, and kept in a field that OnCache clears. LoadFromXml turns caching on only after the
 * base load has finished.
 */
using System.Collections.Generic;
using System.Xml;

[IsUpdatedViaParse]
public class Scenario : XmlGameEntity
{
    /// <summary>
    /// Cached GameState child; null means the next read searches the children again.
    /// </summary>
    private GameState gameState;

    private static HashSet<string> xmlChildTags = new HashSet<string>(new[] { "GAMESTATE", "ARMY", "RECRUITMENT_TILE", "RECRUITMENT_SLOT", "RECRUITMENT_OPTION", "UNIT", "UNITSIDE", "UNITWEAPON", "MAP", "MAPTILE", "MAPBUILDING", "MAPSQUARE", "CONDITIONS", "CONDITION", "CONSEQUENCE" });
    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }
    public override string XmlTag { get { return "SCENARIO"; } }

    public GameState GameState
    {
        get
        {
            // All scenarios must have a game state.
            // If it doesn't exist, create it.
            if (this.gameState == null)
            {
                // Only direct children are searched for an existing game state.
                this.gameState = children.Find(x => x is GameState) as GameState;
                if (this.gameState == null)
                {
                    // Attaching the new state as a child keeps the field and the child list in
                    // agreement.
                    this.gameState = new GameState();
                    this.AddChild(this.gameState, false, false);
                }
            }
            return this.gameState;
        }
        set
        {
			// This reads through the getter, so when no state exists one is created here and then
			// removed again before the new value is added.
			if(this.GameState != null)
			{
				this.RemoveChild(this.GameState, false);
			}
            this.AddChild(value, false, false);
            // The field is set after AddChild so the getter returns the new state without
            // searching.
            this.gameState = value;
        }
    }
    [XmlGameProperty]
    public string Title { get; set; }
    [XmlGameProperty]
    public string Descr { get; set; }
    [XmlGameProperty]
    public int Difficulty { get; set; }
    [XmlGameProperty]
    public string PrimaryObjective { get; set; }
    [XmlGameProperty]
    public string SecondaryObjective { get; set; }
    [XmlGameProperty]
    public string VictoryText { get; set; }
    [XmlGameProperty]
    public string DefeatText { get; set; }
    [XmlGameProperty]
    public string EndCharacter { get; set; }
    [XmlGameProperty]
    public string OpeningDialog { get; set; }
    [XmlGameProperty]
    public string QuickSize { get; set; }
    [XmlGameProperty]
    public bool IsMultiplayer { get; set; }
    [XmlGameProperty]
    public bool IsStoryMode { get; set; }
    [XmlGameProperty]
    public bool IsTutorial { get; set; }

    /// <summary>
    /// Plain runtime flags, not marked XmlGameProperty.
    /// </summary>
    public bool IsScenarioLocked { get; set; }
    public bool AvoidActionQueueDeletionAtBackup { get; set; }

    protected override void OnCache()
    {
        // Cleared so the next GameState read searches the children again.
        gameState = null;
        base.OnCache();
    }

    public override void LoadFromXml(System.Xml.XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
        // Caching is turned on only once the base load has run.
        this.IsCachingEnabled = true;
    }
}
