using System.Collections.Generic;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Analytics for events whose data is known before the server's answer: a panel that starts a
/// summon sets what the hero-added event will carry, and the event is logged (through Analytics)
/// for each hero the next gacha results add.
/// </summary>
public static class AnalyticsListener
{
    private static GachaAnalyticsData heroAddedData;

    private static Game subscribedGame;

    public static void SetHeroAddedData(MonoBehaviour panel, string key, string value)
    {
        SetHeroAddedData(panel, new string[] { key, value });
    }

    /// <summary>
    /// parameters: key, value, key, value, ...; the panel's type is logged as the location.
    /// </summary>
    public static void SetHeroAddedData(MonoBehaviour panel, string[] parameters)
    {
        heroAddedData = new GachaAnalyticsData { locationValue = panel.GetType().Name, parameters = parameters };

        Game game = GameController.Instance.Game;
        if (subscribedGame != game)
        {
            if (subscribedGame != null)
            {
                subscribedGame.ServerEvents.GachaPulls -= OnGachaPulls;
            }
            game.ServerEvents.GachaPulls += OnGachaPulls;
            subscribedGame = game;
        }
    }

    public static void OnDungeonQuit(GameController gameController, DungeonQuitLocation location)
    {
        Analytics.LogEvent(AnalyticsEvents.DUNGEON_QUIT, "Location", location.ToString(), "NewPlayer", gameController.Game.IsTutorialDungeon.ToString());
    }

    /// <summary>
    /// Results are keyed by hero id. The data set before is used once.
    /// </summary>
    private static void OnGachaPulls(Dictionary<int, CondensedGachaPullResult> results)
    {
        if (heroAddedData == null)
        {
            return;
        }
        foreach (KeyValuePair<int, CondensedGachaPullResult> result in results)
        {
            if (result.Value.heroAdded)
            {
                var properties = new List<string> { "Location", heroAddedData.locationValue, "HeroId", result.Key.ToString() };
                properties.AddRange(heroAddedData.parameters);
                Analytics.LogEvent(AnalyticsEvents.HERO_ADDED, properties.ToArray());
            }
        }
        heroAddedData = null;
    }
}
