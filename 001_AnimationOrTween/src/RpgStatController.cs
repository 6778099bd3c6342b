/*
 * Requests the static RPG stats from the server on construction and stores them once the reply
 * event arrives; Ready turns true after that.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public sealed class RpgStatController
{
    private static RpgStatController instance = null;

    public static RpgStatController Instance
    {
        get
        {
            return instance;
        }
    }

    public bool Ready
    {
        get
        {
            return Stats != null;
        }
    }

    public static RpgStatController Instantiate()
    {
        return instance = new RpgStatController();
    }

    public StaticRPGStats Stats { get; private set; }

    private RpgStatController()
    {
        // Subscribing before sending the request keeps the handler in place for the reply.
        GameController.Instance.Game.ServerEvents.RpgStatsReceived += OnRpgStatsReceived;

        Operations.GetRpgStats();
    }

    private void OnRpgStatsReceived(Dictionary<object, object> serializedRpgStats)
    {
		Stats = StaticRPGStats.Deserialize(serializedRpgStats, UnityEngine.Debug.LogError);

        // The handler unsubscribes after the first reply, so Stats is set only once.
        GameController.Instance.Game.ServerEvents.RpgStatsReceived -= OnRpgStatsReceived;
    }
}
