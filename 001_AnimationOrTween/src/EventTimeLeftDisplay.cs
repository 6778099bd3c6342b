/*
 * Shows the time left until the active event ends, as days, hours, minutes and seconds formatted
 * through the TimeLeftLocTag string. Start subscribes to two server events that both supply the
 * end date, then asks the server for the current event tower data. Each reply sets the end date
 * and redraws the label at once. While the component is enabled, a coroutine redraws it once a
 * second, skipping the redraw until an end date has arrived.
 */
using System.Collections;
using UnityEngine;
using Photon.MmoDemo.Client;
using System;

/// <summary>
/// Used to display the time left in the active event.
/// </summary>
public class EventTimeLeftDisplay : MonoBehaviour
{
    public string TimeLeftLocTag;

    [SerializeField]
    private UILabel TimeLabel;

    private DateTime eventEndDate;

    void Start()
    {
        // DateTime.MaxValue marks that no end date has arrived yet; the coroutine checks for it
        // before drawing.
        this.eventEndDate = DateTime.MaxValue;
        
        GameController.Instance.Game.ServerEvents.CurrentEventTowerDataReceived += this.OnGetCurrentEventTowerData;
        GameController.Instance.Game.ServerEvents.EventBeginning += this.OnEventBegun;

        Operations.GetCurrentEventTowerData();
    }

    void OnEnable()
    {
        StartCoroutine(this.DoUpdate());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void OnDestroy()
    {
        GameController.Instance.Game.ServerEvents.CurrentEventTowerDataReceived -= this.OnGetCurrentEventTowerData;
        GameController.Instance.Game.ServerEvents.EventBeginning -= this.OnEventBegun;
    }

    void OnEventBegun(int eventId, DateTime eventEndDate)
    {
        this.eventEndDate = eventEndDate;
        this.DoUpdateTimeLabel();
    }

    void OnGetCurrentEventTowerData(int[] towerPointTotals, int[] towerPointGoals, DateTime eventEndDate)
    {
        this.eventEndDate = eventEndDate;
        this.DoUpdateTimeLabel();
    }

    void DoUpdateTimeLabel()
    {
        // The end date is compared with DateTime.UtcNow, so it is treated as UTC; once it has
        // passed, the label shows all zeros in red.
        var timeDiff = this.eventEndDate.Subtract(DateTime.UtcNow);

        if (timeDiff.TotalSeconds <= 0)
        {
            timeDiff = new TimeSpan(0);
            this.TimeLabel.color = Color.red;
        }
        else
        {
            this.TimeLabel.color = Color.white;
        }

        this.TimeLabel.text = PriroRex.String(
            this.TimeLeftLocTag,
            timeDiff.Days.ToString("D2"),
            timeDiff.Hours.ToString("D2"),
            timeDiff.Minutes.ToString("D2"),
            timeDiff.Seconds.ToString("D2"));
    }

    IEnumerator DoUpdate()
    {
        while (true)
        {
            if (this.eventEndDate == DateTime.MaxValue)
            {
                yield return new WaitForSeconds(1);
                // We don't have information about the event yet.
                continue;
            }

            this.DoUpdateTimeLabel();

            yield return new WaitForSeconds(1);
        }
    }
}
