using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Shows a hero's model in a texture through the shared HeroPreviewer: the silhouette and a loading
/// sprite first, then the model once it is ready (the silhouette alone if no model came).
/// </summary>
public class DeckItemPreview : MonoBehaviour
{
    [SerializeField] private HeroPreviewer.CameraMode cameraMode = HeroPreviewer.CameraMode.FullBody;
    [SerializeField] private UITexture modelTexture;
    [SerializeField] private UISprite heroSilhouette;
    [SerializeField] private UISprite loadingSprite;

    private HeroDefinition heroDefinition;

    /// <summary>Previews the player's hero with that instance id; an unknown hero clears the panel.</summary>
    public void Init(string heroInstanceId)
    {
        SerializableHero hero = GameController.Instance.UserInformation.GetHeroByInstanceId(heroInstanceId);
        HeroDefinition heroDef = hero != null ? HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId) : null;
        if (heroDef == null)
        {
            Debug.LogWarning("DeckItemPreview: no hero definition for instance id " + heroInstanceId, this);
            ClearPanel();
            return;
        }
        Init(heroDef);
    }

    public void Init(HeroDefinition heroDef)
    {
        heroDefinition = heroDef;

        string silhouetteName = HeroHelper.GetHeroSilhouetteSpriteName(heroDef);
        if (!string.IsNullOrEmpty(silhouetteName))
        {
            heroSilhouette.spriteName = silhouetteName;
        }
        SetState(PreviewState.Loading);

        HeroPreviewer previewer = GameController.Instance.UIManager.HeroPreviewer;
        previewer.Initialize(cameraMode, modelTexture, false);
        previewer.SpawnModel(heroDef, OnModelReady);
    }

    /// <summary>Shows nothing until the next Init.</summary>
    public void ClearPanel()
    {
        heroDefinition = null;
        NGUITools.SetActive(heroSilhouette.gameObject, false);
        NGUITools.SetActive(loadingSprite.gameObject, false);
        NGUITools.SetActive(modelTexture.gameObject, false);
    }

    private void OnModelReady()
    {
        // The panel may have been cleared or destroyed while the model loaded.
        if (this == null || heroDefinition == null)
        {
            return;
        }

        HeroPreviewer previewer = GameController.Instance.UIManager.HeroPreviewer;
        SetState(previewer.HasModel && previewer.CurrHeroDef == heroDefinition ? PreviewState.Model : PreviewState.Silhouette);
    }

    private void SetState(PreviewState state)
    {
        NGUITools.SetActive(heroSilhouette.gameObject, state == PreviewState.Silhouette);
        NGUITools.SetActive(loadingSprite.gameObject, state == PreviewState.Loading);
        NGUITools.SetActive(modelTexture.gameObject, state == PreviewState.Model);
    }
}
