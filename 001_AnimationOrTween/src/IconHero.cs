using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// This component shows an icon for a hero definition, e.g. to show the heroes you get from trophy rewards.
/// </summary>
public class IconHero : MonoBehaviour
{
	[SerializeField]
	private UISprite classIcon;

	[SerializeField]
	private UISprite rarityIcon;

	[SerializeField]
	private UITexture heroPortrait;

	[SerializeField]
	private bool allowCardPreviewer;

	private HeroDefinition cachedHeroDef;

	/// <summary>
	/// For heroes the user doesn't own: rarity has no evolution argument. On null the icon keeps
	/// its previous look and cached definition.
	/// </summary>
	public void InitUnowned(HeroDefinition heroDef)
	{
		if (heroDef == null)
		{
			Debug.LogError("Cannot create IconHero with NULL heroDef");
			return;
		}

		UpdateSprites(heroDef);

		cachedHeroDef = heroDef;
	}

	private void UpdateSprites(HeroDefinition heroDef)
	{
		HeroHelper.UpdateClassIcon(classIcon, heroDef.WeaponAnimType);
		HeroHelper.UpdateRarityIcon(rarityIcon, heroDef.Rarity);

		var asset = AssetLoader.Instance.FindAssetIdByName(heroDef.Id.ToString());

		AssetLoader.Instance.LoadAsset(asset, delegate (int loadedAssetId, Object obj)
		{
			heroPortrait.mainTexture = (Texture2D)obj;
		});
	}

	/// <summary>
	/// Called by the delegate on
	/// a button or any similar UI element.
	/// </summary>
	public void OnHeroIconClicked()
	{
		// Does nothing when the preview is off, or before InitUnowned has succeeded, since the
		// cached definition is then null.
		if (allowCardPreviewer)
		{
			var panel = GameController.Instance.UIManager.PushMenu<HeroCardPanel>(false);

			panel.Init(cachedHeroDef);
		}
	}
}
