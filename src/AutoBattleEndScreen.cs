/*
 * Reveals an auto-battle's rewards one at a time with a sound, a punch-scale and a waitValue pause
 * between steps. Init hides every element and starts the Sequence coroutine. Sequence credits
 * titanium and uranium, shows each titan with its share of XP, then the first titan part, the
 * resources, the first pilot card and the artifacts, which it adds to the player as they appear.
 * The collect button appears only after the last step. CollectPressed saves and closes the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoBattleEndScreen : MonoBehaviour
{
    public GameObject rootPieces;
    public GameObject rootTitans;
    public GameObject[] arArtifacts;
    public GameObject collectButtonObj;
    public Button btnCollect;
    public Text lblTitanium;
    public Text lblUranium;
    public GameObject imgTitanium;
    public GameObject imgUranium;
    public GameObject rootPilot;
    public UIPilotCard pilotCard;
    public GameObject panelNoRewards;
    public PVE_AutoBattleResultData data;
    
    /// <summary>
    /// Pause in seconds between reveal steps.
    /// </summary>
    private float waitValue = 1;

    private void OnDestroy()
    {
        collectButtonObj = null;
        lblTitanium = null;
        lblUranium = null;
        imgTitanium = null;
        imgUranium = null;
        rootPilot = null;
        pilotCard = null;
        panelNoRewards = null;
        rootPieces = null;
        rootTitans = null;
        data = null;
        CleanUpUtils.CleanUp(ref arArtifacts);
    }
    /// <summary>
    /// The caller must activate this object first, because Init starts a coroutine.
    /// </summary>
    public void Init(PVE_AutoBattleResultData aData)
    {

        // A null result is ignored and the screen stays as it was.
        if (aData == null) return;

        this.data = aData;

        //deactivate everything
        foreach (GameObject go in this.arArtifacts) go.gameObject.SetActive(false);
        for (int i = 0; i < this.rootTitans.transform.childCount; i++)
        {
            this.rootTitans.transform.GetChild(i).gameObject.SetActive(false);
        }
        this.rootPieces.gameObject.SetActive(false);
        this.rootTitans.SetActive(false);
        this.imgTitanium.gameObject.SetActive(false);
        this.imgUranium.gameObject.SetActive(false);
        this.rootPilot.gameObject.SetActive(false);
        this.btnCollect.gameObject.SetActive(false);

        StartCoroutine(Sequence());
        this.panelNoRewards.gameObject.SetActive(false);
    }

    /// <summary>
    /// Titanium and uranium are credited before the first pause, so they count even if the screen
    /// is closed or destroyed mid-sequence.
    /// </summary>
    IEnumerator Sequence()
    {
        this.collectButtonObj.SetActive(false);

        //Add automatically T & U
        PlayerManager.Instance.player.AddResources(this.data.t, this.data.u, 0, false, "old_autobattle", "old_autobattle", false);

        //init artifacts
        foreach (GameObject go in this.arArtifacts)
        {
            go.gameObject.SetActive(false);
        }

        //init titans
        int xpPerTitan = Mathf.RoundToInt((float)(this.data.xp / this.data.titans.Count));
        // XP is shared by integer division before rounding. For example, 100 XP over 3 titans
        // gives 33 each. Child slots past the team size are hidden without a pause.
        this.rootTitans.SetActive(true);
        for (int i = 0; i < this.rootTitans.transform.childCount; i++)
        {
            GameObject go = this.rootTitans.transform.GetChild(i).gameObject;
            if (i < this.data.titans.Count)
            {
                go.gameObject.SetActive(true);
                go.GetComponent<AutoBattleResultTitan>().Init(this.data.titans[i], xpPerTitan);
                SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
                iTween.PunchScale(go, Vector3.one * 1.5f, 0.5f);
                yield return new WaitForSeconds(waitValue);
            }
            else
            {
                go.gameObject.SetActive(false);
            }

        }

        //init pieces
        this.rootPieces.gameObject.SetActive(this.data.titanParts.Count != 0);
        // Only the first titan part is displayed.
        if (this.data.titanParts.Count != 0)
        {
            this.rootPieces.gameObject.SetActive(true);
            rootPieces.GetComponent<CardPiece>().Init(this.data.titanParts[0],null,false,0.3f,0);
            // The part is added here only if the player has no part with this uid yet.
            if (!PlayerManager.Instance.player.GetTitanParts().ContainsKey(this.data.titanParts[0].uid))
            {//if we do not have this type of piece - add it!
                bool dummy = false;
                PlayerManager.Instance.player.AddTitanPart(this.data.titanParts[0],ref dummy);
            }
            SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
            iTween.PunchScale(this.rootPieces, Vector3.one * 0.9f, 0.5f);
            yield return new WaitForSeconds(waitValue);
        }
        else
        {
            this.rootPieces.gameObject.SetActive(false);
        }

        //init u
        this.imgUranium.gameObject.SetActive(true);
        // Uranium is shown before titanium, each with its own pause.
        this.lblUranium.text = Tools.GetFormatedNumberString(this.data.u);
        SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
        iTween.PunchScale(this.lblUranium.gameObject, Vector3.one * 1.5f, 0.5f);
        yield return new WaitForSeconds(waitValue);

        //init ti
        this.imgTitanium.gameObject.SetActive(true);
        this.lblTitanium.text = Tools.GetFormatedNumberString(this.data.t);
        iTween.PunchScale(this.lblTitanium.gameObject, Vector3.one * 1.5f, 0.5f);
        SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
        yield return new WaitForSeconds(waitValue);

        //init pilot card
        if (this.data.pilotCards.Count > 0)
        {
            this.rootPilot.gameObject.SetActive(true);
            this.pilotCard.Init(this.data.pilotCards[0], 1, false);
            SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
            iTween.PunchScale(this.rootPilot, Vector3.one * 0.9f, 0.5f);
            yield return new WaitForSeconds(waitValue);
        }
        else
        {
            this.rootPilot.gameObject.SetActive(false);
        }

        //init artifact
        for (int i = 0; i < this.arArtifacts.LongLength; i++)
        {
            GameObject art = this.arArtifacts[i];

            // Each artifact fills one slot and is saved to the player as it is revealed. Unused
            // slots are hidden.
            if (i < this.data.artifacts.Count)
            {
                art.gameObject.SetActive(true);
                art.GetComponent<ArtifactIcon>().Init(this.data.artifacts[i]);
                //save new artifacts in player
                PlayerManager.Instance.player.AddArtifact(this.data.artifacts[i]);

                SoundManager.instance.playSound(Sounds.SID_ENDPANEL_REWARDS);
                iTween.PunchScale(art, Vector3.one * 1.5f, 0.5f);

                yield return new WaitForSeconds(waitValue);
            }
            else
            {
                art.gameObject.SetActive(false);
            }

        }
        // The no-rewards panel shows only when no artifact, pilot card or titan part was won.
        // Resources and XP do not count.
        this.panelNoRewards.gameObject.SetActive(this.data.artifacts.Count == 0 && this.data.pilotCards.Count == 0 && this.data.titanParts.Count == 0);
        this.collectButtonObj.SetActive(true);
        this.btnCollect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Saves the player and refreshes the top bar before the screen closes.
    /// </summary>
    public void CollectPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.CONFIRM);
        MegaManager.Instance.UpdateTopBar();
        PlayerManager.Instance.player.SaveData();
        this.gameObject.SetActive(false);
    }
}
