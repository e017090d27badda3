/*
 * Holds a campaign's XML-loaded settings and its list of scenario sources, and derives from them
 * the unlock status, the prize tile and the gold totals. ScenarioNodes resolves each source to an
 * XML node. ShallowScenarios then loads a Scenario and its GAMESTATE child from each node. Both
 * properties read the sources again on every access, and IsCompletedWithSideObjectives does the
 * full load each time it is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/*
    Class defining a campaign which can be composed of many scenarios.
*/
[IsUpdatedViaParse]
public class Campaign : XmlGameEntity 
    {

    /// <summary>
    /// Status only ever produces UNLOCKED or BUY_TO_UNLOCK. The members take the values 0 to 3 in
    /// declaration order.
    /// </summary>
    public enum CampaignState 
        {
        UNLOCKED = 0,
        WAITING_FOR_TUTORIAL,
        COMING_SOON,
        BUY_TO_UNLOCK
        }
    public enum CampaignMode
        {
        NORMAL = 0,
        STORY
        }
    #region Properties

    public override string XmlTag
        {
        get
            {
            return "CAMPAIGN";
            }
        }

    [XmlGameProperty]
    public string PrizeSrc
        {
        get;
        set;
        }

    /// <summary>
    /// A new tile carrying only PrizeSrc is created on each read. The result is null when no prize
    /// source is set.
    /// </summary>
    public RecruitmentTile Prize
        {
        get
            {
            return PrizeSrc == null ? null : new RecruitmentTile{ Src = PrizeSrc };
            }
        }

    [XmlGameProperty]
    public CampaignMode Mode
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string ribbonName
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string miniRibbonEmptyName
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string miniRibbonName
        {
        get;
        set;
        }

    [XmlGameProperty]
    public bool isFirst
        {
        get;
        set;
        }

    [XmlGameProperty]
    public int Order
        {
        get;
        set;
        }

    [XmlGameProperty]
    public bool HasBegun
        {
        get;
        set;
        }

    [XmlGameProperty]
    public int CurrentScenarioIndex
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string Icon
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string Description
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string Title
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string[] ScenarioSrcs
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string Nationality
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string Price
        {
        get;
        set;
        }

    [XmlGameProperty]
    public int Difficulty
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string FinalSpeech
        {
        get;
        set;
        }

    [XmlGameProperty]
    public string FinalSpeechHero
        {
        get;
        set;
        }

    /// <summary>
    /// The campaign is unlocked when Pack is 0 or HasAllRequiredPacks returns true; otherwise it is
    /// reported as needing to be bought.
    /// </summary>
    public CampaignState Status
        {
        get
            {
            if ( Pack == 0 || HasAllRequiredPacks() )
                {
                return CampaignState.UNLOCKED;
                }
            else
                {
                return CampaignState.BUY_TO_UNLOCK;
                }
            }
        }

    [XmlGameProperty]
    public string Image
        {
        get;
        set;
        }

    /// <summary>
    /// A temporary Scenario is used only to call GetXmlNodeFromSrc for each source, and the order
    /// of ScenarioSrcs is kept. The result is null when no sources are set.
    /// </summary>
    public List<XmlNode> ScenarioNodes
        {
        get
            {
            if ( ScenarioSrcs == null )
                {
                return null;
                }

            Scenario templateScenario = new Scenario();

            return ScenarioSrcs.Select( x => templateScenario.GetXmlNodeFromSrc(x) ).ToList();
            }
        }
    /// <summary>
    /// A missing source list gives an empty result. Each scenario is loaded from its node; then its
    /// GAMESTATE child is loaded with the scenario passed in and attached as a child, so the game
    /// state can be reached from the scenario.
    /// </summary>
    public List<Scenario> ShallowScenarios
        {
        get
            {
            List<Scenario> scenarios = new List<Scenario>();
            foreach ( XmlNode node in ScenarioNodes ?? new List<XmlNode>() )
                {
                Scenario sc = new Scenario();
                sc.LoadFromXml( node, null, false, false );

                GameState sc_gs = new GameState();
                sc_gs.LoadFromXml( node.SelectSingleNode( "GAMESTATE" ),
                    sc, false, false );

                sc.AddChild( sc_gs, false, false );
                scenarios.Add( sc );
                }
                return scenarios;
            }
        }

    /// <summary>
    /// Every scenario must have GetScenarioObjectives above 0. With no scenarios the result is
    /// true, because All holds for an empty list.
    /// </summary>
    public bool IsCompletedWithSideObjectives
        {
        get
            {
            return ShallowScenarios.All( x => CampaignManager.Instance.GetScenarioObjectives( x ) > 0 );
            }
        }

    [XmlGameProperty]
    public int Gold
        {
        get;
        set;
        }

    /// <summary>
    /// The attribute points at DefaultGoldEarned, which gives a one-element array holding 0.
    /// </summary>
    [XmlGameProperty( DefaultProperty = "DefaultGoldEarned" )]
    public int[] GoldEarned
        {
        get;
        set;
        }

    /// <summary>
    /// Sum of all entries of GoldEarned.
    /// </summary>
    public int TotalGoldEarned
        {
        get
            {
            int total = 0;
            foreach ( int score in GoldEarned )
                {
                total += score;
                }
            return total;
            }
        }

    /// <summary>
    /// A fresh one-element array holding 0 is created on every read, so no two campaigns share the
    /// same array.
    /// </summary>
    public int[] DefaultGoldEarned
        {
        get
            {
            return new int[ 1 ];
            }
        }

    #endregion
    }
