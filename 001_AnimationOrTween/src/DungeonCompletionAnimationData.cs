/*
 * Plain data for one slider segment of the dungeon completion points animation.
 */
using Photon.MmoDemo.Common;
public class DungeonCompletionAnimationData
{
    public int startValue;
    public int currValue;
    public int goalValue;
    public int endValue;

    public SerializableEventRewardBundle rewardBundle;
}
