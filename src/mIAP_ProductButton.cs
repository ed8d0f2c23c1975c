/*
 * Fills a store button: the first space-separated word of info[0] becomes the title, and info[1]
 * becomes the price.
 */
using UnityEngine;
using UnityEngine.UI;

public class mIAP_ProductButton : MonoBehaviour {
	public Text TitleText;
	public Text PriceText;
	public Text CurrencyText;

	public void SetInfo (string[] info) {
		char delimiter = ' ';
		string title = info[0].Split(delimiter)[0];
		TitleText.text = title;

		string price = info[1];
		PriceText.text = price;
	}
}
