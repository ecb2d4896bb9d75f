/*
 * Grants a fixed amount of gold and crystals, both set in the inspector, and shows the counts on
 * the panel. GetReward announces the gift through "show_gift_panel", credits the player and sets a
 * saved flag. Show and Hide only run the shared window animation.
 */
using UnityEngine;

public class RewardForFirstPartPanel : MonoBehaviour, IPanelControl 
{
    [SerializeField]
    private UIPanel myPanel;
    [SerializeField]
    private Transform leftBoreder;
    [SerializeField]
    private Transform rightBorder;
    [SerializeField]
    private UITexture blackBg;
    [SerializeField]
    private UIWidget container;
    [SerializeField]
    private GameObject panelBg;

    [SerializeField]
    private Collider exitCollider;

    [SerializeField]
    private int metamaterialsCount;
    [SerializeField]
    private int crystalCount;

    [SerializeField]
    private UILabel crystalText;
    [SerializeField]
    private UILabel metamaterialsText;

    private int absBorderPosition;

    private void Awake()
    {
        // Labels are filled once in Awake, so a crystalCount of 5 shows "x5".
        crystalText.text = "x" + crystalCount;
        metamaterialsText.text = "x" + metamaterialsCount;
    }

    public int Depth
    {
        get
        {
            return myPanel.depth;
        }
        
    }

    public void Hide(bool withAnimation = true)
    {
        if (!withAnimation)
        {
            absBorderPosition = (int)rightBorder.transform.localPosition.x;
        }
        StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
    }
    


    public void Show(int widgetDepth, object[] parametres = null)
    {
        myPanel.depth = widgetDepth;
        StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
    }

    public void GetReward()
    {
        // Builds an ARRAY transaction whose two children are gold (metamaterialsCount) and
        // crystals, in that order.
        TransactionData td = new TransactionData();
        td.type = TransactionType.ARRAY;
        td.dataList.Add(new TransactionData());
        td.dataList[0].type = TransactionType.GOLD;
        td.dataList[0].IntValue = metamaterialsCount;
        td.dataList.Add(new TransactionData());
        td.dataList[1].type = TransactionType.CRYSTAL;
        td.dataList[1].IntValue = crystalCount;
		Messenger<object[]>.Broadcast("show_gift_panel", new object[]{td}, MessengerMode.DONT_REQUIRE_LISTENER);
        // The metamaterials count is credited as gold, matching the GOLD entry above.
        PlayerDataHolder.Link.AddGoLd(metamaterialsCount);
        PlayerDataHolder.Link.AddCrystals(crystalCount);
        // The flag is written and saved at once with PlayerPrefs.Save.
        PlayerPrefs.SetInt("i_play_module_td_game", 1);
        PlayerPrefs.Save();
    }
}
