/*
 * Shows on its Text the current frame rate, 1 / Time.deltaTime, and the seconds since the last key
 * or touch input.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsMeter : MonoBehaviour {

    Text text;
    float lastInputTime;

    void Start () {
        text = GetComponent<Text>();
    }

    void Update () {
        if (Input.anyKey || Input.touchCount>0) {
            lastInputTime = Time.time;
        }
        text.text = (1 / Time.deltaTime)+" : "+(Time.time - lastInputTime);
    }
}
