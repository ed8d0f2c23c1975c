/*
 * At Start, picks a SmartLocalization language from the device language: Korean and Japanese get
 * their own codes, all three Chinese values share zh-CHS, and any other language falls back to en.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class mLocalization : MonoBehaviour {
	public LanguageManager LocManager;

	// Use this for initialization
	void Start () {
		LocManager = LanguageManager.Instance;
		switch (Application.systemLanguage)
		{
		case SystemLanguage.Korean:
			LocManager.ChangeLanguage("ko-KR");
			break;
		case SystemLanguage.Japanese:
			LocManager.ChangeLanguage("ja-JP");
			break;
		case SystemLanguage.Chinese:
			LocManager.ChangeLanguage("zh-CHS");
			break;
		case SystemLanguage.ChineseSimplified:
			LocManager.ChangeLanguage("zh-CHS");
			break;
		case SystemLanguage.ChineseTraditional:
			LocManager.ChangeLanguage("zh-CHS");
			break;
		default:
			LocManager.ChangeLanguage("en");
			break;			
		}
	}
}
