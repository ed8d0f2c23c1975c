/*
 * Drives the game-over screen. OnEnable, which Unity runs before the first Start, grants one popup
 * per newly reached best-step and total-step milestone and saves newly unlocked characters. It
 * also refreshes the bonus item and may show an ad or a rating prompt. Start hides the screen's
 * parts and reveals them in two timed steps. OnGiftButton grants the timed 200-gold gift once its
 * timer has run out.
 */
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class mGameOver : MonoBehaviour {
	public GameObject PopupManager;
	public RectTransform PopupRewardGift;
	public RectTransform PopupNewChr;
	public Transform ShopController;
	public GameObject CoinValueText;
	public Text BestRecordText;
	public Text ThisTimeRecordText;
	public GameObject ScoreInfo;
	public GameObject BestTag;
	public GameObject GetFreeCoinButton;
	public GameObject GetGiftButton;
	public GameObject GetBonusButton;
	public GameObject PlayButton;
	public GameObject GetFreeCoinButtonChild;
	public GameObject GetGiftButtonChild;
	public GameObject GetBonusButtonChild;
	/// <summary>
	/// Once true, it blocks the ad branch in OnEnable for as long as it stays set.
	/// </summary>
	public bool isRunnedAd;

	void Start () {
		ScoreInfo.SetActive(false);
		BestTag.SetActive(false);
		GetFreeCoinButton.SetActive(false);
		GetGiftButton.SetActive(false);
		GetBonusButton.SetActive(false);
		GetFreeCoinButtonChild.SetActive(false);
		GetGiftButtonChild.SetActive(false);
		GetBonusButtonChild.SetActive(false);
		PlayButton.SetActive(false);
		// ShowProcedure runs 0.1 s later, and the play button appears 1 s after that.
		Invoke("ShowProcedure",0.1f);
	}

	void ShowProcedure () {
		ScoreInfo.SetActive(true);
		if(PlayData.IsThisTimeBest) {
			BestTag.SetActive(true);
		}
		GetFreeCoinButton.transform.Translate(-1800,0,0);
		GetGiftButton.transform.Translate(-1800,0,0);
		GetBonusButton.transform.Translate(-1800,0,0);
		GetFreeCoinButton.SetActive(true);
		GetGiftButton.SetActive(true);
		GetBonusButton.SetActive(true);

		GetFreeCoinButtonChild.transform.Translate(-1800,0,0);
		GetGiftButtonChild.transform.Translate(-1800,0,0);
		GetBonusButtonChild.transform.Translate(-1800,0,0);
		GetFreeCoinButtonChild.SetActive(true);
		GetGiftButtonChild.SetActive(true);
		GetBonusButtonChild.SetActive(true);

		Invoke("ShowPlayButton",1f);
	}

	void ShowPlayButton () {
		PlayButton.SetActive(true);
	}


	void OnEnable () {

		ScrollRectSnap scrollSnapScr = ShopController.gameObject.GetComponent<ScrollRectSnap>();
		GameObject[] ChrPrefabs = scrollSnapScr.prefab;
		List<int> chrStorage = PlayData.GetChrStoreData();
		int step = PlayData.GetLastStep();
		int bestStepL = PlayData.GetBestStepLast();
		int bestStep = PlayData.GetBestStep();
		int totalStepL = PlayData.GetTotalStepLast();
		int totalStep = PlayData.GetTotalStep();
		int unLock = 0;

		ThisTimeRecordText.text = PlayData.GetLastRecord().ToString();
		BestRecordText.text = bestStep.ToString();

        // 베스트스텝에 대한 보상.
        int BestStepRewardHighest = PlayData.GetHighestBestStepReward();
        int[] BestStepRewardScores = {100, 200, 300, 400, 500, 600, 700, 800, 900, 1000};
        for (int i = 0; i < BestStepRewardScores.GetLength(0); i++)
        {
            int score = BestStepRewardScores[i];
            // Every threshold above the stored highest and at most bestStep fires, in ascending
            // order, so the last value saved is the largest reached: stored 100 with a best of 350
            // rewards 200 and 300 and leaves 300 stored.
            if (BestStepRewardHighest < score && bestStep >= score)
            {
                cPopup cp = new cPopup();
                PlayData.SetHighestBestStepReward(score);

                cp.Panel = PopupNewChr.gameObject;
                cp.Manager = PopupManager;

                // 베스트 스코어 : 0 / ( 100/ 200/ 300 …… 1000위하여 도약에 도달한 경우 신스킨해금하였습니다 메시지를 표시해 주십시오)
                cp.Title = LanguageManager.Instance.GetTextValue("Pop.NewChr");
                cp.Title += "\n";
                cp.Title += LanguageManager.Instance.GetTextValue("Chr.Req.BestHeader");
                cp.Title += score.ToString();
                cp.Title += LanguageManager.Instance.GetTextValue("Chr.Req.BestFooter");
                
				PopupManager.SendMessage("AddPopup", cp);
            }
        }

        //토탈스텝에 대한 보상.
        int TotalStepRewardHighest = PlayData.GetHighestTotalStepReward();
        int[] TotalStepRewardScores = {5000, 10000, 30000, 50000, 100000, 300000, 400000, 500000};
        for (int i = 0; i < TotalStepRewardScores.GetLength(0); i++)
        {
            int score = TotalStepRewardScores[i];
            // Same rule for total steps: stored 5000 with a total of 32000 rewards 10000 and
            // 30000.
            if (TotalStepRewardHighest < score && totalStep >= score)
            {
                cPopup cp = new cPopup();
                PlayData.SetHighestTotalStepReward(score);

                cp.Panel = PopupNewChr.gameObject;
                cp.Manager = PopupManager;

                // 테이탈스텝＿0 / ( 5000/ 10000/ 30000 …… 500000 도약에 도달한 경우 신스킨해금하였습니다 메시지를 표시해 주십시오)
                cp.Title = LanguageManager.Instance.GetTextValue("Pop.NewChr");
                cp.Title += "\n";
                cp.Title += LanguageManager.Instance.GetTextValue("Chr.Req.TotalHeader");
                cp.Title += score.ToString();
                cp.Title += LanguageManager.Instance.GetTextValue("Chr.Req.TotalFooter");

                PopupManager.SendMessage("AddPopup", cp);
            }
        }


		for (int i=0; i < ChrPrefabs.GetLength(0); i++) {
			CharacterData chr = ChrPrefabs[i].GetComponent<CharacterData>();
			int id = chr.id;
			// A character unlocks when either requirement is positive and met; an unmet total-step
			// requirement still lets a met best-step requirement unlock it. Characters with
			// neither requirement set are skipped.
			if(chr.reqTotalStep > 0 && chr.reqTotalStep <= totalStep) {
				if(!PlayData.IsHaveChr(id)) {
					unLock++;
					chrStorage.Add(id);
				}
			} else if(chr.reqBestStep > 0 && chr.reqBestStep <= bestStep) {
				if(!PlayData.IsHaveChr(id)) {
					unLock++;
					chrStorage.Add(id);
				}
			} else {
				continue;
			}
		}

		// Storage is written only when something new was added.
		if(unLock > 0) {
			PlayData.SetChrStoreData(chrStorage);
		}

		// GameObject.Find returns only active objects, so this needs an active object named
		// BonusItem.
		GameObject.Find("BonusItem").SendMessage("SetStatus");

		int playCount = PlayData.GetPlayCount();
		// Ads fall on every tenth play from 10 up, and the rating prompt on 31, 62, 93 and so on.
		// On a play matching both, such as 310, the ad wins unless one already ran here.
		if (playCount>1 && playCount % 10 == 0 && !isRunnedAd) {
			isRunnedAd=true;
			mUnityAds.ShowAd();
		
		}
		else if (playCount > 30 && playCount % 31 == 0) {
			NPBinding.Utility.RateMyApp.AskForReviewMyWay ();
		}
	}

	public void Refresh () {

	}


	public void OnClickPopupNewChr () {
		PopupNewChr.gameObject.SetActive(false);
	}

	public void OnClickPopupRewardGift () {
		PopupRewardGift.gameObject.SetActive(false);

		GetGiftButton.SendMessage("HideBox");
	}

	/// <summary>
	/// Acts only once the remaining time is zero or less: it credits the gold, animates the coin
	/// text to the new total, restarts the gift timer and disables the button.
	/// </summary>
	public void OnGiftButton (GameObject GiftButton) {
		int seconds = PlayData.GetRemainGiftTimeSeconds();
		print("remainSeconds: " + seconds);
		if(seconds <= 0) {
			cPopup cp = new cPopup();
			cp.Panel = PopupRewardGift.gameObject;
			cp.Manager = PopupManager;
			cp.Title = LanguageManager.Instance.GetTextValue("Pop.TimeBonusReward");
			cp.Gold = 200;
			PopupManager.SendMessage("AddPopup", cp);

			PlayData.AddGold(200);

			CoinValueText.SendMessage("DoChangeValueAnimation", PlayData.GetGold());

			PlayData.InitLastGiftTime();

			GiftButton.SendMessage("StartRefresh");

			GiftButton.GetComponent<Button>().interactable = false;
		}
	}
}
