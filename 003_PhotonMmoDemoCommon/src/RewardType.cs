/*
 * Reward kinds numbered implicitly from zero: Item is 0, Hero is 1.
 */
namespace Photon.MmoDemo.Common
{
  public enum RewardType
  {
    Item,
    Hero,
  };
}
