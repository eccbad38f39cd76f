/*
 * Shows a one-time founder pop-up and steps through its pages. SetFounderType maps a player type
 * to a founder tier. Once the menu camera sequence reports that the menu is in, Update shows the
 * pop-up for a tier other than None, but only if it was not shown before, and records the showing
 * in PlayerPrefs. Each button press runs a coroutine that plays a curve animation, waits, and then
 * swaps the visible page in objs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class F2P_PopUpHandler : MonoBehaviour {

    bool hasShown = false;
    public static F2P_PopUpHandler instance;
    public bool isFounder = true;
    FounderType founderType;
    public Action<FounderType> showAction;
    int current = 0;
    public GameObject[] objs;
    bool isAnim;
    public enum FounderType
    {
        None,
        Founder,
        PayedFounder
    }

    public void SetFounderType(PlayerType typeToSet)
    {
        switch (typeToSet)
        {
            case (PlayerType.TABG_FreePack):
                founderType = FounderType.None;
                break;
            case (PlayerType.TABG_Premium_Pack):
                founderType = FounderType.PayedFounder;
                break;
            case (PlayerType.TABG_Founders_Pack):
                founderType = FounderType.Founder;
                break;
            default:
                founderType = FounderType.None;
                break;
        }
    }

	private void Awake()
	{
        instance = this;
    }
    void Start()
    {
        // A stored 1 means an earlier session already showed the pop-up, so Update returns early
        // from then on.
        hasShown = PlayerPrefs.GetInt("FoundersShown", 0) == 1;
    }

    void Update()
    {
        if (founderType == FounderType.None) return;
        if (hasShown) return;
        if (MenuCamSequence.instance.MenuIsIn())
        {
            Show();
        }
    }

    void Show()
    {
        PlayerPrefs.SetInt("FoundersShown", 1);
        showAction?.Invoke(founderType);
        hasShown = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }
    public void PressButton()
	{
        // isAnim drops presses while a page change is still running, so current advances by one
        // step per finished coroutine.
        if (isAnim) return;
        StartCoroutine(IPressButton());
	}
    IEnumerator IPressButton()
	{
        isAnim = true;
        // The step count chooses the animation: step 1 boops, step 2 boops only for PayedFounder
        // and plays out for every other tier, and step 3 plays out.
        current++;
        if (current == 1)
		{
            GetComponentInChildren<CurveAnimation>().PlayBoop();
        }
        if (current == 2)
		{
            if(founderType == FounderType.PayedFounder)
			{
                GetComponentInChildren<CurveAnimation>().PlayBoop();
            }
            else
			{
                GetComponentInChildren<CurveAnimation>().PlayOut();
            }
        }
        if (current == 3)
		{
            GetComponentInChildren<CurveAnimation>().PlayOut();
        }
        // Waits 0.4 / 2.4, about 0.167 s of unscaled time, so the pages still change when the time
        // scale is zero.
        yield return new WaitForSecondsRealtime(0.4f / 2.4f);
        if(current == 1)
		{
            objs[0].SetActive(false);
            objs[1].SetActive(true);
        }
        if (current == 2)
        {
            objs[1].SetActive(false);
            objs[2].SetActive(true);
        }
        isAnim=false;
    }
}
