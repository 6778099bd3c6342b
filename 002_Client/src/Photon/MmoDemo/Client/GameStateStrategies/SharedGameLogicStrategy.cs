// ReSharper disable once CheckNamespace
namespace Photon.MmoDemo.Client.GameStateStrategies
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Photon.MmoDemo.Common;

    public static class SharedGameLogicStrategy
    {
        /// <summary>
        /// The order matters: the user is sent to listeners before the world-loaded event, the game
        /// enters the world state next, and temporary obstacles come last. Every key read here
        /// except 131 must be present, or an exception ends the handler partway through.
        /// </summary>
        public static void OnResponseWorldLoaded(OperationCode opCode, Game game, Dictionary<byte, object> returnValues)
        {
            var worldData = WorldLoadedCreateWorldData(game, returnValues);
            var user = new SerializableUser((Dictionary<object, object>)returnValues[(byte)43], game.Listener.LogError);
            game.ServerEvents.OnGetUser(user);
            WorldLoadedCreateAvatar(game, returnValues, worldData);

            OnTemporaryObstaclesChanged(game, returnValues);
        }

        private static WorldData WorldLoadedCreateWorldData(Game game, Dictionary<byte, object> returnValues)
        {
            // WorldData reads its own fields from the same response dictionary.
            var worldData = new WorldData(returnValues);

            if (game.Listener.IsDebugLogEnabled)
            {
                game.Listener.LogDebug("Entering world " + worldData);
            }

            return worldData;
        }

        private static void WorldLoadedCreateAvatar(Game game, Dictionary<byte, object> returnValues, WorldData worldData)
        {
            LogInBonusData logInBonusData = null;
            // The login bonus is optional; when key 131 is absent the event carries null.
            if (returnValues.ContainsKey((byte)131))
            {
                logInBonusData = new LogInBonusData((Dictionary<object, object>)returnValues[(byte)131]);
            }

            // These are unboxing casts, so each value must be boxed as exactly int and long; any
            // other numeric type throws.
            int avatarId = (int)returnValues[(byte)11];
            long activeQuestExpireftime = (long)returnValues[(byte)132];
            game.ServerEvents.OnWorldLoaded(new WorldLoadedEventArgs(avatarId, worldData.Type, logInBonusData, activeQuestExpireftime));
            // Runs only after the world-loaded event has been raised with the avatar and world
            // type.
            game.SetStateWorldEntered(worldData);
        }

        private static void OnTemporaryObstaclesChanged(Game game, Dictionary<byte, object> returnValues)
        {
            // Obstacle descriptions and their on or off states arrive under separate keys and are
            // passed to the listener together.
            var obstacles = (Dictionary<object, object>[])returnValues[(byte)33];
            var obstacleStates = (bool[])returnValues[(byte)34];
            game.Listener.OnTempObstaclesChanged(obstacles, obstacleStates);
        }

        public static void DoLoadWorldWithParameters(Game game, IDictionary<byte, object> data)
        {
            var comment = (string)data[(byte)30];
            var instanceId = (string)data[(byte)16];
            // Each id array is copied into a List through LINQ before being handed to the
            // listener.
            var userIds = ((int[])data[(byte)52]).ToList();
            var avatarIds = ((int[])data[(byte)53]).ToList();
            List<int> viewList = ((int[])data[(byte)55]).ToList();
            game.Listener.LoadWorld(comment, instanceId, userIds, avatarIds, viewList);
        }

        public static void HandleEventDebugServerMessage(Game game, Dictionary<byte, object> dictionary)
        {
            var message = (string)dictionary[(byte)63];
            game.Listener.LogServerMessage(message);
        }

        public static void HandleAchievementData(Game game, IDictionary eventData)
        {
            // All three values are read and cast before the null check, so only a null achievement
            // array is tolerated.
            var achievementData = (Dictionary<object, object>[])eventData[(byte)ParameterCode.CurrentAchievementData];
            var timeUntilNextDaily = (long)eventData[(byte)ParameterCode.TimeDeltaUntilNextDaily];
            var timeUntilNextEvent = (long)eventData[(byte)ParameterCode.EventEndDateOffset];
            if(achievementData != null)
            {
                // The two times are tick counts; for example 864000000000 ticks become a one-day
                // TimeSpan. If the array is null, no event is raised.
                game.ServerEvents.OnGetUserAchievementData(achievementData.Select(x=> ClientAchievementData.FromDictionary(x)).ToList(), TimeSpan.FromTicks(timeUntilNextDaily), TimeSpan.FromTicks(timeUntilNextEvent));
            }
        }

        public static void HandleOperationResponseGetRpgStats(OperationCode opCode, Game game, Dictionary<byte, object> returnValues)
        {
            // The stats dictionary is passed on as it stands, without being read or checked.
            var rpgStats = (Dictionary<object, object>)returnValues[(byte)8];
            game.ServerEvents.OnGetRpgStats(rpgStats);
        }
    }
}
