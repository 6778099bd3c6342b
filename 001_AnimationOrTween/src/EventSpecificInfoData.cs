/*
 * Fills one event-info row: the sprite for the icon id, a hero portrait when the hero id matches a
 * definition (otherwise the portrait is hidden), and the localized description; a null info leaves
 * the prefab as it is.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class EventSpecificInfoData : MonoBehaviour
{
    [SerializeField]
    private IconHero heroIcon;
    [SerializeField]
    private UILabel summary;
    [SerializeField]
    private UISprite infoIcon;

    public void Init(SerializableEventInfo info, EventSpecificInfoPanel parent)
    {
        if (info == null)
        {
            return;
        }

        infoIcon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(info.IconId);

        HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(info.HeroId);
        if (heroDef == null)
        {
            NGUITools.SetActive(heroIcon.gameObject, false);
        }
        else
        {
            heroIcon.InitUnowned(heroDef);
        }

        summary.text = PriroRex.String(info.Description);
    }
}
