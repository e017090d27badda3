/*
 * Runs the in-app store screen: Start loads the purchase item definitions, sorts them by
 * descending Code, hooks the Unibiller events and initialises the biller. When the biller is ready
 * without a critical error, or a purchase completes, it rebuilds one grid cell per item that has a
 * matching purchasable item, then selects an item. Selecting an item rebuilds its screenshot cells
 * and repaints the highlights; selecting a screenshot fills the preview from that item's arrays at
 * the same index. All clicks route to Button_Click, which relies on item cells being named by Code
 * and screenshot cells by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanelStore : MonoBehaviour 
{
    public GameObject PrefabPurchaseItemCell;
    public GameObject PrefabPurchaseScreenshot;
    public WinMessage WinMessage;

    public Color ColorSelected;
    public Color ColorUnselected;

    /// <summary>
    /// Code of the item to preselect: set by LoadSceneForPurchaseItem before the Store scene loads,
    /// applied once by Update and then reset to 1.
    /// </summary>
    public static int StartingPurchaseItem=1;

    private UILabel lblCannotConnect;
    private UIButton sprBtnBack;
    private UIButton sprBtnRestorePurchases;
    private GameObject gridScrPurchaseItems;
    private GameObject gridScrScreenshots;
    private List<PurchaseItem> purchaseItems;
    
    private PurchaseItem currentSelectedItem;

    /// <summary>
    /// Index of the highlighted screenshot; -1 means none, and PaintScreenshotCell then leaves
    /// cells unchanged.
    /// </summary>
    public int currentSelectedScreenshot=-1;
    /// <summary>
    /// startTime and hasRepositioned drive the single delayed selection done in Update.
    /// </summary>
    private float startTime;
    private bool hasRepositioned;
    /// <summary>
    /// Compared with _nCall, the copy this instance takes in Start; onBillerReady acts only while
    /// the two still match.
    /// </summary>
    public static int nCall;

    public int _nCall;
	
	void Start () 
    {
        _nCall=nCall;
        sprBtnBack = GameObject.Find("sprBtnBack").GetComponent<UIButton>();
        sprBtnRestorePurchases = GameObject.Find("sprBtnRestorePurchases").GetComponent<UIButton>();

        gridScrPurchaseItems = GameObject.Find("gridScrPurchaseItems");
        gridScrScreenshots = GameObject.Find("gridScrScreenshots");    
        lblCannotConnect=GameObject.Find("lblCannotConnect").GetComponent<UILabel>();

        // After the sort below, codes 1, 3, 2 are ordered 3, 2, 1.
        purchaseItems = XmlGameEntity.GetAllFromRepository<PurchaseItem>();
        //descendent sort, reverse order
        purchaseItems.Sort((x, y) => y.Code.CompareTo(x.Code));

        // Stays hidden unless onBillerReady reports a critical error.
        lblCannotConnect.gameObject.SetActive(false);

        // Removing before adding keeps this instance's handler on the static event at most once.
        Unibiller.onBillerReady -= onBillerReady;
        Unibiller.onBillerReady += onBillerReady;

        Unibiller.onPurchaseCompleteEvent -=onPurchaseCompleteEvent;
        Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;

        // The subscriptions come first so a ready event raised by Initialise reaches the handlers.
        Unibiller.Initialise();
	}

    /// <summary>
    /// After a purchase the list is rebuilt so bought items show their bought label, then the
    /// starting item is selected again.
    /// </summary>
    void onPurchaseCompleteEvent(Unibill.PurchaseEvent obj)
    {
        UpdatePurchaseItemList();
        SelectPurchaseItem(PanelStore.StartingPurchaseItem);
    }

    /// <summary>
    /// A critical error only reveals the cannot-connect label; any other state builds the item
    /// list.
    /// </summary>
    void onBillerReady(UnibillState obj)
    {
        if(PanelStore.nCall==_nCall)
        {
            if(obj == UnibillState.CRITICAL_ERROR)
            {
                lblCannotConnect.gameObject.SetActive(true);
            }
            else
            {
                UpdatePurchaseItemList();
                // UpdatePurchaseItemList ends by selecting item 1, so this call replaces that with
                // the requested item.
                SelectPurchaseItem(PanelStore.StartingPurchaseItem);
            }
        }
    }

    void Update()
    {
        // The first frame records its time; the block below runs once, more than 0.1 seconds after
        // it.
        if(startTime==0)
        {
            startTime=Time.time;
        }

        if(!hasRepositioned && startTime!=0 && Time.time-startTime > 0.1f)
        {
            hasRepositioned=true;
            SelectPurchaseItem(PanelStore.StartingPurchaseItem);
            // Reset so a later visit that does not go through LoadSceneForPurchaseItem starts on
            // item 1.
            PanelStore.StartingPurchaseItem = 1;
        }
    }

    /// <summary>
    /// Stores the item code for the next store screen to preselect, then loads the Store scene with
    /// a blinds transition.
    /// </summary>
    public static void LoadSceneForPurchaseItem(int pack)
    {
        StartingPurchaseItem=pack;

        SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
        sceneManager.LoadLevel("Store","Transitions/SMBlindsTransition");
    }

    public void Button_Click()
    {
        // Clicks are ignored while the win message is shown.
        if(WinMessage.gameObject.activeSelf)
            return;

        GameObject sender=UIButton.current.gameObject;

        // Back leaves for the main menu and returns before any other check.
        if(sender.name=="sprBtnBack")
        {
            SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
            sceneManager.LoadLevel("MainMenu","Transitions/SMBlindsTransition");
            return;
        }
        
        if(sender.name=="sprBtnRestorePurchases")
        {
            RestorePurchases();
        }

        // Item cells are named by their Code and screenshot cells by their index, so the name
        // parses to an int; a non-numeric name makes int.Parse throw.
        if(sender.transform.parent.name=="gridScrPurchaseItems")
        {
            SelectPurchaseItem(int.Parse(sender.name));
        }

        if(sender.transform.parent.name=="gridScrScreenshots")
        {
            SelectScreenshot(int.Parse(sender.name));
        }

        // The buy button sits inside an item cell whose name is the Code; the item is selected
        // first because BuyCurrentPurchaseItem buys the current selection.
        if(sender.name=="sprBtnBuyItem")
        {
            SelectPurchaseItem(int.Parse(sender.transform.parent.name));
            BuyCurrentPurchaseItem();
        }
    }

    public void RestorePurchases()
    {
        Unibiller.restoreTransactions();
    }

    /// <summary>
    /// Needs a selected item; the result comes back later through onPurchaseCompleteEvent.
    /// </summary>
    public void BuyCurrentPurchaseItem()
    {
        Unibiller.initiatePurchase(currentSelectedItem.PurchaseId);
    }

    public PurchaseItem GetPurchaseItemWithCode(int code)
    {
        // Returns null when no item has that code, as List.Find gives the default value.
        return purchaseItems.Find(x => x.Code==code);
    }

    public void SelectPurchaseItem(int purchaseItemCode)
    {
        // Does nothing before Start has found the grid.
        if(gridScrPurchaseItems==null)
            return;

        currentSelectedItem=GetPurchaseItemWithCode(purchaseItemCode);
        // Setting screenshot 0 first means the cells rebuilt by UpdateScreenshots below are
        // painted with index 0 highlighted; SelectScreenshot returns early when no item matched.
        SelectScreenshot(0);

        foreach(PurchaseItem i in purchaseItems)
        {
            // Only items that got a cell are repainted, found by their Code name.
            Transform hasChild = gridScrPurchaseItems.transform.Find(i.Code.ToString());
            if(hasChild != null)
            {
                PaintPurchaseItemCell(hasChild.gameObject);
            }
        }

        UpdateScreenshots();
    }

    public void UpdateScreenshots()
    {
        // destruggo le immagini delle screenshot
        if(gridScrScreenshots==null)
            return;

        // Children are collected first and destroyed afterwards, so the transform is not changed
        // while it is enumerated.
        List<GameObject> deathrow = new List<GameObject>();
        foreach (Transform child in gridScrScreenshots.transform) deathrow.Add(child.gameObject);
        deathrow.ForEach(child => UnityEngine.Object.Destroy(child));

        int i=0;
        // Each screenshot path becomes a cell named by its index, e.g. the third gets "2", which
        // Button_Click parses and SelectScreenshot looks up.
        foreach(string s in currentSelectedItem.ScreenShots)
        {
            GameObject screenShot=NGUITools.AddChild(gridScrScreenshots.gameObject,PrefabPurchaseScreenshot);
            var onClickEventDelegate = new EventDelegate(this, "Button_Click");
            screenShot.GetComponent<UIButton>().onClick.Add(onClickEventDelegate);
            
            screenShot.name=i.ToString();
            screenShot.GetComponent<UITexture>().mainTexture=Resources.Load<Texture>(s);

            PaintScreenshotCell(screenShot);
            i++;
        }

        // Asks the grid to lay out its children again and returns the scroll view to its start.
        gridScrScreenshots.GetComponent<UIGrid>().repositionNow=true;
        gridScrScreenshots.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    public void PaintScreenshotCell(GameObject screenshotCell)
    {
        if(currentSelectedScreenshot==-1)
            return;

        // Cells are matched by name, e.g. index 2 highlights only the cell named "2".
        bool isSelected=(currentSelectedScreenshot!=-1 && currentSelectedScreenshot.ToString()==screenshotCell.name);

        screenshotCell.transform.Find("sprSelected").gameObject.SetActive(isSelected);
    }

    public void UpdatePurchaseItemList()
    {
        if(gridScrPurchaseItems==null)
            return;

        purchaseItems.Sort((x, y) => y.Code.CompareTo(x.Code));

        // destruggo le celle
        List<GameObject> deathrow = new List<GameObject>();
        foreach (Transform child in gridScrPurchaseItems.transform) deathrow.Add(child.gameObject);
        // DestroyImmediate removes the old cells now, so lookups by Code name below and in
        // SelectPurchaseItem find only the new ones.
        deathrow.ForEach(child => UnityEngine.Object.DestroyImmediate(child));

        foreach(PurchaseItem currentItem in purchaseItems)
        {
            // Items with no purchasable item of the same Id get no cell.
            PurchasableItem im=Unibiller.AllPurchasableItems.FirstOrDefault<PurchasableItem>(x=>x.Id==currentItem.PurchaseId);
            if(im!=null)
            {
                GameObject purchaseItemCell=NGUITools.AddChild(gridScrPurchaseItems.gameObject,PrefabPurchaseItemCell);
                
                UIWidget myWidget=purchaseItemCell.GetComponent<UIWidget>();
                var onClickEventDelegate = new EventDelegate(this, "Button_Click");
                myWidget.GetComponent<UIButton>().onClick.Add(onClickEventDelegate);

                UITexture texCell=myWidget.transform.Find("texCell").GetComponent<UITexture>();
                texCell.mainTexture=Resources.Load<Texture>(currentItem.CellImage);

                UILabel lblTitle=myWidget.transform.Find("sprTitle/lblTitle").GetComponent<UILabel>();
                lblTitle.text=currentItem.Name;

                UILabel lblPrice=myWidget.transform.Find("sprBtnBuyItem/Label").GetComponent<UILabel>();
                lblPrice.text=im.localizedPriceString;

                // The buy button shares the same handler; Button_Click tells it apart by its name.
                myWidget.transform.Find("sprBtnBuyItem").GetComponent<UIButton>().onClick.Add(onClickEventDelegate);

                purchaseItemCell.name=currentItem.Code.ToString();

                // A purchase count above zero swaps the buy button for the bought label.
                bool isBought=(Unibiller.GetPurchaseCount(im.Id)>0);
                UILabel lblBought=myWidget.transform.Find("lblBought").GetComponent<UILabel>();
                lblBought.gameObject.SetActive(isBought);
                myWidget.transform.Find("sprBtnBuyItem").gameObject.SetActive(!isBought);
                
                PaintPurchaseItemCell(purchaseItemCell);
            }
        }
        
        gridScrPurchaseItems.GetComponent<UIGrid>().repositionNow=true;
        gridScrPurchaseItems.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        // Leaves item 1 selected; the callers shown then select the item they want.
        SelectPurchaseItem(1);
    }

    public void SelectScreenshot(int screenshot)
    {
        if(gridScrScreenshots==null)
            return;

        if(currentSelectedItem==null)
            return;

        // The same index reads Descriptions and Images, so both need an entry at it.
        currentSelectedScreenshot=screenshot;
        Debug.Log("Selected shot "+currentSelectedScreenshot);
        
        GameObject.Find("lblPreviewTitle").GetComponent<UILabel>().text=currentSelectedItem.Name;
        GameObject.Find("lblPreviewMainText").GetComponent<UILabel>().text=currentSelectedItem.Descriptions[screenshot];
        GameObject.Find("sprPreviewImage").GetComponent<UITexture>().mainTexture=Resources.Load<Texture>(currentSelectedItem.Images[screenshot]);

        // Repaints every screenshot cell by index so only the chosen one shows its highlight.
        for(int i=0;i<currentSelectedItem.ScreenShots.Length;i++)
        {
            Transform hasChild = gridScrScreenshots.transform.Find(i.ToString());
            if(hasChild!=null)
            {
                PaintScreenshotCell(hasChild.gameObject);
            }
        }
    }

    public void PaintPurchaseItemCell(GameObject purchaseItemCell)
    {
        if(currentSelectedItem==null)
            return;

        // Exactly one of the cell's selected and unselected sprites ends up active.
        bool isSelected=(currentSelectedItem!=null && currentSelectedItem.Code.ToString()==purchaseItemCell.name);
        purchaseItemCell.transform.Find("sprUnselected").gameObject.SetActive(!isSelected);
        purchaseItemCell.transform.Find("sprSelected").gameObject.SetActive(isSelected);
    }

}
