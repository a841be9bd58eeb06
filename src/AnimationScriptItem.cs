/*
 * Tints a cell's image: setOnState paints it onColor, green unless set in the scene, and
 * setOffState resets it to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationScriptItem : MonoBehaviour {
    public Image image;
    public Color onColor = Color.green;

    // Highlighted, e.g. while its value counts.
    public void setOnState() {
        image.color = onColor;
    }

    public void setOffState() {
        image.color = Color.white;
    }
}
