/*
 * Makes an image's alpha pulse between transparent and opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossLights : MonoBehaviour {

    Image image;
    bool up = false;
    float _alpha = 1;

	public BossLights(){
	}

    void Awake()
    {
        image = GetComponent<Image>();
    }

	void Update () {
        if (up)
        {
            // Each frame alpha moves 10% of the remaining distance toward its goal, and the
            // direction flips past 0.99 or 0.01. Fading from 1 takes about 44 frames, so the speed
            // depends on frame rate.
            _alpha = Mathf.Lerp(_alpha, 1, 0.1f);
            if (_alpha >= 0.99f)
            {
                up = false;
            }

        }else
        {
            _alpha = Mathf.Lerp(_alpha, 0, 0.1f);
            if (_alpha <= 0.01f)
            {
                up = true;
            }
        }
        image.color = new Color(1, 1, 1, _alpha);
	}
}
