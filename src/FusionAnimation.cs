/*
 * Plays the fuse sequence for a FusionController. Each material slot holding a part gets its glow
 * faded and shaken, and particles run along that slot's path, while glows of empty slots are
 * hidden. The base glow bar scales from the old progress value to the new one. When it finishes,
 * AnimFinish resets and refreshes the controller, fades the glows out, and either plays the
 * level-up effect or waits briefly. It then hides the root, disables the fuse button and clears
 * animating. The timing fields are in seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FusionAnimation : MonoBehaviour
{
    public GameObject animationRoot;
    public Image[] glows;
    public GameObject[] paths;
    public Image glowSliderImg;
    public GameObject particlePrefab;
    public GameObject materialParticlePrefab;
    public bool animating;
    public FusionController controller;
    public GameObject titanLevelUpFx;
    public float titanLevelUpLifeTime;
    private float glowTime = 0.25f;
    private float shakeTime = 1f;
    private int numParticles = 5;
    private float particleTime = 0.5f;
    private float delayBetweenParticles = 0.25f;
    private float scaleBarTime = 0.6f;
    private float fadeOffTime = 0.2f;
    private float levelTime = 0.4f;
    private float particleDelay = 0.2f;

    #region Unity Builtin Methods

    /// <summary>
    /// Drops the scene references so the destroyed component does not keep them alive.
    /// </summary>
    private void OnDestroy()
    {
        animationRoot = null;
        particlePrefab = null;
        materialParticlePrefab = null;
        controller = null;
        titanLevelUpFx = null;
        
        CleanUpUtils.CleanUp(ref glowSliderImg);
        CleanUpUtils.CleanUp(ref glows);
        CleanUpUtils.CleanUp(ref paths);
    }

    private void Start()
    {
        // Kept hidden until Init starts a fuse.
        animationRoot.gameObject.SetActive(false);
        titanLevelUpFx.SetActive(false);
    }

    #endregion

    public void Init(FusionController aController, bool levelUp)
    {
        controller = aController;
        animating = true;
        StartFuseAnim(levelUp);
    }

    public void StartFuseAnim(bool levelUp)
    {
        animationRoot.gameObject.SetActive(true);
        // glows and paths are indexed by slot number, so they need at least as many entries as
        // controller.materialSlots.
        for (int i = 0; i < controller.materialSlots.Length; i++)
        {
            if (controller.materialSlots[i].ptp != null)
            {
                StartGlowMaterial(i);
            }
            else
            {
                glows[i].gameObject.SetActive(false);
            }
        }
        StartGlowBase(levelUp);
    }

    public void StartGlowMaterial(int idx)
    {
        Image img = glows[idx];
        img.gameObject.SetActive(true);
        // The fade rate is 1 / glowTime = 4, with no start delay.
        StartCoroutine(img.GetComponent<ImageFader>().StartFade(1f, 0f, 1f / glowTime, 0f, null));
        iTween.ShakePosition(img.gameObject, Vector3.one * 0.1f, shakeTime);
        List<Vector3> list = new List<Vector3>();
        // The path's children, in hierarchy order, become the spline points, with z flattened to
        // 0.
        foreach (object obj in paths[idx].transform)
        {
            Transform transform = (Transform)obj;
            list.Add(new Vector3(transform.position.x, transform.position.y, 0f));
        }
        for (int j = 0; j < numParticles; j++)
        {
            // Particle j leaves at glowTime + j × 0.25, so five particles start at 0.25, 0.5,
            // 0.75, 1.0 and 1.25 s.
            StartCoroutine(StartParticle(list.ToArray(), glowTime + j * delayBetweenParticles));
        }
    }

    private IEnumerator StartParticle(Vector3[] positions, float delay)
    {
        yield return new WaitForSeconds(delay);
        var objParticle = ObjectsInstantiator.LoadObject(particlePrefab);
        objParticle.transform.position = positions[0];
        // The spawned object is passed to StopEmit when the spline ends, so its particle system
        // stops there.
        LeanTween.moveSpline(objParticle, positions, particleTime).setOnComplete(StopEmit).setOnCompleteParam(objParticle);
    }

    public void StartGlowBase(bool levelUp)
    {
        glowSliderImg.gameObject.SetActive(true);
        // The bar begins at the old progress value as its x scale.
        glowSliderImg.transform.localScale = new Vector3(controller.statsTable.progressBarOld.value, 1f, 1f);
        StartCoroutine(glowSliderImg.GetComponent<ImageFader>().StartFade(1f, 0f, 1f / glowTime, particleTime, null));
        // Scaling starts after glowTime + particleTime = 0.75 s and lasts scaleBarTime = 0.6 s.
        var animation = LeanTween.scaleX(glowSliderImg.gameObject, controller.statsTable.progressBarNew.value, scaleBarTime)
            .setDelay(glowTime + particleTime);
        // The level-up flag rides along as the completion parameter and is unboxed in AnimFinish.
        animation.setOnComplete(AnimFinish).setOnCompleteParam(levelUp);
    }

    public void AnimFinish(object levelUp)
    {
        // The cast to bool assumes the parameter set in StartGlowBase.
        var levelUpParam = (bool) levelUp;
        controller.Reset();
        controller.RefreshStats();
        foreach (Image image in glows)
        {
            if (image.gameObject.activeSelf)
            {
                // Only glows switched on in StartFuseAnim are faded out.
                StartCoroutine(image.GetComponent<ImageFader>().StartFade(0f, 1f, 1f / fadeOffTime, 0f, null));
            }
        }
        StartCoroutine(glowSliderImg.GetComponent<ImageFader>().StartFade(0f, 1f, 1f / glowTime, 0f, null));
        if (levelUpParam)
        {
            // Both coroutines run together. PunchNumber clears animating after 0.4 s while the
            // level-up effect may stay on for titanLevelUpLifeTime.
            StartCoroutine(DoLevelUpAnimation());
            StartCoroutine(PunchNumber());
        }
        else
        {
            StartCoroutine(FinishAll());
        }
    }
    
    private IEnumerator DoLevelUpAnimation()
    {
        titanLevelUpFx.SetActive(true);
        var animator = controller.titanGO.GetComponent<Animator>();
        animator.speed = 1f;
        animator.SetTrigger("IsIdleBreak");
        // The effect and the titan's idle-break trigger play for titanLevelUpLifeTime, waited
        // through Tools.WaitForRealSeconds.
        yield return StartCoroutine(Tools.WaitForRealSeconds(titanLevelUpLifeTime));
        titanLevelUpFx.SetActive(false);
    }
    
    private IEnumerator FinishAll()
    {
        // Waits glowTime (0.25 s) for the bar fade before hiding the root.
        yield return new WaitForSeconds(glowTime);
        animationRoot.SetActive(false);
        controller.fuseButton.interactable = false;
        animating = false;
    }

    private IEnumerator PunchNumber()
    {
        // Waits twice fadeOffTime, 0.4 s, before the same shutdown steps as FinishAll.
        yield return new WaitForSeconds(fadeOffTime * 2f);
        animationRoot.SetActive(false);
        controller.fuseButton.interactable = false;
        animating = false;
    }

    public IEnumerator ParticleStart(Vector3 pos, int i)
    {
        // The delay grows by 0.1 s per index after particleDelay, so i = 2 spawns at 0.4 s, and
        // each instance is destroyed fadeOffTime later.
        yield return new WaitForSeconds(particleDelay + 0.1f * i);
        var go = ObjectsInstantiator.LoadObject(materialParticlePrefab);
        go.transform.position = pos;
        Destroy(go, fadeOffTime);
    }
    public void StopEmit(object obj)
    {
        var go = (GameObject)obj;
        go.GetComponent<ParticleSystem>().Stop();
    }
}
