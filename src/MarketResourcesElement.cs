/*
 * Preview of a resource offer with separate titanium and uranium blocks. Bought turns the glow on
 * and fades it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketResourcesElement : MonoBehaviour 
{
    public GameObject rootSingleTitanium;
    public GameObject rootSingleUranium;

    public Text lblSingleTitanium;
    public Text lblSingleUranium;

    public GameObject glow;

    private void OnDestroy()
    {
        rootSingleTitanium = null;
        rootSingleUranium = null;
        lblSingleTitanium = null;
        lblSingleUranium = null;
        glow = null;
    }

    /// <summary>
    /// Each block appears only for a positive amount, so 0 titanium and 300 uranium shows just the
    /// uranium block; both labels are written either way.
    /// </summary>
    public void Init(int t, int u)
    {
        rootSingleTitanium.gameObject.SetActive(t > 0);
        rootSingleUranium.gameObject.SetActive(u > 0);
        lblSingleUranium.text = u.ToString();
        lblSingleTitanium.text = t.ToString();

        glow.SetActive(false);
    }

    public void Bought()
    {
        glow.SetActive(true);
        CanvasGroupFader cgr = glow.GetComponent<CanvasGroupFader>();
        StartCoroutine(cgr.StartFade(1f, 0f, 1f, 0f, null));
    }
}
