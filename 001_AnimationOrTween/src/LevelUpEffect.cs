/*
 * Shows a level-up banner by animating this panel's attached tweeners and spawning a separate
 * effect object. Play activates the object, sets the label and restarts the tweens. Each enable
 * resets the panel alpha to zero and stops the tweens. The spawned effect is destroyed five
 * seconds later by a coroutine on its own host object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UIPanel))]
public class LevelUpEffect : MonoBehaviour
{
    [SerializeField] UILabel label = null;

    private UIPanel levelUpPanel;
    public bool Playing { get; private set; }
    private UITweener[] effects;



    void Start()
    {
        // Hides the banner at startup, so it stays invisible until Play is called.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        this.levelUpPanel = this.GetComponent<UIPanel>();
        this.levelUpPanel.alpha = 0;
        this.effects = this.GetComponents<UITweener>();
        this.EnableTween(false);
    }


    void OnDisable()
    {
        OnLevelUpEffectFinished();
    }

    public void Play(string labelText)
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        this.label.text = PriroRex.String(labelText);
        this.EnableTween(true);

        PrefabSpawner.SpawnById(887564020, (GameObject effectObject) =>
        {
            // The spawn callback can arrive after this component is destroyed, which Unity's
            // overloaded null check catches.
            if (this == null)
            {
                return;
            }
            if (effectObject == null)
            {
                Debug.LogError("level up fx failed to spawn!");
                return;
            }

            // The coroutine runs on a separate host object because coroutines on this component
            // stop when it is deactivated, which would leave the effect alive.
            GameObject coSpawner = new GameObject("_levelUpEffect destroyer: " + effectObject.name);
            MonoBehaviour mb = coSpawner.AddComponent<CoroutineHost>();
            mb.StartCoroutine(this.UpdateEffect(coSpawner, effectObject));
        });

    }

    private void EnableTween(bool enable)
    {
        if (this.effects != null)
        {
            // A second Play while the tweens are already running does not restart them.
            if (Playing == enable)
            {
                return;
            }
            Playing = enable;

            // fire all atached tweeners
            for (int i = 0; i < this.effects.Length; i++)
            {
                UITweener effect = this.effects[i];
                if (enable)
                {
                    effect.ResetToBeginning();
                }

                effect.enabled = enable;
            }
        }
        else
        {
            // No tweeners have been cached yet, so nothing can be playing.
            Playing = false;
        }
    }

    public void OnLevelUpEffectFinished()
    {
        this.EnableTween(false);
        gameObject.SetActive(false);
    }

    IEnumerator UpdateEffect(GameObject coSpawner, GameObject effect)
    {
        yield return new WaitForSeconds(5.0f);

        Destroy(effect);
        Destroy(coSpawner);
    }
}
