/*
 * Shows one login bonus entry, with its required login count, icon and description, and switches
 * its background between an on and an off state.
 */
using UnityEngine;
using Gen;
using Photon.MmoDemo.Common;


public class LogInBonusItem : NGPanel {

  [SerializeField]
  private UILabel titleLabel;

  [SerializeField]
  private UILabel labelItemName;

  [SerializeField]
  private GameObject icon;

  [SerializeField]
  private GameObject offBackground;

  [SerializeField]
  private GameObject onBackground;

  /// <summary>
  /// The title shows the number of logins needed, and the icon is spawned straight into the icon
  /// object.
  /// </summary>
  public void Initialize(LogInBonusDefinition def) {   

    titleLabel.text = PriroRex.Number(def.RequiredLogIns);
    GameController.Instance.UIManager.IconFactory.SpawnIconImmediately(def.NGIconGuid, icon);
    labelItemName.text = PriroRex.String(def.DescriptionKey);

    

  }

  /// <summary>
  /// Exactly one of the two backgrounds is active after each call.
  /// </summary>
  public void SetToggle(bool newValue) {
    offBackground.SetActive(!newValue);
    onBackground.SetActive(newValue);
  }
} 
