/*
 * Fills a mission detail card from a MissionView: the title with the level, the dust and crystal
 * rewards, the first module reward if there is one, and three star slots. It then keeps the
 * mission so that StarMission can start it through DataHolder.
 */
using UnityEngine;

public class MissionDescription : MonoBehaviour
{

    [SerializeField]
    private UILabel titleLabel;

    [SerializeField]
    private UISprite star1;

    [SerializeField]
    private UISprite star2;

    [SerializeField]
    private UISprite star3;

    [SerializeField]
    private UIWidget star1Reward;
    [SerializeField]
    private UIWidget star2Reward;
    [SerializeField]
    private UIWidget star3Reward;

    [SerializeField]
    private GameObject star1Gained;

    [SerializeField]
    private GameObject star2Gained;

    [SerializeField]
    private GameObject star3Gained;

    [SerializeField]
    private UILabel dustText;

    [SerializeField]
    private UILabel crystalText;

    [SerializeField]
    private ModulePresenterInShop modImage;

    Mission MyMission;

    public void Show(MissionView miv)
    {
        // & Play sound click
        Messenger<string, float>.Broadcast("Play_sound", "Modern_App_UI_Button_1", 1);

        titleLabel.text = I2.Loc.ScriptLocalization.Get("Panels/Mission") + ": " + miv.MyMission.Level;

        dustText.text = miv.MyMission.Dust.ToString();

        crystalText.text = miv.MyMission.Crystals.ToString();


        // Without modules, the module image keeps whatever the previous mission set.
        if (miv.MyMission.modules != null && miv.MyMission.modules.Count > 0)
        {
            modImage.Init(ModImageFiller.ParseModuleObjectName(miv.MyMission.modules[0]),true, 1, ModImageFiller.ParseModLevel(miv.MyMission.modules[0]));
        }

        // Each earned star is fully opaque, with its reward dimmed to 0.5 and its gained marker
        // shown; unearned stars are the opposite. For example, starsCount 2 lights stars 1 and 2
        // and leaves star 3 at 0.5.
        star1.alpha = miv.starsCount >= 1 ? 1 : 0.5f;
        star1Reward.alpha = miv.starsCount >= 1 ? 0.5f : 1;
        // The marker follows the reward alpha set just above, so it always matches the star test.
        star1Gained.SetActive(star1Reward.alpha == 0.5f);
        star2.alpha = miv.starsCount >= 2 ? 1 : 0.5f;
        star2Reward.alpha = miv.starsCount >= 2 ? 0.5f : 1;
        star2Gained.SetActive(star2Reward.alpha == 0.5f);
        star3.alpha = miv.starsCount == 3 ? 1 : 0.5f;
        star3Reward.alpha = miv.starsCount == 3 ? 0.5f : 1;
        star3Gained.SetActive(star3Reward.alpha == 0.5f);

        MyMission = miv.MyMission;

        gameObject.SetActive(true);
    }
    public void StarMission()
    {
        DataHolder.Link.LoadMission(MyMission);
    }
}
