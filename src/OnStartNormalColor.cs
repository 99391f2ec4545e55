/*
 * Sets the button's normal tint to white with a near-zero alpha once on start, keeping the other
 * color states.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnStartNormalColor : MonoBehaviour {
    void Start() {
        Color newColor = Color.white;
        newColor.a = 0.003921569f;
        ColorBlock colors = GetComponent<Button>().colors;
        colors.normalColor = newColor;
        GetComponent<Button>().colors = colors;
    }

    void Update() {

    }
}
