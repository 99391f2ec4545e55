/*
 * Plays the fusion rank-up sequence on a FusionController's screen. Init sets animating and starts
 * two paths that run at the same time. One lights a glow for each artifact and streams particles
 * along a matching path. The other shows a titan effect and, after a real-time wait, fades the
 * glows and bounces in the rank-up label. It then refreshes the controller's stats, artifacts and
 * titan and clears animating, so callers can read that flag to tell whether the sequence is still
 * running.
 */
using System;  // for Action
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QualitySettingsUtils;

public class RankAnimation : MonoBehaviour 
{
    public GameObject animationRoot;
    public Image[] glows;
    public GameObject[] paths;
    public Text lblRankUp;
    public GameObject particlePrefab;
    public GameObject materialParticlePrefab;
    public GameObject titanRankUpFx;
    public float titanRankUpLifeTime = 0f;

    public bool animating = false;
    public FusionController controller;

    /// <summary>
    /// Durations are in seconds, and the fade calls pass their reciprocal as the rate argument; for
    /// example, glowTime 0.5 gives 2.
    /// </summary>
    float glowTime = 0.5f;
    float shakeTime = 2;
    int numParticles = 10;
    float particleTime = 0.5f;
    float delayBetweenParticles = 0.125f;
    float fadeOffTime = 0.4f;
    float rankTime = 0.4f;
    float particleDelay = 0.2f;

    private void OnDestroy()
    {
        lblRankUp               = null;
        animationRoot           = null;
        particlePrefab          = null;
        materialParticlePrefab  = null;
        titanRankUpFx           = null;
        controller              = null;

        CleanUpUtils.CleanUp(ref glows);
        CleanUpUtils.CleanUp(ref paths);
    }

    void Start()
    {
        animationRoot.gameObject.SetActive(false);
    }

    public void Init(FusionController aController, bool levelUp)
    {
        controller = aController;
        animating = true;
        StartRankAnim(levelUp);
    }

    public void StartRankAnim(bool levelUp)
    {
        animationRoot.gameObject.SetActive(true);

        lblRankUp.gameObject.SetActive(false);
        int x = 0;
        // Glows and paths are matched to artifacts by index, so both arrays need at least as many
        // entries as the panel has artifacts. Only artifacts with a positive amount get an effect.
        foreach (FusionArtifact a in controller.artifactsPanel.artifacts)
        {
            glows[x].gameObject.SetActive(a.ammount > 0);
            paths[x].gameObject.SetActive(a.ammount > 0);
            x++;
        }
        for (int i = 0; i < glows.Length; i++)
        {
            if (!glows[i].gameObject.activeSelf)
                continue;

            StartGlowMaterial(i);
        }


        StartCoroutine(DoRankUpAnimation());
    }

    public void StartGlowMaterial(int idx)
    {
        Image go = glows[idx];
        go.gameObject.SetActive(controller.artifactsPanel.artifacts[idx].ammount > 0);
        StartCoroutine(go.GetComponent<ImageFader>().StartFade(1, 0, 1 / glowTime, 0, null));
        iTween.ShakePosition(go.gameObject, Vector3.one * 0.1f, shakeTime);

        List<Vector3> path = new List<Vector3>();

        // Each child of the path object adds one control point in hierarchy order, with z
        // flattened to 0.
        foreach(Transform t in paths[idx].transform)
        {
            path.Add(new Vector3(t.position.x, t.position.y, 0));
        }

        // Particles start one after another once the glow begins; with the defaults they launch at
        // 0.5, 0.625 and so on up to 1.625 seconds.
        for (int i = 0; i < numParticles; i++)
        {

            StartCoroutine(StartParticle(path.ToArray(), glowTime + i * delayBetweenParticles));
        }
    }

    private IEnumerator StartParticle(Vector3[] positions, float delay)
    {
        yield return new WaitForSeconds(delay);
        GameObject objParticle = ObjectsInstantiator.LoadObject(particlePrefab);
        objParticle.transform.position = positions[0];
       
        // On arrival the particle system only stops emitting, and the object itself is left in
        // place.
        LeanTween.moveSpline(objParticle, positions, particleTime).setOnComplete(StopEmit).setOnCompleteParam(objParticle);

    }

    private IEnumerator DoRankUpAnimation()
    {
        titanRankUpFx.SetActive(true);

        Animator animator = controller.titanGO.GetComponent<Animator>();
        animator.speed = 1;
        animator.SetTrigger("IsIdleBreak2");

        // The real-time wait keeps the effect's length independent of the time scale, unlike the
        // WaitForSeconds delays elsewhere.
        yield return StartCoroutine( Tools.WaitForRealSeconds(titanRankUpLifeTime) );

        titanRankUpFx.SetActive(false);
        AnimFinish();
    }

    public void AnimFinish()
    {
        int x = 0;
        foreach (Image go in glows)
        {
            if (go.gameObject.activeSelf)
            {
                StartCoroutine(go.GetComponent<ImageFader>().StartFade(0, 1, 1 / fadeOffTime, 0, null));
                x++;
            }
        }

        StartCoroutine(PunchRank());
    }

    
    private IEnumerator PunchRank()
    {
        // Waits twice the fade-off time, 0.8 seconds by default, so the glow fade-out is over
        // before the stats table fades.
        yield return new WaitForSeconds(fadeOffTime*2);
        StartCoroutine(controller.statsTable.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1 / rankTime, 0, null));

        lblRankUp.gameObject.SetActive(true);
        // The label starts at five times its size and bounces down to normal over rankTime. The
        // sequence then holds for four times that, 1.6 seconds.
        lblRankUp.rectTransform.localScale = Vector3.one * 5;
        LeanTween.scale(lblRankUp.rectTransform, Vector3.one, rankTime).setEase(LeanTweenType.easeOutBounce);
        yield return new WaitForSeconds(rankTime*4);

        animationRoot.SetActive(false);

        controller.fuseButton.interactable = false;

        //jump to titan parts tab!
        if (TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT) controller.PiecesTogglePressed();

        controller.RefreshStats();
        controller.RefreshArtifacts();
        controller.RefreshTitan();

        StartCoroutine(controller.statsTable.GetComponent<CanvasGroupFader>().StartFade(1, 0, 1 / rankTime, 0, null));
        // animating is cleared only here, after the refreshes, so it stays true for the whole
        // sequence.
        animating = false;

       
    }


    public IEnumerator ParticleStart(Vector3 pos, int i)
    {
        yield return new WaitForSeconds(particleDelay + 0.1f*i);
        GameObject go = ObjectsInstantiator.LoadObject(materialParticlePrefab);
        go.transform.position = pos;
        Destroy(go, fadeOffTime);
    }

    public void StopEmit(object obj)
    {
        GameObject go = (GameObject)obj;
        go.GetComponent<ParticleSystem>().Stop();
    }
}
