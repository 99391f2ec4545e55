/*
 * Fills one leaderboard prize row from a JSON entry whose key is the first position it covers. It
 * picks a background and a position label. It then shows each reward group only when its data is
 * present: three currency amounts, a card piece and pilots. Labels are filled straight from the
 * JSON values.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrizeSlot : MonoBehaviour
{
    public UnityEngine.UI.Text  lblPosition;
    public UnityEngine.UI.Image bg;

    public JSONClass            data;

    public Sprite[]             bgs;

    public GameObject           pieceRoot;
    public CardPiece            piece;

    public GameObject           creditsRoot;
    public UnityEngine.UI.Text  lblCredits;

    public GameObject           titaniumRoot;
    public UnityEngine.UI.Text  lblTitanium;

    public GameObject           uraniumRoot;
    public UnityEngine.UI.Text  lblUranium;

    public GameObject           pilotsRoot;
    public UnityEngine.UI.Image pilotImage;
    public UnityEngine.UI.Text  lblPilotAmount;

    public void Init(int position, KeyValuePair<string, JSONClass> kp)
    {
        JSONClass   prizeData       = kp.Value;
        int         prizePosition   = int.Parse(kp.Key);
        int         prizeMaxPosition= prizeData["position_max"].AsInt;
        data = prizeData;

        // Positions below the sprite count get their own background, and the rest share the last
        // sprite and may show a range. With four sprites, key "2" uses bgs[1] and label "2", while
        // key "11" with position_max 20 uses bgs[3] and label "11 - 20".
        if (prizePosition < bgs.Length)
        {
            bg.sprite = bgs[prizePosition - 1];
            lblPosition.text = prizePosition.ToString();
        }
        else
        {
            bg.sprite = bgs[bgs.Length - 1];
            if (prizePosition != prizeMaxPosition)
            {
                lblPosition.text = string.Format("{0} - {1}", prizePosition, prizeMaxPosition);
            }
            else
            {
                lblPosition.text = prizePosition.ToString();
            }
        }

        // The number is visible only when the row's position argument is above 3, whatever the
        // prize key says.
        lblPosition.gameObject.SetActive(position > 3);

        //credits?
        creditsRoot.gameObject.SetActive(prizeData["c"].AsInt != 0);
        lblCredits.text = prizeData["c"].Value;

        //titanium?
        titaniumRoot.gameObject.SetActive(prizeData["t"].AsInt != 0);
        lblTitanium.text = prizeData["t"].Value;

        //uranium?
        uraniumRoot.gameObject.SetActive(prizeData["u"].AsInt != 0);
        lblUranium.text = prizeData["u"].Value;

        //pieces
        if (prizeData["pieces"].Count > 0)
        {
            pieceRoot.gameObject.SetActive(true);

            piece.Init(PlayerTitanPart.CreateUselessTitanPart(prizeData["pieces"].AsObject), null, false, 0.3f, 0f);

        }
        else
            pieceRoot.gameObject.SetActive(false);

        //pilots
        if (prizeData["pilots"].Count > 0)
        {
            pilotsRoot.gameObject.SetActive(true);
            // Every pilot writes into the same image and label, so the last entry enumerated is
            // the one that shows.
            foreach (KeyValuePair<string, JSONNode> pilot in prizeData["pilots"].AsObject)
            {
                pilotImage.sprite       = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot.Key, true);
                lblPilotAmount.text     = pilot.Value;
            }
        }
        else
            pilotsRoot.gameObject.SetActive(false);
    }
}
