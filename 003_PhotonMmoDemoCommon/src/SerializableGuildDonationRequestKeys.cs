/*
 * String keys for a guild donation request's fields, each value spelled exactly like its constant
 * name.
 */
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
  /// <summary>
  /// SerializableGuildDonationRequestKeys
  /// </summary>
  public static class SerializableGuildDonationRequestKeys
  {
    /// <summary>
    /// These values use lower camel case, unlike the other key classes here.
    /// </summary>
    public const string userName = "userName";
    public const string userMessage = "userMessage";
    public const string requestId = "requestId";
    public const string numItemsCollected = "numItemsCollected";
    public const string numItemsRequested = "numItemsRequested";
  }
}
