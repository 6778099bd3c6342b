using UnityEngine;

/// <summary>
/// Added to a dropped loot model: after the given delay the model flies to the player and is
/// destroyed on arrival (or at once when there is no player).
/// </summary>
public class LootCollector : MonoBehaviour
{
    private const float speed = 12f;
    private const float collectDistance = 0.5f;

    private float delay;
    private bool collecting;

    public void Init(float delay)
    {
        this.delay = delay;
        collecting = true;
    }

    private void Update()
    {
        if (!collecting)
        {
            return;
        }

        if (delay > 0f)
        {
            delay -= Time.deltaTime;
            return;
        }

        Player player = GameController.Instance != null ? GameController.Instance.PlayerComponent : null;
        if (player == null)
        {
            collecting = false;
            Destroy(gameObject);
            return;
        }

        Vector3 target = player.transform.position + Vector3.up;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if ((transform.position - target).sqrMagnitude <= collectDistance * collectDistance)
        {
            collecting = false;
            Destroy(gameObject);
        }
    }
}
