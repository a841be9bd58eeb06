using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationScriptButton : MonoBehaviour {
    public Sprite onSprite;
    public Sprite offSprite;
    public Sprite pressedSprite;

    private const float BLINK_TIME = 0.3f;

    private Image image;
    private Coroutine blinking;

    void Awake() {
        image = GetComponent<Image>();
    }

    public void startAnimation() {
        // Restarting drops the running blink, so only one ever swaps the sprite.
        stopBlinking();
        blinking = StartCoroutine(blink());
    }

    public void stopAnimation() {
        setSprite(offSprite);
    }

    public void setOnState() {
        setSprite(onSprite);
    }

    public void setOffState() {
        setSprite(offSprite);
    }

    // A hold button held.
    public void setOnPressedState() {
        setSprite(pressedSprite);
    }

    // A hold button let go.
    public void setOffPressedState() {
        setSprite(offSprite);
    }

    // Lit while a hold is on offer.
    public void setNewOnState() {
        setSprite(onSprite);
    }

    // Unlit while a hold is on offer.
    public void setNewOffState() {
        setSprite(offSprite);
    }

    // A state set from outside ends any blink, or the blink would overwrite it a moment later.
    private void setSprite(Sprite sprite) {
        stopBlinking();
        image.sprite = sprite;
    }

    private void stopBlinking() {
        if (blinking != null) {
            StopCoroutine(blinking);
            blinking = null;
        }
    }

    private IEnumerator blink() {
        bool on = true;
        while (true) {
            image.sprite = on ? onSprite : offSprite;
            on = !on;
            yield return new WaitForSeconds(BLINK_TIME);
        }
    }
}
