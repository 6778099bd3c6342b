/*
 * Builds and shows the tooltip popup for an active or passive spell: it fills the name, type,
 * cooldown, range, stats and effects labels and toggles the constant marker. The static
 * GetSpellTooltipStrings methods turn a definition into a SpellTooltipStrings value. GetEffects
 * then sends each ActionEffect to a Display helper, which appends one or more formatted lines to a
 * ref string. SetMode decides whether the popup can be dismissed by tapping, or whether it locks
 * the HUD until DismissPopup restores it. The displayMode field links these calls, so SetMode must
 * run before any dismissal for the right path to be taken.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using Attribute = Photon.MmoDemo.Common.Attribute;

public class SkillInfoPopup : NGPanel
{
	/// <summary>
	/// InGame locks the HUD and hides the dismiss controls; Default allows dismissal through
	/// OnDismissButton.
	/// </summary>
	public enum Mode
	{
		InGame,
		Default
	}
	/// <summary>
	/// Patterns passed to PriroRex.Number. Millisecond values are divided by 1000 before
	/// formatting, so a cooldown of 2500 ms is shown through this pattern as 2.5.
	/// </summary>
	private const string numberFormat = "##0.##";
	private const string percentNumberFormat = "##0.##%";
	/// <summary>
	/// Default key used to wrap an effect line that has a proc rate below 1. Passive spells may
	/// swap in an event-specific key instead.
	/// </summary>
	private const string defaultProcString = "UI_SKILLS_CHANCE_ON_HIT";
	/// <summary>
	/// Suffix appended to a stat key when an effect's Duration is 0, selecting the variant that
	/// takes no duration argument.
	/// </summary>
	private const string constantSkillString = "FOREVER";

	[SerializeField] 	private UISprite iconSprite;
	[SerializeField] 	private UILabel nameLabel;
	[SerializeField] 	private UILabel statsLabel;
	[SerializeField] 	private UILabel cooldownLabel;
	[SerializeField] 	private UILabel rangeLabel;
	[SerializeField] 	private UILabel typeLabel;
	[SerializeField] 	private UILabel constantLabel;
	[SerializeField] 	private UILabel effectsLabel;
	[SerializeField] 	private UILabel dismissInstructions;

	/// <summary>
	/// Enabled only in Default mode, together with dismissInstructions, so tapping outside the
	/// popup is possible only when dismissal is allowed.
	/// </summary>
	[SerializeField]	private BoxCollider blockerCollider;
	
	/// <summary>
	/// Set by the first OnDismissButton call so that repeated presses close the panel only once.
	/// The two Initialize methods reset it for reuse.
	/// </summary>
	private bool dismissDebounce;
	private Mode displayMode = Mode.Default;

	/// <summary>
	/// Plain text bundle shared by the popup and any caller of the static builders. Each string
	/// field holds finished display text, and an empty string means the label shows nothing.
	/// </summary>
	public struct SpellTooltipStrings
	{
		public string name;
		public string type;
		public string cooldown;
		public bool isConstant;
		public string range;
		public string stats;
		public string effects;
	}

	/// <summary>
	/// A null definition is logged and the popup is left unchanged. Otherwise SetMode runs first,
	/// so InGame mode locks the HUD with this spell before the labels are filled.
	/// </summary>
	public void Initialize(SpellDefinition spellDef, Mode displayMode = Mode.Default)
	{
		if(spellDef == null)
		{
			Debug.LogError("Tried to initialize skill info popup with null spell def");
			return;
		}

		SetMode(displayMode, spellDef);

		dismissDebounce = false;

		// Set icon
		iconSprite.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(spellDef.NGIconGuid);

		SpellTooltipStrings tooltipStrings = GetSpellTooltipStringsForSpell(spellDef);

		// Set labels
		nameLabel.text = tooltipStrings.name;										// name
		typeLabel.text = tooltipStrings.type;										// type
		cooldownLabel.text = tooltipStrings.cooldown;								// cooldown
		rangeLabel.text = tooltipStrings.range;										// range
		// The constant label is shown or hidden instead of given text. For active spells
		// isConstant is always false, so it ends hidden.
		NGUITools.SetActive(constantLabel.gameObject, tooltipStrings.isConstant);	// constant label
		statsLabel.text = tooltipStrings.stats;										// stats
		effectsLabel.text = tooltipStrings.effects;									// effects
	}
	
	/// <summary>
	/// Gets an object that stores multiple different strings for displaying a spell definition's information in the UI.
	/// </summary>
	/// <returns>Structure containing all 7 previously-returned string values.</returns>
	public static SpellTooltipStrings GetSpellTooltipStringsForSpell(SpellDefinition spellDef)
	{
		// Throws rather than logs, unlike Initialize, because callers use the returned struct
		// directly.
		if(spellDef == null)
		{
			throw new ArgumentNullException("spellDef");
		}

		// Initialize the structure that we'll be returning
		SpellTooltipStrings tooltipStrings = new SpellTooltipStrings();
		
		// Determine name from spell def display name and level.
		tooltipStrings.name = Util.GetLocalizedName(spellDef);

		// Clear constant and determine additional information
		tooltipStrings.isConstant = false;
		// A zero cooldown or range produces an empty string, so the label appears blank instead of
		// showing 0.
		if(spellDef.Cooldown == 0)
		{
			tooltipStrings.cooldown = string.Empty;
		}
		else
		{
			// Cooldown is stored in milliseconds; for example 1500 becomes 1.5 before formatting.
			tooltipStrings.cooldown = PriroRex.String("UI_CooldownValue", PriroRex.Number(spellDef.Cooldown / 1000f, numberFormat));
		}
		
		if(spellDef.Range == 0)
		{
			tooltipStrings.range = string.Empty;
		}
		else
		{
			tooltipStrings.range = PriroRex.String("UI_RangeValue", PriroRex.Number(spellDef.Range, numberFormat));
		}
		
		// Determine type
		switch(spellDef.Type)
		{
			// Any type not listed here falls to default, which only logs and leaves type as null.
			case SpellType.TargetedAoE:
			{
				tooltipStrings.type = PriroRex.String("UI_AreaOfEffectTargeted");
				break;
			}
			
			case SpellType.UntargetedAoE:
			{
				tooltipStrings.type = PriroRex.String("UI_AreaOfEffectUntargeted");
				break;
			}
			
			case SpellType.SingleTarget:
			{
				tooltipStrings.type = PriroRex.String("UI_SingleTarget");
				break;
			}
			
			// A trap overwrites the range text with its Radius, even when Range was 0 and the text
			// was set empty above.
			case SpellType.Trap:
			{
				tooltipStrings.type = PriroRex.String("UI_Trap");
				// Replace general range def with radius for trap weapons
				tooltipStrings.range = PriroRex.String("UI_RangeValue", PriroRex.Number(spellDef.Radius, numberFormat));
				break;
			}
			
			case SpellType.Self:
			{
				tooltipStrings.type = PriroRex.String("UI_SelfTarget");
				break;
			}
			
			default:
			{
				Debug.LogError("unknown spell effct type " + spellDef.Type);
				break;
			}
		}
		
		// Build stats and effects
		string effects = string.Empty;
		string stats = string.Empty;
		// Active spells use the default proc key. Stat-type effects fill stats and status-type
		// effects fill effects; passive spells route the two lists differently.
		GetEffects(spellDef.Effects, ref effects, ref stats, defaultProcString);
		
		// Finalize strings
		tooltipStrings.stats = stats;
		tooltipStrings.effects = effects;

		return tooltipStrings;
	}

	/// <summary>
	/// Always uses Default mode, so a passive popup never locks the HUD and can always be
	/// dismissed.
	/// </summary>
	public void InitializeWithPassiveSpell( PassiveSpellDefinition passiveSpellDef )
	{
		if(passiveSpellDef == null)
		{
			Debug.LogError("Tried to initialize skill info popup with null passive spell def");
			return;
		}

		SetMode(Mode.Default);

		dismissDebounce = false;

		// Set icon
		iconSprite.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(passiveSpellDef.NGIconGuid);

		SpellTooltipStrings tooltipStrings = GetSpellTooltipStringsForPassive(passiveSpellDef);
		
		// Set labels
		nameLabel.text = tooltipStrings.name;										// name
		typeLabel.text = tooltipStrings.type;										// type
		cooldownLabel.text = tooltipStrings.cooldown;								// cooldown
		rangeLabel.text = tooltipStrings.range;										// range
		NGUITools.SetActive(constantLabel.gameObject, tooltipStrings.isConstant);	// constant label
		statsLabel.text = tooltipStrings.stats;										// stats
		effectsLabel.text = tooltipStrings.effects;									// effects
	}

	public static SpellTooltipStrings GetSpellTooltipStringsForPassive( PassiveSpellDefinition passiveSpellDef )
	{
		if(passiveSpellDef == null)
		{
			throw new ArgumentNullException("passiveSpellDef");
		}

		// Initialize the structure that we'll be returning
		SpellTooltipStrings tooltipStrings = new SpellTooltipStrings();
		
		// Determine name from spell def display name and level.
		tooltipStrings.name = Util.GetLocalizedName(passiveSpellDef);
		// Passive spells pass IsConstant through, which drives the constant label in the
		// Initialize methods.
		tooltipStrings.isConstant = passiveSpellDef.IsConstant;

		if(passiveSpellDef.CooldownMs == 0)
		{
			tooltipStrings.cooldown = string.Empty;
		}
		else
		{
			tooltipStrings.cooldown = PriroRex.String("UI_CooldownValue", PriroRex.Number(passiveSpellDef.CooldownMs / 1000f, numberFormat));
		}

		// No passive spells actually taget, but we can make use of the "type" as "targeting type" and use the ranges
		tooltipStrings.range = string.Empty;
		switch(passiveSpellDef.TargetingType)
		{
			case PassiveTargetingType.Self:
			{
				tooltipStrings.type = PriroRex.String("UI_PassiveTargetingSelf");
				break;
			}
			
			case PassiveTargetingType.Party:
			{
				tooltipStrings.type = PriroRex.String("UI_PassiveTargetingParty");
				break;
			}
			
			case PassiveTargetingType.Enemy:
			{
				tooltipStrings.type = PriroRex.String("UI_PassiveTargetingEnemy");
				break;
			}
			
			case PassiveTargetingType.PartyRange:
			{
				tooltipStrings.type = PriroRex.String("UI_PassiveTargetingPartyRange");
				tooltipStrings.range = PriroRex.String("UI_RangeValue", PriroRex.Number(passiveSpellDef.PartyRange, numberFormat));
				break;
			}

			default:
			{
				Debug.LogError("Unknown/unhandled passive targeting type " + passiveSpellDef.TargetingType);
				break;
			}
		}
		
		// Build stats and effects
		string effects = string.Empty;
		// Here stats holds a string key, not display text. It becomes the procString that
		// GetEffects uses to wrap effects whose chance is below 1. A constant passive keeps the
		// default key and gets no proc-mode text.
		string stats = defaultProcString;

		if(!passiveSpellDef.IsConstant)
		{
			// ProcRate is formatted with the percent pattern and put into the proc-mode line
			// below.
			string procRate = PriroRex.Number(passiveSpellDef.ProcRate, percentNumberFormat);

			// Determine proc mode for effects
			switch(passiveSpellDef.ProcEvent)
			{
				case ProcEvent.Damaged:
				{
					// A ProcOrigin other than self or Party adds no proc-mode line, but the proc
					// key for this event is still chosen.
					if(passiveSpellDef.ProcOrigin == ProcOrigin.self)
					{
						string procModeText = PriroRex.String("UI_SkillInfoDamageTakenOnSelf", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					else if(passiveSpellDef.ProcOrigin == ProcOrigin.Party)
					{
						string procModeText = PriroRex.String("UI_SkillInfoDamageTakenOnParty", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					// Damage-taken procs wrap their effect lines with this key instead of the
					// default one.
					stats = "UI_SKILLS_CHANCE_ON_DAMAGE";
					break;
				}
				
				case ProcEvent.DamageDelivered:
				{
					if(passiveSpellDef.ProcOrigin == ProcOrigin.self)
					{
						string procModeText = PriroRex.String("UI_SkillInfoEnemyDamagedOnSelf", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					else if(passiveSpellDef.ProcOrigin == ProcOrigin.Party)
					{
						string procModeText = PriroRex.String("UI_SkillInfoEnemyDamagedOnParty", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					stats = defaultProcString;
					break;
				}
				
				case ProcEvent.Killed:
				{
					if(passiveSpellDef.ProcOrigin == ProcOrigin.self)
					{
						string procModeText = PriroRex.String("UI_SkillInfoEnemyKilledOnSelf", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					else if(passiveSpellDef.ProcOrigin == ProcOrigin.Party)
					{
						string procModeText = PriroRex.String("UI_SkillInfoEnemyKilledOnParty", procRate);
						Util.AddToStringListNewLine(ref effects, procModeText);
					}
					stats = "UI_SKILLS_CHANCE_ON_KILL";
					break;
				}
			}
			
			// Add empty line to the bottom of the proc effects detail
			Util.AddToStringListNewLine(ref effects, string.Empty);
		}


		// Determine effect/stat text
		string effectFormattedString = string.Empty;
		// The arguments are crossed on purpose: the proc-mode text built so far in effects is
		// passed as the stats list. Stat lines therefore follow the proc text, and the result goes
		// to the stats label, while status effects collect in effectFormattedString for the
		// effects label.
		GetEffects(passiveSpellDef.Effects, ref effectFormattedString, ref effects, stats);
		
		// Finalize strings
		tooltipStrings.stats = effects;
		tooltipStrings.effects = effectFormattedString;
		
		return tooltipStrings;
	}

	/// <summary>
	/// Routes each effect by its runtime type, checked in order. The first nine types are stat
	/// lines appended to statsList with no proc wrapping. The remaining types are status lines
	/// appended to effectsList and wrapped with procString when their chance is below 1. An unknown
	/// type is only logged. Because the helpers share ref strings, line order follows the order of
	/// the effects list.
	/// </summary>
	private static void GetEffects(List<ActionEffect> effects, ref string effectsList, ref string statsList, string procString)
	{
		foreach(ActionEffect effect in effects)
		{
			if(effect is DirectDamageDef)
			{
				DisplayDirectDamage((DirectDamageDef)effect, ref statsList);
			}
			else if(effect is WeaponDamageDef)
			{
				DisplayWeaponDamage((WeaponDamageDef)effect, ref statsList);
			}
			else if(effect is DirectHealingDef)
			{
				DisplayDirectHealing((DirectHealingDef)effect, ref statsList);
			}
			else if(effect is GoldDropModifierDef)
			{
				DisplayGoldDrop((GoldDropModifierDef)effect, ref statsList);
			}
			else if(effect is AffinityModifierEffectDef)
			{
				DisplayAffinityModifier((AffinityModifierEffectDef)effect, ref statsList);
			}
			else if(effect is AreaOfEffectRangeModifierDef)
			{
				DisplayAoeRangeModifier((AreaOfEffectRangeModifierDef)effect, ref statsList);
			}
			else if(effect is ThrowableItemDamageModifierDef)
			{
				DisplayThrowableItemDamageModifier((ThrowableItemDamageModifierDef)effect, ref statsList);
			}
			else if(effect is TrapDamageModifierDef)
			{
				DisplayTrapDamageModifier((TrapDamageModifierDef)effect, ref statsList);
			}
			else if(effect is AttributeModifierEffectDef)
			{
				DisplayAttributeModifier((AttributeModifierEffectDef)effect, ref statsList);
			}
			else if(effect is DamageShieldDef)
			{
				DisplayDamageShield((DamageShieldDef)effect, ref effectsList, procString);
			}
			else if(effect is HealOverTimeDef)
			{
				DisplayHot((HealOverTimeDef)effect, ref effectsList, procString);
			}
			else if(effect is ChangeCooldownDef)	
			{
				DisplayChangeCooldown((ChangeCooldownDef)effect, ref effectsList, procString);
			}
			else if(effect is DamageOverTimeDef)
			{
				DisplayDot((DamageOverTimeDef)effect, ref effectsList, procString);
			}
			else if(effect is SpeedModifierDef)
			{
				DisplaySpeedModifier((SpeedModifierDef)effect, ref effectsList, procString);
			}
			else if(effect is StunDef)
			{
				DisplayStun((StunDef)effect, ref effectsList, procString);
			}
			else if(effect is KnockbackDef)
			{
				DisplayKnockBack((KnockbackDef)effect, ref effectsList, procString);
			}
			else if(effect is PullDef)
			{
				DisplayPull((PullDef)effect, ref effectsList, procString);
			}
			else
			{
				Debug.LogError("Unknown action effect type " + effect.GetType());
			}
		}
	}

	/// <summary>
	/// Sets displayMode and the dismiss controls. The HUD is locked only when the mode is InGame
	/// and a spell definition is given; the passive path passes none.
	/// </summary>
	private void SetMode(Mode mode, SpellDefinition spellDef = null)
	{
		displayMode = mode;

		// Default mode allows dismissal
		bool allowDismissal = displayMode == Mode.Default;

		NGUITools.SetActive(dismissInstructions.gameObject, allowDismissal);
		blockerCollider.enabled = allowDismissal;

		//Ability bar mode, populate with spell def.
		if(spellDef != null && !allowDismissal)
		{
			// In this mode, prevent button slots/HUD from being pressed. Must dismiss by pressing ability info button again

			HUD hud = GameController.Instance.UIManager.HUD;

			hud.SetHudButtonsActive(false);

			// The spell definition is passed along with false, so the ability bar can treat that
			// spell's slot differently from the rest.
			hud.abilityBar.SetButtonSlotsActive(false, spellDef);

			// Turns multi-touch on for the UI camera while the HUD is locked. Nothing in this
			// class resets it.
			GameController.Instance.UIManager.nguiCamera.allowMultiTouch = true;
		}
	}

	public void OnDismissButton()
	{
		// In InGame mode this handler does nothing; that popup is closed by calling DismissPopup
		// directly.
		if(displayMode == Mode.Default)
		{
			if(!dismissDebounce)
			{
				dismissDebounce = true;

				DismissPopup();
			}
		}
	}

	public void DismissPopup()
	{
		// Undoes the HUD lock made by SetMode before closing, so it must run in InGame mode for
		// the buttons to work again.
		if(displayMode == Mode.InGame)
		{
			// Restore the HUD and ability buttons

			HUD hud = GameController.Instance.UIManager.HUD;
			
			hud.SetHudButtonsActive(true);
			
			hud.abilityBar.SetButtonSlotsActive(true);
		}

		ClosePanel();
	}

	private static void DisplayDirectDamage(DirectDamageDef effect, ref string statsList)
	{
		// Direct damage, weapon damage and direct healing each add one line with their multiplier
		// as a percentage, with no duration or proc wrapping.
		string statIncrease = PriroRex.String("ABILITYSTAT_SpellPowerDamage", PriroRex.Number(effect.DamageMultiplier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statIncrease);
	}

	/// <summary>
	/// Damage per tick is shown as a percentage and the tick interval in seconds. A Duration of 0
	/// selects the key with the FOREVER suffix, which drops the duration argument.
	/// </summary>
	private static void DisplayDot(DamageOverTimeDef effect, ref string statsList, string procString)
	{
		string stringKey = "ABILITYSTAT_SpellPowerDOT";
		string effectString = effect.Duration == 0 ?	// if duration is 0, use different string and only pass in damage & tick timer information
			PriroRex.String(stringKey + constantSkillString,
			                       PriroRex.Number(effect.DamagePerTickMultiplier, percentNumberFormat),
			                       PriroRex.Number(effect.Interval / 1000f, numberFormat)) :
			PriroRex.String(stringKey,
			                       PriroRex.Number(effect.DamagePerTickMultiplier, percentNumberFormat),
			                       PriroRex.Number(effect.Interval / 1000f, numberFormat),
			                       PriroRex.Number(effect.Duration / 1000f, numberFormat));
		
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplayWeaponDamage(WeaponDamageDef effect, ref string statsList)
	{
		string statIncrease = PriroRex.String("ABILITYSTAT_WeaponDamage", PriroRex.Number(effect.DamageMultiplier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statIncrease);
	}

	private static void DisplayChangeCooldown(ChangeCooldownDef effect, ref string statsList, string procString)
	{
		// A modifier below 1 shortens cooldowns and 1 or more lengthens them. Only the distance
		// from 1 is shown: 0.8 gives reduce with 0.2, 1.25 gives increase with 0.25, and exactly 1
		// gives increase with 0.
		string stringKey = effect.CooldownModifier < 1f ? "ABILITYSTAT_REDUCECOOLDOWN" : "ABILITYSTAT_INCREASECOOLDOWN";
		float cooldownModifier = Mathf.Abs(1 - effect.CooldownModifier);
		string effectString = effect.Duration == 0 ?
			PriroRex.String(stringKey + constantSkillString, PriroRex.Number(cooldownModifier, percentNumberFormat)) :
				PriroRex.String(stringKey, PriroRex.Number(cooldownModifier, percentNumberFormat), PriroRex.Number(effect.Duration / 1000f, numberFormat));
		
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplayDirectHealing(DirectHealingDef effect, ref string statsList)
	{
		string statIncrease = PriroRex.String("UI_RestoresHealth", PriroRex.Number(effect.ValueMultiplier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statIncrease);
	}

	private static void DisplayHot(HealOverTimeDef effect, ref string statsList, string procString)
	{
		string stringKey = "ABILITYSTAT_SpellPowerHOT";
		string effectString = effect.Duration == 0 ?	// if duration is 0, use different string and only pass in damage & tick timer information
			PriroRex.String(stringKey + constantSkillString,
			                       PriroRex.Number(effect.HealthPerTickMultiplier, percentNumberFormat),
			                       PriroRex.Number(effect.Interval / 1000f, numberFormat)) :
			PriroRex.String(stringKey,
			                       PriroRex.Number(effect.HealthPerTickMultiplier, percentNumberFormat),
			                       PriroRex.Number(effect.Interval / 1000f, numberFormat),
			                       PriroRex.Number(effect.Duration / 1000f, numberFormat));

		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplayDamageShield(DamageShieldDef effect, ref string statsList, string procString)
	{
		// Shows both the flat ShieldStrength and its multiplier. Unlike the other timed effects,
		// there is no FOREVER variant here, so a zero Duration is shown as 0 seconds.
		string effectString = PriroRex.String("ABILITYSTAT_DamageShield",
		                                            PriroRex.Number(effect.ShieldStrength, numberFormat),
		                                            PriroRex.Number(effect.ShieldStrengthMultiplier, percentNumberFormat),
		                                            PriroRex.Number(effect.Duration / 1000f, numberFormat));
		
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	/// <summary>
	/// Gold drop, affinity and area-of-effect range modifiers all show their raw modifier as a
	/// percentage, without subtracting 1.
	/// </summary>
	private static void DisplayGoldDrop(GoldDropModifierDef effect, ref string statsList)
	{
		string statString = PriroRex.String("ABILITYSTAT_GoldDropModifier", PriroRex.Number(effect.GoldDropModifier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statString);
	}

	private static void DisplayAffinityModifier(AffinityModifierEffectDef effect, ref string statsList)
	{
		string statString = PriroRex.String("ABILITYSTAT_AFFINITYMODIFIER", PriroRex.Number(effect.AffinityModifier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statString);
	}

	private static void DisplayAoeRangeModifier(AreaOfEffectRangeModifierDef effect, ref string statsList)
	{
		string statString = PriroRex.String("ABILITYSTAT_RANGEMODIFIER", PriroRex.Number(effect.RangeModifier, percentNumberFormat));
		Util.AddToStringListNewLine(ref statsList, statString);
	}

	/// <summary>
	/// Throwable and trap damage modifiers choose the FOREVER key when Duration is 0, but are never
	/// wrapped with a proc key.
	/// </summary>
	private static void DisplayThrowableItemDamageModifier(ThrowableItemDamageModifierDef effect, ref string statsList)
	{
		string stringKey = "ABILITYSTAT_THROWABLEDAMAGE";
		string effectString = effect.Duration == 0 ? 
			PriroRex.String(stringKey + constantSkillString, PriroRex.Number(effect.ThrowableItemDamageModifier, percentNumberFormat)) : 
				PriroRex.String(stringKey, PriroRex.Number(effect.ThrowableItemDamageModifier, percentNumberFormat), PriroRex.Number(effect.Duration / 1000f, numberFormat));
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplayTrapDamageModifier(TrapDamageModifierDef effect, ref string statsList)
	{
		string stringKey = "ABILITYSTAT_TRAPDAMAGE";
		string effectString = effect.Duration == 0 ? 
			PriroRex.String(stringKey + constantSkillString, PriroRex.Number(effect.TrapDamageModifier, percentNumberFormat)) : 
				PriroRex.String(stringKey, PriroRex.Number(effect.TrapDamageModifier, percentNumberFormat), PriroRex.Number(effect.Duration / 1000f, numberFormat));
		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplaySpeedModifier(SpeedModifierDef effect, ref string statsList, string procString)
	{
		string stringKey = string.Empty;
		// The key is chosen by comparing with 1. A modifier of exactly 1 adds no line at all.
		if(effect.SpeedModifier < 1f)
		{
			stringKey = "ABILITYSTAT_SPEEDDEBUFF";
		}
		else if(effect.SpeedModifier > 1f)
		{
			stringKey = "ABILITYSTAT_SPEEDBUFF";
		}
		// if == 1 -> buff/debuff that has no effect, don't show it here.
		else
		{
			return;
		}
		
		// Only a buff has 1 subtracted. For example, 1.3 is shown as 0.3, while a debuff of 0.7 is
		// passed on as 0.7.
		var speedModifier = effect.SpeedModifier > 1f ? effect.SpeedModifier - 1f : effect.SpeedModifier;

		string effectString = effect.Duration == 0 ? 
			PriroRex.String(stringKey + constantSkillString, PriroRex.Number(speedModifier, percentNumberFormat)) : 
			PriroRex.String(stringKey, PriroRex.Number(speedModifier, percentNumberFormat), PriroRex.Number(effect.Duration / 1000f, numberFormat));

		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}

		Util.AddToStringListNewLine(ref statsList, effectString);
	}

	private static void DisplayStun(StunDef effect, ref string effectsList, string procString)
	{
		// A stun line shows only its duration in seconds.
		string effectString = PriroRex.String("ACTION_EFFECT_DESCRIPTION_STUN", PriroRex.Number(effect.Duration / 1000f, numberFormat));
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref effectsList, effectString);
	}

	private static void DisplayKnockBack(KnockbackDef effect, ref string effectsList, string procString)
	{
		string stringKey = string.Empty;
		// A distance within 0.001 of 1 uses the singular key. This tolerance avoids exact float
		// comparison, so 1.0004 still reads as one meter.
		if(Mathf.Abs(effect.Distance - 1) < 0.001f)
		{
			stringKey = "ACTION_EFFECT_DESCRIPTION_KNOCKBACK_METER";
		}
		else
		{
			stringKey = "ACTION_EFFECT_DESCRIPTION_KNOCKBACK_METERS";
		}
		string effectString = PriroRex.String(stringKey, PriroRex.Number(effect.Distance, numberFormat));
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref effectsList, effectString);
	}

	private static void DisplayPull(PullDef effect, ref string effectsList, string procString)
	{
		string stringKey = string.Empty;
		if(Mathf.Abs(effect.Distance - 1) < 0.001f)
		{
			stringKey = "ACTION_EFFECT_DESCRIPTION_PULL_METER";
		}
		else
		{
			stringKey = "ACTION_EFFECT_DESCRIPTION_PULL_METERS";
		}
		string effectString = PriroRex.String(stringKey, PriroRex.Number(effect.Distance, numberFormat));
		// if the effect doesn't have a 100% chance to proc, display effect differently
		if(effect.ProcRate < 1f)
		{
			effectString = PriroRex.String(procString, effectString);
		}
		Util.AddToStringListNewLine(ref effectsList, effectString);
	}

	private static void DisplayAttributeModifier(AttributeModifierEffectDef effect, ref string statsList)
	{
		// The modifier set is looked up by id. If it is missing, a warning is logged and no lines
		// are added.
		AttributeModifierSet attributeModifierSet = AttributeModifierSetController.Instance.FindById(effect.AttributeModifierSetId);
		if(attributeModifierSet == null)
		{
			Debug.LogWarning("Unknown modifier set " + effect.AttributeModifierSetId);
			return;
		}

		// Get the attribute string key value and modifier for each attribute in the modifier set
		foreach(var attributeType in System.Enum.GetValues(typeof(Attribute)))
		{
			Attribute attribute = (Attribute)attributeType;
			float modifier = attributeModifierSet.GetModifierForAttribute(attribute);

			string attributeStringKey = string.Empty;
			switch(attribute)
			{
				case Attribute.AttackPower:
				{
					attributeStringKey = "UI_Attribute_AttackPower";
					break;
				}
					
				case Attribute.AttackRange:
				{
					attributeStringKey = "UI_Attribute_AttackRange";
					break;
				}
					
				case Attribute.CriticalHit:
				{
					attributeStringKey = "UI_Attribute_CriticalHit";
					break;
				}
					
				case Attribute.Evade:
				{
					attributeStringKey = "UI_Attribute_Evade";
					break;
				}
					
				case Attribute.Health:
				{
					attributeStringKey = "UI_Attribute_Health";
					break;
				}

				case Attribute.AttackDelay:
				{
					attributeStringKey = "UI_ATTRIBUTE_ATTACKDELAY";
					break;
				}

				case Attribute.BaseWeaponDamage:
				{
					attributeStringKey = "UI_ATTRIBUTE_BASEDAMAGE";
					break;
				}
				// custom case for statuses that apply DamageOverTime stat effect. Not displayed here.				                   
				case Attribute.StatusModifier:
				// StatusModifier and any attribute without a key are skipped before their modifier
				// is used.
				default:
				{
					// Not an actual attribute that should have its modifier set as a % increase/decrease.
					continue;
				}
			}

			// apply modifier differently for attributes multipled by 100/-100%
			// e.g. attack delay uses modifier directly and not % difference
			bool applyModifierNoDiff = attribute == Attribute.AttackDelay || attribute == Attribute.StatusModifier;
			// For AttackDelay, a lower value counts as an increase: 0.9 gives 1 − 0.9 = 0.1. For
			// the other attributes, a value of 1.2 gives 1.2 − 1 = 0.2.
			float diffModifier = applyModifierNoDiff ? 1 - modifier : modifier - 1;
			             
			// ignore crazy small mod values
			float modifierAbs = Mathf.Abs(diffModifier);
			// Differences below 0.001 in size are treated as no change and add no line.
			if(modifierAbs < 0.001f)
			{
				continue;
			}
			
			// Which increase/decrease string key to use
			string effectStringKey = diffModifier > 0.001f ? "UI_IncreaseAttribute" : "UI_DecreaseAttribute";

			// Display effect
			if(effect.Duration > 0)
			{
				Util.AddToStringListNewLine(ref statsList, PriroRex.String(effectStringKey + "TIME", PriroRex.String(attributeStringKey), PriroRex.Number(modifierAbs, percentNumberFormat), PriroRex.Number(effect.Duration / 1000f, numberFormat)));
			}
			else
			{
				Util.AddToStringListNewLine(ref statsList, PriroRex.String(effectStringKey, PriroRex.String(attributeStringKey), PriroRex.Number(modifierAbs, percentNumberFormat)));
			}
		}
	}
}
