/*
 * Shows one pilot slot in the academy selector: the pilot photo, a locked overlay, one medal, and
 * a background that tells whether the pilot suits the given titan. An empty pilot name shows the
 * empty placeholder instead. While inSelector is true, the slot scales up each frame as it nears
 * the controller's snap center, and presses are passed to the controller. Refresh reads ownership
 * and medals from the player's pilots, so it can run again after that data changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewAcademyPilot : MonoBehaviour
{



    public GameObject locked;
    public Image img;
    public GameObject[] medals;



    public string pilot;

    private UIAcademyPilotsPanel controller;

    public Vector3 initialPos;

    public GameObject empty;

    public GameObject root;

    public bool inSelector=true;


    public Image bgNormal;
    public Image bgBest;
    public Image bgWorst;
    public void Init(string aPilot, UIAcademyPilotsPanel aController, bool aInSelector = true, Titan titan=null)
    {
        controller = aController;
        inSelector = aInSelector;
        pilot = aPilot;
        // The local position is recorded when Init runs, before any later movement.
        initialPos = this.transform.localPosition;
        


        if (string.IsNullOrEmpty(aPilot))
        {
            empty.gameObject.SetActive(true);
            root.gameObject.SetActive(false);
        }
        else
        {
            PilotData pilotData = GameDataManager.Instance.pilots[pilot];

            // The three backgrounds are optional and null-checked. The best one shows when the
            // titan's id is in the pilot's good list, the worst one when it is in the bad list,
            // and the normal one when there is no titan or the id is in neither list.
            if(bgNormal != null){
                bgNormal.gameObject.SetActive(titan == null || (!pilotData.badTitans.Contains(titan.titanData.id) && !pilotData.goodTitans.Contains(titan.titanData.id)) );
            }
            if(bgBest != null){
                bgBest.gameObject.SetActive(titan != null && pilotData.goodTitans.Contains(titan.titanData.id));
            }
            if(bgWorst != null){
                bgWorst.gameObject.SetActive(titan != null && pilotData.badTitans.Contains(titan.titanData.id));
            }

            empty.gameObject.SetActive(false);
            root.gameObject.SetActive(true);
            img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot, true);            
            UIHelper.SetNativeSizeEx(img, EUIHelperImageSize.NativeSize);

            Refresh();
        }
    }

    public void Pressed()
    {
        if (!inSelector)
            return;
        controller.PilotPressed(this.gameObject);
    }
    void OnDestroy()
    {
        locked = null;
        CleanUpUtils.CleanUp(ref img);
        medals = null;
        controller = null;
    }
    public void ClearSelected()
    {
    }
    void Update()
    {
        if (inSelector)
            UpdatePosition();
    }
    void UpdatePosition()
    {
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, this.transform.position);
        // Only the vertical screen distance to the snap center counts. Slots within 150 pixels
        // grow as they get closer.
        Vector2 center = RectTransformUtility.WorldToScreenPoint(Camera.main, controller.snap.center.transform.position);

        float distToCenter = pos.y - center.y;
        // perc goes from 1 at the center to 0 at 150 pixels or more away. At 75 pixels perc is
        // 0.5, and the scale comes out at 0.625, between 0.5 and 0.75.
        float perc = 1 - Mathf.Clamp(Mathf.Abs(distToCenter) / 150, 0, 1);

        Vector3 scale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one * 0.75f, perc);
        transform.transform.localScale = scale;
    }
    public void Refresh()
    {
        bool unlocked = PlayerManager.Instance.player.pilots.ContainsKey(pilot);
        // pp is read only when the player owns the pilot; the medal test below checks unlocked
        // first, so a null pp is never read.
        PlayerPilot pp = !unlocked ? null : PlayerManager.Instance.player.pilots[pilot];

        locked.SetActive(!unlocked);
        int i = 1;
        foreach (GameObject g in medals)
        {
            // Medals are numbered from 1. A medal count of 2 turns on only the second object, and
            // 0 turns on none.
            g.SetActive(unlocked && pp.medals == i);
            i++;
        }

        img.material = !unlocked ? SharedImagesManagerEx.Instance.disabledUI : null;
    }
}
