namespace Photon.MmoDemo.Common
{
    /// <summary>
    /// The kinds of interaction an item offers in an interaction list.
    /// </summary>
    public enum InteractionType
    {
        dialogue
    }
}
