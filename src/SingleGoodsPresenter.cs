/*
 * Shows one shop item: its price, quantity and button background, plus an optional currency icon
 * and no-connection overlay. All the Init overloads end in the string form, which clears the
 * offline look and writes the labels. IsActive is read back from the background sprite that
 * UpdateEnable sets.
 */
using UnityEngine;

public class SingleGoodsPresenter : MonoBehaviour 
{
	[SerializeField]
	private UILabel price;
    [SerializeField]
    private UILabel quantity;
	[SerializeField]
	private UISprite buttonBG;
    [SerializeField]
    private UISprite currencyIcon;
    [SerializeField]
    private GameObject noConnection;
    [SerializeField]
    private UIBasicSprite image;

	private int _savePrice;
	private int _saveQuantity;

	public int Price { get { return _savePrice; } }
	public int Quantity { get { return _saveQuantity; } }

	public bool IsActive { get { return buttonBG.spriteName=="button_long_inner"; } }


    /// <summary>
    /// Offline state. The overlay and the dimmed image apply only when the overlay exists; the gray
    /// button and hidden labels always apply.
    /// </summary>
    public void SetErrorConnection()
    {
        if (noConnection != null)
        {
            noConnection.gameObject.SetActive(true);
            image.color = new Color(0.2f, 0.2f, 0.2f);
        }
        buttonBG.spriteName = "button_long_gray";
        quantity.gameObject.SetActive(false);
        price.gameObject.SetActive(false);
    }

	public void Init(int price, string quantity)
	{
		Init(price.ToString(),quantity);
	}

	public void Init(string price, int quantity)
	{
		Init(price,quantity.ToString());
	}

	/// <summary>
	/// The only overload that records the numbers; the others leave Price and Quantity as they
	/// were.
	/// </summary>
	public void Init(int price, int quantity)
	{
		_savePrice=price;
		_saveQuantity=quantity;
		Init(price.ToString(),quantity.ToString());
	}

	public void Init(string price, string quantity)
	{
        if (noConnection != null)
        {
            noConnection.gameObject.SetActive(false);
            image.color = Color.white;
        }
        this.quantity.gameObject.SetActive(true);
        this.price.gameObject.SetActive(true);
        this.price.text = price;
		// Quantity gets an x prefix, so 5 becomes "x5".
		this.quantity.text = "x"+quantity;
	}

	public void UpdateEnable(bool enable)
	{
		buttonBG.spriteName=enable?"button_long_inner":"button_long_gray";

		if(currencyIcon!=null)
		{
			currencyIcon.color=enable?Color.white:Color.gray;
		}
	}
}
