/*
 * Animates and fills the end-of-level results panel. Show chooses victory or defeat effects from
 * the star count and starts an endless side-to-side slide of the soft-clip panel. It then writes
 * gold, dust, crystal and module values from the parameter array, lays out the labels and opens
 * the window through StaticWindowShower. The window's completion callback passes the stars to the
 * star controller. Hide stores the right border's x and closes the window, and Show passes that
 * value back to the open animation, so Hide must run before the first Show.
 */
using DG.Tweening;
using UnityEngine;

public class EndGameView : MonoBehaviour, IPanelControl {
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
	private UILabel dustLabel;
	[SerializeField]
	private UILabel goldLabel;
	[SerializeField]
	private UILabel crystalLabel;
	[SerializeField]
	private ApplyedTowerModuleView gainedMod;
	[SerializeField]
	private starFxController starController;
	[SerializeField]
	private GameObject WinEffect; //эффект loot chEST
	[SerializeField]
	private GameObject LoseEffect;  //эффект skull
	[SerializeField]
	private GameObject WinEffectbg;	//effBg для loot chest
	[SerializeField]
	private GameObject LoseEffectbg; //effBg для skull
	[SerializeField]
	private UILabel resultLabel;
	[SerializeField]
	private UIPanel softClipPanel;
	[SerializeField]
	private GameObject children;
	[SerializeField]
	private Collider nothingCollider;
    [SerializeField]
    private StabilityShower stabilityShower;

	/// <summary>
	/// Half the UI root's width plus half the soft-clip panel's width: the x at which the panel
	/// sits just past either screen edge.
	/// </summary>
	private int cameraWidth;
	private int absBorderPosition;
	private int stars;

	/// <summary>
	/// Seconds for each one-way slide.
	/// </summary>
	private float timeToAnimate = 3f;
	/// <summary>
	/// Flipped before each return slide, so starting at true sends the first return slide to the
	/// left.
	/// </summary>
	private bool toRight = true;
	
	public int Depth { get { return 3; } }

    public void SetGold(int gold) {
        Debug.LogError("gold: " + gold);
       goldLabel.text = gold.ToString();
    }

	/// <summary>
	/// widgetDepth is read as the star count, and zero means defeat. parametres must hold ints at
	/// 0, 1 and 2 and a string at 3, or the casts throw.
	/// </summary>
	public void Show(int widgetDepth, object[] parametres = null) {
        stabilityShower.IsTowerManagerShow = false;
        stars = widgetDepth;
		bool isVictory = stars != 0;
		if (isVictory) {
			WinEffect.SetActive(true); 
			LoseEffect.SetActive(false);
			WinEffectbg.SetActive(true); // effBg
			LoseEffectbg.SetActive(false);

		} else {	
			WinEffect.SetActive(false);
			LoseEffect.SetActive(true);
			WinEffectbg.SetActive(false);
			LoseEffectbg.SetActive(true);
		}

		StartEffectAnimation();

		resultLabel.text = isVictory ? I2.Loc.ScriptLocalization.Get("Panels/Victory") : I2.Loc.ScriptLocalization.Get("Panels/Defeat");
		goldLabel.text = ((int) parametres[0]).ToString();
		dustLabel.text = ((int) parametres[1]).ToString();
		crystalLabel.text = ((int) parametres[2]).ToString();
		gainedMod.Init((string) parametres[3]);

		// gainedMod.Init runs first, so its active state decides the row: all three labels drop to
		// -115 when the module is shown and sit at -85 otherwise.
		goldLabel.transform.localPosition = new Vector3(goldLabel.transform.localPosition.x,
		                                                gainedMod.gameObject.activeSelf ? -115f : -85f,
		                                                goldLabel.transform.localPosition.z);
		dustLabel.transform.localPosition = new Vector3(dustLabel.transform.localPosition.x,
		                                                gainedMod.gameObject.activeSelf ? -115f : -85f,
		                                                dustLabel.transform.localPosition.z);
		crystalLabel.transform.localPosition = new Vector3(crystalLabel.transform.localPosition.x,
		                                                   gainedMod.gameObject.activeSelf ? -115f : -85f,
		                                                   crystalLabel.transform.localPosition.z);
		
		StaticWindowShower.ShowOpenAnimation(this, gameObject,
		                                     leftBoreder, rightBorder, absBorderPosition,
		                                     blackBg, panelBg, container, nothingCollider, NextPartOfAnimation);
		Messenger<string, bool, float>.Broadcast("Play_music", isVictory ? "win_music" : "lose_music", true, 0.1f, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Completion callback of the open animation, and its float argument is ignored.
	/// </summary>
	private void NextPartOfAnimation(float nothing) {
		starController.Reset();
		starController.ea = stars;
		NGUITools.BringForward(starController.gameObject);
	}
	
	public void Hide(bool withAnimation = true) {
		absBorderPosition = (int) rightBorder.transform.localPosition.x;
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation,
		                                      leftBoreder, rightBorder, blackBg, panelBg, container, nothingCollider, null);
	}

	private void StartEffectAnimation() {
		// Example: manualWidth 1280 and a view width of 400 give 640 + 200 = 840, so the panel
		// starts at -840 and slides to 840.
		cameraWidth = children.GetComponentInParent<UIRoot>().manualWidth/2 + (int) (softClipPanel.GetViewSize().x/2f);
		softClipPanel.transform.localPosition = new Vector3(-cameraWidth, 0f, 0f);
		// SetUpdate(true) runs the tween on unscaled time, so it keeps moving while Time.timeScale
		// is zero. OnComplete chains the return slide.
		softClipPanel.transform.DOLocalMoveX(cameraWidth, timeToAnimate).SetUpdate(true).OnComplete(MoveToAnotherSide);
	}

	private void MoveToAnotherSide() {
		toRight = !toRight;
		// Registers itself again on completion, so the panel swings between -cameraWidth and
		// cameraWidth with no end.
		softClipPanel.transform.DOLocalMoveX(toRight ? cameraWidth : -cameraWidth, timeToAnimate).SetUpdate(true).OnComplete(MoveToAnotherSide);
	}
           
}
