/*
 * Shows the stage-clear screen. One of three Open overloads fills in a reward panel (no reward, a
 * box, or coin, cash and token amounts), turns on the Canvas and Animator cached in Awake, and
 * passes the amounts to RoutineStart. RoutineStart launches four coroutines that run side by side:
 * one animates the level and experience bar, and three count the coin, cash and token labels up
 * from the GameManager totals to those totals plus the reward. Awake must run before any Open,
 * because Open uses the cached components.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using ScottGarland;

public class ClearCanvas : MonoBehaviour
{
	public Text						uiTitle;

	private Animator						anim;
	private Canvas							canvas;

	public GameObject						challengeBoxReward;
	public GameObject						challengeNoneReward;
	public GameObject						storyReward;
	public GameObject[]						btnsNextOther;
	public GameObject						btnNext;
	public Text								storyRewardCoin;
	public Text								storyRewardDia;
	public Text								storyRewardMaskToken;
	public GameObject						rewardCoinWrap;
	public GameObject						rewardDiaWrap;
	public GameObject						rewardMaskTokenWrap;
	public Image							rewardBoxIcon;
	public Text								rewardBoxName;
	public Button							btnBoxInfo;
	public BoxInfo							boxInfo;
	public Slider							expSlider;
	public Text								textLevel;
	public Text								textExpRate;
	public Slider							prevExpSlider;
	public Text								textCoin;
	public Text								textDia;
	public Text								textToken;

	/// <summary>
	/// Every coroutine below reuses these yield objects instead of creating one at each pause.
	/// </summary>
	private readonly WaitForSeconds wait1000 = new WaitForSeconds(1.0f);
	private readonly WaitForSeconds wait500 = new WaitForSeconds(0.5f);
	private readonly WaitForSeconds wait050 = new WaitForSeconds(0.05f);


	// MARK : Awake
	void Awake()
	{
		this.anim = GetComponent<Animator>();
		this.canvas = GetComponent<Canvas>();
	}

	public void Set(string title)
	{
		// The title is followed by a space and the localized string with id 78.
		uiTitle.text = string.Format("{0} {1}", title, LocalizeManager.instance.GetString(78));
	}

	public void HideNextOtherBtns()
	{
		// Every element must be assigned; a null entry would throw here.
		for (int a = 0; a < btnsNextOther.Length; a++)
		{
			btnsNextOther[a].SetActive(false);
		}
	}
	
	// MARK : Start
	public void Open()
	{
		// With all amounts zero, each counter starts and ends on the current total.
		challengeNoneReward.SetActive(true);
		this.anim.enabled = true;
		this.canvas.enabled = true;
		RoutineStart(0, 0, 0, (BigInteger)0);
	}

	// MARK : Start
	public void Open(DataObtainBox box)
	{
		rewardBoxIcon.sprite = box.Data.sprite;
		rewardBoxName.text = box.Data.name;
		// Clearing the old listeners first stops repeated opens from stacking handlers for earlier
		// boxes; the lambda captures this box.
		btnBoxInfo.onClick.RemoveAllListeners();
		btnBoxInfo.onClick.AddListener(() =>
		{
			boxInfo.SetForOther(box);
		});

		// At challenge level 300 the next button is hidden.
		if (DataChallenge.CurrentLevel == 300)
		{
			btnNext.SetActive(false);
		}
		
		challengeBoxReward.SetActive(true);
		this.anim.enabled = true;
		this.canvas.enabled = true;
		RoutineStart(0, 0, 0, BigInteger.zero);
	}
	
	// MARK : Start
	public void Open(long coin, int cash, int mToken, BigInteger exp)
	{
		// A reward wrap is activated only for a nonzero amount, and nothing here deactivates it
		// again.
		if (coin != 0)
		{
			rewardCoinWrap.SetActive(true);
			storyRewardCoin.text = LocalizeManager.GetNumText(coin);
		}
		if (cash != 0)
		{
			rewardDiaWrap.SetActive(true);
			storyRewardDia.text = cash.ToString("N0");
		}
		if (mToken != 0)
		{
			rewardMaskTokenWrap.SetActive(true);
			storyRewardMaskToken.text = mToken.ToString("N0");	
		}
		storyReward.SetActive(true);
		this.anim.enabled = true;
		this.canvas.enabled = true;
		RoutineStart(coin, cash, mToken, exp);
	}

	private void RoutineStart(long coin, int dia, int token, BigInteger exp)
	{
		StartCoroutine(RoutineExp(exp));
		// Each count runs from the GameManager total now to that total plus the reward; the
		// overload used depends on the argument types.
		StartCoroutine(RoutineGoods(GameManager.Instance.Coin, GameManager.Instance.Coin + coin, textCoin));
		StartCoroutine(RoutineGoods(GameManager.Instance.Cash, GameManager.Instance.Cash + dia, textDia));
		StartCoroutine(RoutineGoods(GameManager.Instance.TrollToken, GameManager.Instance.TrollToken + token, textToken));
	}

	IEnumerator RoutineGoods(long prev, long current, Text view)
	{
		view.text = LocalizeManager.GetNumText(prev);
		yield return wait500;
		int tCount = 0;
		// Totals above half of coinMaxValue are eased with a per-frame Lerp over 0.5 seconds;
		// smaller ones halve the gap every 0.05 seconds.
		if (current > GameManager.Instance.coinMaxValue * 0.5f)
		{
			// big
			float nowTime = 0f;
			float maxTime = 0.5f;
			
			long _coinView = prev;
			while (nowTime < maxTime)
			{
				nowTime += Time.deltaTime;
				_coinView = (long)Mathf.Lerp((float)_coinView, (float)current, nowTime / maxTime);
				view.text = LocalizeManager.GetNumText(_coinView);
				// This beeps on steps 3, 8, 13 and so on, once every five steps.
				if (tCount % 5 == 3)
				{
					GameManager.Instance.audioBeep.Play();
				}
				tCount++;
				yield return null;
			}
		}
		else
		{
			// small
			while (prev != current && Math.Abs(prev - current) > 5 && tCount < 60)
			{
				prev = (prev + current) / 2;
				view.text = LocalizeManager.GetNumText(prev);
				if (tCount % 5 == 3)
				{
					GameManager.Instance.audioBeep.Play();
				}
				tCount++;
				yield return wait050;
			}
		}
		// Whichever branch ran, the label ends on the exact target.
		view.text = LocalizeManager.GetNumText(current);
	}
	
	IEnumerator RoutineGoods(int prev, int current, Text view)
	{
		view.text = prev.ToString("N0");
		yield return wait500;
		int tCount = 0;
		// Uses the same halving with a gap limit of 2. For example, 0 toward 10 shows 5, 7 and 8,
		// then the last line writes 10.
		while (prev != current && Math.Abs(prev - current) > 2 && tCount < 60)
		{
			prev = (prev + current) / 2;
			view.text = prev.ToString("N0");
			// This beeps on steps 1, 6, 11 and so on.
			if (tCount % 5 == 1)
			{
				GameManager.Instance.audioBeep.Play();
			}

			tCount++;
			yield return wait050;
		}
		view.text = current.ToString("N0");
	}

	IEnumerator RoutineExp(BigInteger plusExp)
	{
		var prevExp = GameManager.Instance.Exp;
		var prevLevel = GameManager.Instance.Level;
		var currentExp = BigInteger.Add(prevExp, plusExp);
		var currentLevel = GameManager.Instance.GetLevel(currentExp);
		float remainRate = GameManager.Instance.ExpRate(prevLevel);
		float currentRemainRate = GameManager.Instance.ExpRateByLevel(currentExp, currentLevel);
		this.expSlider.value = remainRate;
		this.prevExpSlider.value = remainRate;
		textLevel.text = $"Lv.{prevLevel}";
		textExpRate.text = remainRate.ToString("P1");
		// While the bar is on the player's old level, the slider holding the old rate is drawn on
		// top of expSlider, so the previous fill stays visible over the growing one.
		this.prevExpSlider.transform.SetAsLastSibling();
		yield return wait1000;
		GameManager.Instance.audioLeveGauge.Play();
		while (prevLevel < currentLevel)
		{
			// Each step closes 20% of the gap to full, so 0.5 becomes 0.6, then 0.68, then 0.744,
			// and so on until it passes 0.99.
			while (remainRate < 0.99f)
			{
				remainRate = Mathf.Lerp(remainRate, 1.0f, 0.2f);
				this.expSlider.value = remainRate;
				textExpRate.text = remainRate.ToString("P1");
				yield return wait050;
			}
			prevLevel++;
			textLevel.text = $"Lv.{prevLevel}";
			remainRate = 0.0f;
			this.expSlider.value = remainRate;
			textExpRate.text = remainRate.ToString("P1");
			// After a level-up the old fill no longer applies, so expSlider is moved on top.
			this.expSlider.transform.SetAsLastSibling();
		}

		// Eases toward the final rate until it is within 0.004, then snaps to it; if the final
		// rate is below the current one, the loop is skipped.
		while (currentRemainRate - remainRate >= 0.004f)
		{
			remainRate = Mathf.Lerp(remainRate, currentRemainRate, 0.2f);
			this.expSlider.value = remainRate;
			textExpRate.text = remainRate.ToString("P1");
			yield return wait050;
		}

		remainRate = currentRemainRate;
		this.expSlider.value = remainRate;
		textExpRate.text = remainRate.ToString("P1");
	}
	
}
