/*
 * Test driver for spell casting. On Start it points the camera at the test character, adds the
 * first test target, and restores the last chosen hero index from PlayerPrefs. In the editor it
 * draws gizmo spheres for the selected spell's range and radius.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using static Photon.MmoDemo.Common.Weapon;
using UnityEngine;

public class SpellCastTester : MonoBehaviour
{
	[SerializeField]
	private GameObject testCharacter;
	[SerializeField]
	private Transform[] testTargets;
	AnimType animType;

    List<SpellDefinition> spellDefs;
    List<HeroDefinition> heroDefs;
	int spellDefIndex = 0;
    int _heroDefIndex = 0;
    const string LastUsedHeroDefIndexKey = "LastUsedSpellCastTestingHero";
    /// <summary>
    /// Setting the index also saves it under LastUsedHeroDefIndexKey, so that Start can restore it
    /// on the next run.
    /// </summary>
    int HeroDefIndex { get { return _heroDefIndex; } set { _heroDefIndex = value; PlayerPrefs.SetInt(LastUsedHeroDefIndexKey, value); } }
    SkillInfoPopup.SpellTooltipStrings? tooltipStrings;

	void Start()
	{
		CameraController.Instance.SetPrimaryTarget(testCharacter);
		CameraController.Instance.AddTarget(testTargets[0].gameObject, 1.0f);
	    // Writes the backing field directly, so restoring the saved value does not save it again.
	    // GetInt gives 0 when the key is missing.
	    _heroDefIndex = PlayerPrefs.GetInt(LastUsedHeroDefIndexKey);
	}

	void UpdateAnimType(AnimType animType)
	{
		this.animType = animType;

		// Only a character with a HumanoidCharacterAnimation takes the new type, and it is put
		// into combat at the same time.
		var hca = testCharacter.GetComponent<HumanoidCharacterAnimation>();
		if (hca != null)
		{
		    hca.CombatState = CharacterAnimationCombatState.InCombat;
			hca.WeaponAnimType = animType;
		}
	}

	void OnDrawGizmos()
	{
		// Nothing is drawn until spellDefs is set and spellDefIndex passes IsValidIndex.
		if (spellDefs == null)
			return;
		if (!spellDefs.IsValidIndex(spellDefIndex))
			return;
		if (testCharacter == null)
			return;
		var sd = spellDefs[spellDefIndex];

        // Red shows reach around the caster and green shows the area around the first test target.
        // Self draws Range and AreaAtSelfPosition draws Radius, both around the caster, and any
        // other type draws nothing.
        switch (sd.Type)
        {
            case SpellType.Self:
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(testCharacter.transform.position, sd.Range);
                break;
            case SpellType.Target:
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(testCharacter.transform.position, sd.Range);
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(testTargets[0].position, sd.Radius);
                break;
            case SpellType.AreaAtSelfPosition:
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(testCharacter.transform.position, sd.Radius);
                break;
            case SpellType.AreaAtTargetPosition:
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(testCharacter.transform.position, sd.Range);
				Gizmos.color = Color.green;
				Gizmos.DrawWireSphere(testTargets[0].position, sd.Radius);
                break;
        }
	}
}
