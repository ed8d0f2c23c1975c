/*
 * Plays a timed bonus-box sequence that awards a random coin amount. StartBonusMode clears the
 * counter, and Invoke delays lead to SetPlayOn. SetPlayOn chains DOTween tweens through their
 * OnComplete callbacks: spin, shrink, shake, swap to the open model, pop, then particles and the
 * award. SetPlayFinish is invoked one second after the award; it passes CoinValue to PlayData and
 * shows the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class mBonusStage : MonoBehaviour {
	public GameObject UiManagerObject;
	public float ReadySeconds = 0.3f;
	public Camera ParticleTargetCamera;
	public ParticleSystem CoinParticle;
	public ParticleSystem OpenParticle;
	public GameObject Player;
	public GameObject PlayerContainer;

	public GameObject BonusBox;
	public GameObject BonusBoxDefault;
	public GameObject BonusBoxOpen;

	public float BoxRotateCount = 3;
	public float BoxRotateDuration = 1;
	public Ease BoxRotateEasing = Ease.InOutBack;

	public float ShakeDuration = 0.2f;
	public float ShakeStrength = 100;
	public float Randomness = 1;
	public int ShakeVibrato = 5;

	public GameObject BonusPopup;

	public GameObject CoinObject;
	public Text CoinValueText;

	private AudioSource AudioPlayer;
	private bool isPlay = false;
	private bool isOpened = false;
	private int CoinValue = 0;

	private mPlayer playerScr;
	private Vector3 PosPlayer;
	private Vector3 PosDest;
	private Vector3 PosBonusBox;
	private Vector3 ScaleBonusBox;
	// Use this for initialization
	void Awake () {
		PosDest = new Vector3(-108, -287.5f, -251.6f);
		PosBonusBox = BonusBox.transform.localPosition;
		// Read once, so the 0.8x and 1.3x tweens in SetPlayOn stay relative to the original size
		// rather than compounding on a repeat run.
		ScaleBonusBox = BonusBox.transform.localScale;

		isPlay = false;
		CoinValue = 0;

		CoinParticle.Stop();
		CoinParticle.loop = false;

		BonusBox.SetActive(false);

		CoinValueText.text = string.Empty;

		AudioPlayer = GetComponent<AudioSource>();
	}

	void IncreaseCoinValue () {
		CoinValue++;
		CoinValueText.text = CoinValue.ToString();

		UiManager.IncreasCountEfx(CoinValueText.gameObject);
	}

	/// <summary>
	/// The box appears 0.1 s plus ReadySeconds after this call, which is 0.4 s with the defaults.
	/// </summary>
	void StartBonusMode() {
		isPlay = false;

		CoinValue = 0;
		CoinValueText.text = string.Empty;

		Invoke("ShowReadyParticle", 0.1f);
	}

	void ShowReadyParticle() {
		isPlay = false;
		Invoke("SetPlayOn", ReadySeconds);
	}

	void SetPlayOn() {
		isPlay = true;

		BonusBox.SetActive(true);

		Vector3 newRot = new Vector3(BonusBox.transform.localRotation.x, BonusBox.transform.localRotation.y + 360f * BoxRotateCount, BonusBox.transform.localRotation.z);
		// FastBeyond360 keeps all BoxRotateCount turns instead of taking the shortest path to the
		// same angle; 3 turns give 1080 degrees.
		BonusBoxDefault.transform.DOLocalRotate(newRot, BoxRotateDuration, RotateMode.FastBeyond360).SetEase(BoxRotateEasing).OnComplete( () => {
			AudioPlayer.Play();
			BonusBox.transform.DOScale(new Vector3(ScaleBonusBox.x * 0.8f,ScaleBonusBox.y * 0.8f,ScaleBonusBox.z * 0.8f),0.3f).OnComplete ( ()=>{
				// The open model is swapped in only after this 2 s shake ends.
				BonusBox.transform.DOPunchPosition(new Vector3(20,0,0), 2,20,0,false).OnComplete( () => {
					BonusBoxDefault.SetActive(false);
					BonusBoxOpen.SetActive(true);

					BonusBox.transform.DOScale(new Vector3(ScaleBonusBox.x * 1.3f,ScaleBonusBox.y * 1.3f,ScaleBonusBox.z * 1.3f),0.1f).SetEase(Ease.OutSine).OnComplete ( ()=>{
						BonusBox.transform.DOScale(new Vector3(ScaleBonusBox.x, ScaleBonusBox.y, ScaleBonusBox.z), 0.1f);
					});

					CoinParticle.gameObject.SetActive(true);
					CoinParticle.Play();

					OpenParticle.gameObject.SetActive(true);
					OpenParticle.Play();

					// int Random.Range excludes the upper bound, so the award is 300 to 499;
					// IncreaseCoinValue adds its last coin and shows it.
					CoinValue = Random.Range(300, 500) - 1;
					IncreaseCoinValue();

					Invoke("SetPlayFinish", 1.0f);
				});
			});
		});
	}

	/// <summary>
	/// Runs one second after the award, so CoinValue here is the final amount already shown in
	/// CoinValueText.
	/// </summary>
	void SetPlayFinish () {
		PlayData.SetGettedBonusCoin(CoinValue);
		BonusBoxDefault.SetActive(false);
		BonusBoxOpen.SetActive(false);
		BonusPopup.SetActive(true);
	}
}
