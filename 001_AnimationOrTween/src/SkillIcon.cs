/*
 * Shows a spell's icon on a button and opens a skill info popup when clicked. It holds either an
 * active or a passive spell definition, and each initializer clears the other so the click handler
 * picks the matching popup call.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

public class SkillIcon : MonoBehaviour
{
    [SerializeField]
    private UISprite iconSprite;
    
    [SerializeField]
	private UIButton button;

    private SpellDefinition spellDefinition;
    private PassiveSpellDefinition passiveSpellDefinition;

    public void ClearIcon()
    {
        button.isEnabled = false;
        iconSprite.gameObject.SetActive(false);
    }

  public void InitializeIcon(SpellDefinition spellDef)
  {
    spellDefinition = spellDef;
    passiveSpellDefinition = null;

    InternalInitializeIcon(spellDef.NGIconGuid);
  }

  public void InitializeIcon(PassiveSpellDefinition passiveSpellDef)  
  {
    spellDefinition = null;
    passiveSpellDefinition = passiveSpellDef;

    InternalInitializeIcon(passiveSpellDefinition.NGIconGuid);
  }

  private void InternalInitializeIcon(int iconId)
  {
    button.isEnabled = true;
    iconSprite.gameObject.SetActive(true);

	  // The sprite name is looked up from the definition's numeric icon id through the shared icon
	  // factory.
	  this.iconSprite.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(iconId);
  }

    /// <summary>
    /// Does nothing if neither definition has been set.
    /// </summary>
    public void OnSkillIconClicked()
    {
        if (this.spellDefinition != null)
        {
            GameController.Instance.UIManager.PushMenu<SkillInfoPopup>(false).Initialize(this.spellDefinition, SkillInfoPopup.Mode.Default);
        }
        else if (this.passiveSpellDefinition != null)
        {
            GameController.Instance.UIManager.PushMenu<SkillInfoPopup>(false).InitializeWithPassiveSpell(this.passiveSpellDefinition);
        }
    }
}
