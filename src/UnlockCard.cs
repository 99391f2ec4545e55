/*
 * A card that flips 180 degrees around its local Y axis to reveal its front. Init sets the delay,
 * the flip time and whether the card starts face down. A card that starts shown is placed already
 * turned with clicked set, so Pressed ignores it. Pressed flips the card once, at once or after
 * the delay, while Update swaps back and front during the flip.
 */
using UnityEngine;
using System.Collections;
public class UnlockCard : MonoBehaviour
{
    private float delay;
    public bool clicked = false;
    private bool hidden = true;
    private float tRotate = .3f;

    public GameObject back;
    public GameObject front;

    public void Init(bool hidden = false, float animSpeed = .3f, float delay = 0f)
    {
        this.delay = delay;
        tRotate = animSpeed;
        this.hidden = hidden;
        if(hidden)
        {
            // Neither side changes when back is null, and clicked then keeps its previous value.
            if(back != null)
            {
                clicked = false;
                back.gameObject.SetActive(true);
                front.gameObject.SetActive(false);
            }
        }
        else
        {
            if(back != null)
            {
                clicked = true;
                front.gameObject.SetActive(true);
                transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
                back.gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        if(clicked && hidden)
        {
            // Only a card that started hidden and has been pressed swaps sides, based on the
            // rotation quaternion's y component against -0.5.
            back.gameObject.SetActive(transform.localRotation.y > -.5f);
            front.gameObject.SetActive(transform.localRotation.y < -.5f);
        }
    }

    IEnumerator WaitForEffectRotate()
    {
        yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
        LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
    }

    public void Pressed()
    {
        if(clicked)
            return;
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        clicked = true;
        // A zero delay flips at once; otherwise the coroutine waits delay seconds first.
        if(delay == 0)
        {
            LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
        }
        else
        {
            StartCoroutine("WaitForEffectRotate");
        }
    }
}
