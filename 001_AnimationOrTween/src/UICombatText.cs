/*
 * Spawns floating NGUI combat text labels that tween away from their start and destroy themselves
 * when done. Successive texts are spaced by combatTextDelay. ShowText displays immediately when
 * idle and otherwise queues the text. CheckTextQueue, scheduled with Invoke, pops one entry per
 * delay and clears currentlyDisplaying once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICombatText : MonoBehaviour {

    struct TextInfo {
        public string text;
        public Color color;
        public string spriteName;
    }

    [SerializeField]
    private GameObject combatText;
    private bool currentlyDisplaying = false;
    [SerializeField]
    private Vector3 offset = Vector3.zero;
    [SerializeField]
    private Vector3 rotation = Vector3.zero;
    [SerializeField]
    private Vector3 tweenToOffset = Vector3.zero;
    [SerializeField]
    private float tweenDuration = 2f;
    [SerializeField]
    private float combatTextDelay = 0.4f;
    private Queue<TextInfo> textQueue = new Queue<TextInfo>();
    
    public void ShowText(string text, Color color, string spriteName) {
        if (!currentlyDisplaying) {
            SpawnText(text, color, spriteName);
            // Invoke looks the method up by name, so renaming CheckTextQueue silently stops the
            // queue.
            Invoke("CheckTextQueue", combatTextDelay);
        } else {
            textQueue.Enqueue(new TextInfo() { text = text, color = color, spriteName = spriteName });
        }
    }

    private void SpawnText(string text, Color color, string spriteName) {
        GameObject combatTextGo = NGUITools.AddChild(gameObject, combatText);
        UILabel label = combatTextGo.GetComponent<UILabel>();
        UISprite sprite = label.GetComponentInChildren<UISprite>();
        if (sprite != null) {
            sprite.spriteName = spriteName;
            // A null or empty spriteName hides the icon.
            sprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
        }
        combatTextGo.transform.localPosition += new Vector3(0f, 0f, 100f);
        combatTextGo.transform.Rotate(rotation);
        label.text = text;
        label.color = color;
        
        TweenPosition tween = combatTextGo.AddComponent<TweenPosition>();
        // Example: start (0,0,100), offset (0,10,0) and tweenToOffset (0,50,0) tween the label
        // from (0,10,100) to (0,60,100).
        tween.from = combatTextGo.transform.localPosition + offset;    
        tween.to = tween.from + tweenToOffset;
        tween.style = UITweener.Style.Once;
        tween.duration = tweenDuration;
        tween.AddOnFinished(() => Destroy(combatTextGo));
        // Set here so both the direct path and the queued path mark the display busy.
        currentlyDisplaying = true;
    }

    private void CheckTextQueue() {
        if (textQueue.Count > 0) {
            TextInfo info = textQueue.Dequeue();
            SpawnText(info.text, info.color, info.spriteName);
            Invoke("CheckTextQueue", combatTextDelay);
        } else {
            currentlyDisplaying = false;
        }
    }
}
