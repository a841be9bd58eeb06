/*
 * Chooses the CanvasScaler match at startup. Screens narrower than 9:16, such as 1080x2220 (about
 * 0.486), match width, and all others match height.
 */
using UnityEngine;
using UnityEngine.UI;



public class CanvasResizer : MonoBehaviour
{
    private CanvasScaler cs;

    private void Awake()
    {
        cs = GetComponent<CanvasScaler>();
        Debug.Log(Camera.main.aspect + " asdf " + (1080f / 1920f) + " a " + (1080f / 2220f));
        if ( Camera.main.aspect < (1080f / 1920f)) // 9:16
        {
            cs.matchWidthOrHeight = 0f;
        }
        else
        {
            cs.matchWidthOrHeight = 1f;
        }
    }
}
