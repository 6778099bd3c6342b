/*
 * Turns game-server notifications into Unity client behaviour for the Photon MMO demo. Connection,
 * world, loot and load-balance events arrive through the handlers that AttachEvents subscribes,
 * and the other public On* methods of IGameListener are called directly. Most handlers look up the
 * affected Item's ItemModelResponder through the shared GameController, then animate it, schedule
 * Causatum effects on the local Player, show combat text or HUD messages, or spawn a prefab.
 * Prefab spawns go through PrefabSpawner with a completion callback, so those callbacks look
 * entities up again and destroy the spawned object when its owner is gone. Debug and info logging
 * depend on the controller's DebugLogFilter, and the subscribed handlers only fire once
 * AttachEvents has run.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public sealed class GameListener : IGameListener
{
  /// <summary>
  /// Keeps the controller for the listener's whole life. Most handlers dereference it, so a null
  /// controller makes the first such event throw.
  /// </summary>
  public GameListener(GameController gameController)
  {
    this.GameController = gameController;
  }

  /// <summary>
  /// Fired when the local player revives
  /// </summary>
  public event Action PlayerRevived;

  /// <summary>
  /// Has a private setter, and only the constructor assigns it.
  /// </summary>
  public GameController GameController { get; private set; }

  /// <summary>
  /// Wires server events to handlers. C# events keep every subscription, so calling this twice on
  /// the same Game makes each handler run twice per event. UnassignedHandlerError goes straight to
  /// LogWarning, so it never depends on DebugLogFilter.
  /// </summary>
  public void AttachEvents(Game game)
  {
    game.ServerEvents.UnassignedHandlerError += LogWarning;
    game.ServerEvents.Connected += this.OnConnect;
    game.ServerEvents.Loadbalance += this.OnLoadBalance;
    game.ServerEvents.Disconnected += this.OnDisconnect;
    game.ServerEvents.LoadbalanceDisconnected += this.OnLoadbalanceDisconnect;
    game.ServerEvents.WorldEntered += this.OnWorldEntered;
    game.ServerEvents.LootDropped += OnLootDropped;
  }

  /// <summary>
  /// DebugLogFilter works as a threshold. At 0 both debug and info print, at 1 only info prints,
  /// and at 2 or more both are silent. Warnings and errors print at every setting.
  /// </summary>
  public bool IsDebugLogEnabled
  {
    get { return this.GameController.DebugLogFilter < 1; }
  }

  public bool IsInfoLogEnabled
  {
    get { return this.GameController.DebugLogFilter < 2; }
  }

  public void LogDebug(string message)
  {
    if (this.IsDebugLogEnabled)
    {
      // The frame number is joined to the message with no separator, so frame 120 and message "x"
      // print as "(DEBUG) 120x".
      Debug.Log("(DEBUG) " + this.GameController.FrameNumber + message);
    }
  }

  public void LogInfo(string message)
  {
    if (this.IsInfoLogEnabled)
    {
      Debug.Log("(INFO) " + this.GameController.FrameNumber + message);
    }
  }

  public void LogWarning(string message)
  {
    Debug.LogWarning(message);
  }

  public void LogError(string message)
  {
    Debug.LogError(message);
  }

  public void LogError(Exception exception)
  {
    Debug.LogError(exception.ToString());
  }

  /// <summary>
  /// Classifies by substring in this order, and the first match wins: a message containing both
  /// "ERROR" and "INFO" is logged as an error. The debug branch needs the colon in "DEBUG:", so a
  /// bare "DEBUG" falls to the last branch and is also logged as an error.
  /// </summary>
  public void LogServerMessage(string message)
  {
    if (message.Contains("FATAL") || message.Contains("ERROR"))
    {
      Debug.LogError("SERVER MESSAGE: " + message);
    }
    else if (message.Contains("WARN"))
    {
      Debug.LogWarning("SERVER MESSAGE: " + message);
    }
    else if (message.Contains("INFO"))
    {
      if (this.IsInfoLogEnabled)
      {
        // LogInfo adds its own "(INFO) " tag and frame number and checks the filter again, so the
        // output reads "(INFO) <frame>SERVER MESSAGE: ...".
        this.LogInfo("SERVER MESSAGE: " + message);
      }
    }
    else if (message.Contains("DEBUG:"))
    {
      if (this.IsDebugLogEnabled)
      {
        this.LogDebug("SERVER MESSAGE: " + message);
      }
    }
    else
    {
      // unknown message to the logger. Log it anyway because it might be
      // part of a longer format we want the whole thing to survive in the logs
      // (as is the case with stack traces)
      Debug.LogError("SERVER MESSAGE: " + message);
    }
  }

  private void OnLoadBalance()
  {
  }

  /// <summary>
  /// A successful connection hands off at once to the controller's authentication step.
  /// </summary>
  private void OnConnect()
  {
    this.GameController.DoAuthentication();
  }

  /// <summary>
  /// Return code 1025 exits before anything changes, leaving the authentication subscription and
  /// the UI as they are. Any other code unsubscribes from authentication and then, unless a
  /// ConnectionPanel is the top menu, loads the disconnected screen with -1 instead of the server
  /// code.
  /// </summary>
  private void OnLoadbalanceDisconnect(int returnCode)
  {
    if (returnCode == 1025)
    {
      return; // not an error
    }

    // Unsubscribing happens before the menu check, so it still runs when a ConnectionPanel is
    // showing and no screen is loaded.
    this.GameController.UnsubscribeFromAuthenticate();

    if (this.GameController.UIManager.PeekMenu() is ConnectionPanel)
    {
      // don't show anything in the big ol HUD
      return;
    }

    this.GameController.StartCoroutine(this.GameController.LoadDisconnected(-1));
  }

  /// <summary>
  /// Follows the same flow as OnLoadbalanceDisconnect with no code excluded, and passes the Photon
  /// StatusCode to LoadDisconnected as its int value.
  /// </summary>
  private void OnDisconnect(StatusCode statusCode)
  {
    this.GameController.UnsubscribeFromAuthenticate();

    if (this.GameController.UIManager.PeekMenu() is ConnectionPanel)
    {
      // don't show anything in the big ol HUD
      return;
    }

    this.GameController.StartCoroutine(this.GameController.LoadDisconnected((int) statusCode));
  }

  private void OnWorldEntered(bool startingWorld)
  {
    this.GameController.OnWorldEntered(startingWorld);
  }

  /// <summary>
  /// Aggro is removed first, so the item leaves combat tracking even when it has no Actor. Items
  /// missing from Actors are skipped silently, and an entry that maps to null only logs a warning.
  /// </summary>
  public void OnItemDied(Item item)
  {
    // some party clean-up
    this.GameController.CombatModeController.RemoveAggro(item);

    Actor actor;
    if (this.GameController.Actors.TryGetValue(item, out actor))
    {
      if (actor == null)
      {
        Debug.LogWarning("null actor for item " + item.Text + " in OnItemDied");
        return;
      }

      actor.OnDeath();
    }
  }

  /// <summary>
  /// The action name is read from properties only on the failure path, for the log line. A missing
  /// "action" key there throws KeyNotFoundException. On success the whole dictionary is passed on
  /// unchanged.
  /// </summary>
  public void OnItemActionPerformed(Item item, Dictionary<object, object> properties)
  {
    var entity = GameController.GetItemModelResponderForItem(item);
    if (entity == null)
    {
      string action = (string) properties["action"];
      Debug.LogError("OnItemActionPerformed: " + action + " action, local item for actor " + item.Id +
                     " doesn't exist");
      return;
    }

    entity.DoItemAction(properties);
  }

  /// <summary>
  /// Every properties[...] read in this method uses the Dictionary indexer with a direct cast. A
  /// missing key throws KeyNotFoundException, and a value boxed as a different type throws
  /// InvalidCastException. The StatusChangeType value selects one case below. Most cases only set
  /// createText, text, style and severity or schedule Causatum work, and the shared block at the
  /// end turns those locals into combat text.
  /// </summary>
  public void OnItemStatusChanged(Item item, Dictionary<object, object> properties)
  {
    OperationResponseCode responseCode = (OperationResponseCode) properties[ParameterKey.StatusChangeType];
    ItemModelResponder imr = GameController.GetItemModelResponderForItem(item);

    // Without a responder processing ends here, before the switch, so this status change produces
    // no animation, Causatum or text.
    if (imr == null)
    {
      Debug.LogWarning("Failed to find item model responder for item " + item.Id + " and type " +
                       (ItemType) item.Type + " with item status changed " + responseCode);
      // if you're calling this method from game events, there always should be an item model responder assigned to the item - but for the player's inventory screen, they don't need to be assigned to anything, and e.g. damage being dealt to them actually will get us here
      return;
    }

    // isCharacterPlayer marks the local player's own item. It decides where combat text goes,
    // which camera-shake range applies, and whether the (Player) casts below run.
    bool isCharacterPlayer = item.IsMine;
    bool createText = false;
    string text = string.Empty;
    CombatText.Severity combatTextSeverity = CombatText.Severity.Normal;
    CombatText.Style combatTextStyle = CombatText.Style.Neutral;
    bool showSourceSpellName = true;

    switch (responseCode)
    {
      case OperationResponseCode.ChangeHealthDecrease:
        // Source id and type identify the item that dealt the damage. If that item is the local
        // player's own, isEnemyEffect is set, which means the local player caused this damage.
        int sourceId = (int) properties[ParameterKey.SourceActorId];
        byte sourceType = (byte) properties[ParameterKey.SourceItemType];

        bool isEnemyEffect = false;
        float shakeMultiplier = 1f;

        Item sourceItem;
        if (GameController.Game.Actors.TryGetItem(sourceType, sourceId, out sourceItem) &&
            sourceItem != null && sourceItem.IsMine)
        {
          isEnemyEffect = true;
        }

        int amount = (int) properties[ParameterKey.Amount];

        // some gids haven't been covered by networkDefs
        float normalizedHealth = 0.15f;
        // When MaxHealth is unknown the ratio stays at 0.15. Example: 50 damage against a
        // MaxHealth of 200 gives 0.25.
        if (item.MaxHealth.HasBeenSet)
        {
          normalizedHealth = (float) amount / (float) item.MaxHealth.Value;
        }

        // The value is unboxed as int first because a boxed int can only be unboxed to int, and
        // casting the object straight to byte would throw. The byte is then read as a
        // CombatResult.
        var combatResult = (CombatResult) ((byte) (int) properties[ParameterKey.CombatResult]);
        // Sets the text and shake per result. Evade and Miss show a random localized word and no
        // number, Critical triples the shake, and Absorbed sets it to zero. Any other result
        // returns at once with no text or shake. Only Normal and Critical call OnDamageTaken.
        switch (combatResult)
        {
          case CombatResult.Evade:
            text = PriroRex.String(Util.RandomElement(CombatText.VocabEvadeKeys));
            break;
          case CombatResult.Miss:
            text = PriroRex.String(Util.RandomElement(CombatText.VocabMissedKeys));
            break;
          case CombatResult.Critical:
            imr.OnDamageTaken(combatResult);
            text = string.Format(
                "-{0} {1}",
                PriroRex.Number(amount),
                PriroRex.String(Util.RandomElement(CombatText.VocabCriticalKeys)));
            combatTextSeverity = CombatText.Severity.High;
            shakeMultiplier = 3f;
            break;
          case CombatResult.Normal:
            imr.OnDamageTaken(combatResult);
            text = string.Format("-{0}", PriroRex.Number(amount));
            break;
          case CombatResult.Absorbed:
            text = PriroRex.String("UI_Absorbed", new string[]
            {
              PriroRex.Number(amount)
            });
            shakeMultiplier = 0;
            break;
          default:
            Debug.LogError("unhandled combat result " + combatResult);
            return;
        }

        // Colour follows who benefits: real damage on a friendly item is Negative and on an
        // unfriendly item Viable, and Absorbed, Miss and Evade reverse that.
        switch (combatResult)
        {
          case CombatResult.Absorbed:
          case CombatResult.Miss:
          case CombatResult.Evade:
            combatTextStyle = item.Friendly ? CombatText.Style.Viable : CombatText.Style.Negative;
            break;
          case CombatResult.Normal:
          case CombatResult.Critical:
            combatTextStyle = item.Friendly ? CombatText.Style.Negative : CombatText.Style.Viable;
            break;
          default:
            Debug.Log("unhandled combat result " + combatResult);
            break;
        }

        // only create combat text if this actor is the local player or in the local player's party
        if (isCharacterPlayer || isEnemyEffect)
        {
          // Text appears only when the stored preference equals 1, and it defaults to 1 if never
          // saved. Damage the local player dealt leaves out the spell-name suffix, but a
          // passive-spell suffix can still be added further down.
          if (PlayerPrefs.GetInt(DamagePrefs.DamageNumbersEnabled, 1) == 1)
          {
            createText = true;
            if (isEnemyEffect)
            {
              showSourceSpellName = false;
            }
          }
        }

        if (isCharacterPlayer)
        {
          // Mathf.Lerp clamps the ratio to 0..1. Example: a ratio of 0.25 gives 0.15 + 0.35 * 0.25
          // = 0.2375, and a critical triples that to 0.7125. Damage above MaxHealth caps at 0.5
          // before the multiplier.
          float strength = Mathf.Lerp(0.15f, 0.50f, normalizedHealth);
          strength *= shakeMultiplier;
          CameraController.Instance.StartCameraShake(imr.gameObject, strength, CombatText.Duration);
        }
        else if (isEnemyEffect)
        {
          // Damage the local player dealt uses the gentler 0.10 to 0.20 range, so the same 0.25
          // ratio gives 0.125. The shake is anchored on the damaged item's object.
          float strength = Mathf.Lerp(0.10f, 0.20f, normalizedHealth);
          strength *= shakeMultiplier;
          CameraController.Instance.StartCameraShake(imr.gameObject, strength, CombatText.Duration);
        }

        break;
      case OperationResponseCode.ChangeHealthIncrease:
        // The restore callback runs for every ChangeHealthIncrease, but text needs an Amount. The
        // FromSpell case below shows the same text without calling OnHealthRestored.
        imr.OnHealthRestored();
        if (properties.ContainsKey(ParameterKey.Amount))
        {
          createText = true;
          combatTextStyle = CombatText.Style.Heal;
          text = PriroRex.String("UI_HealthGained",
                                        new string[] {PriroRex.Number((int) properties[ParameterKey.Amount])});
          combatTextSeverity = CombatText.Severity.Normal;
        }

        break;
      case OperationResponseCode.ChangeHealthIncreaseFromSpell:
        if (properties.ContainsKey(ParameterKey.Amount))
        {
          createText = true;
          combatTextStyle = CombatText.Style.Heal;
          text = PriroRex.String("UI_HealthGained",
                                        new string[] {PriroRex.Number((int) properties[ParameterKey.Amount])});
          combatTextSeverity = CombatText.Severity.Normal;
        }

        break;
      case OperationResponseCode.ChangeSpeedSpellEffect:
        if (isCharacterPlayer)
        {
          // The cast assumes the local player's responder is a Player and throws
          // InvalidCastException if it is not.
          Player p = (Player) imr;

          int causatumDurationMillis = (int) properties[ParameterKey.Duration];
          // A zero duration means no expiry: int.MaxValue milliseconds becomes about 2147483.6
          // seconds. A normal value such as 2500 ms becomes 2.5 seconds.
          if (causatumDurationMillis == 0)
          {
            causatumDurationMillis = int.MaxValue;
          }

          Causatum speedModifierCausatum = new Causatum
          {
            priority = Causatum.Priority.SpeedModifier,
            remainingTime = causatumDurationMillis / 1000f,
            speedModifier = (float) properties[ParameterKey.SpeedModifer],
            type = Causatum.Type.SpeedModifier,
          };

          p.CausatumScheduler.AddCausatum(speedModifierCausatum);

          // inform the player that this event happened
          this.GameController.UIManager.HUD.Errors.AddMessage(PriroRex.String("UI_SPEEDDEBUFF"));
        }
        else
        {
          // Other items only get floating text at High severity, and no Causatum is scheduled for
          // them.
          createText = true;
          combatTextStyle = item.Friendly ? CombatText.Style.Viable : CombatText.Style.Negative;
          text = PriroRex.String("UI_SPEEDDEBUFF");
          combatTextSeverity = CombatText.Severity.High;
        }

        break;
      case OperationResponseCode.ChangeSpeedSpellBuff:
        // Unlike the debuff, the buff text is shown for every item including the local player, and
        // the local player also gets the Causatum.
        createText = true;
        combatTextStyle = CombatText.Style.Neutral;
        text = PriroRex.String("UI_SpeedBuff");
        combatTextSeverity = CombatText.Severity.Normal;

        if (isCharacterPlayer)
        {
          Player p = (Player) imr;

          int causatumDurationMillis = (int) properties[ParameterKey.Duration];
          if (causatumDurationMillis == 0)
          {
            causatumDurationMillis = int.MaxValue;
          }

          Causatum speedModifierCausatum = new Causatum
          {
            priority = Causatum.Priority.SpeedModifier,
            remainingTime = causatumDurationMillis / 1000f,
            speedModifier = (float) properties[ParameterKey.SpeedModifer],
            type = Causatum.Type.SpeedModifier,
          };

          p.CausatumScheduler.AddCausatum(speedModifierCausatum);
        }

        break;
      case OperationResponseCode.SpellQueueReset: // nothing visual here!
      case OperationResponseCode.ChangeCurrMaxHealth:
        break; // internal gameserver
      case OperationResponseCode.Stunned:
        // The Stunned animation event is sent to any item, local or not, before the Causatum that
        // only the local player gets.
        this.SendCharAnimEvent(imr, CharacterAnimation.Event.Stunned);
        if (isCharacterPlayer)
        {
          Player p = (Player) imr;

          // No zero substitution happens here, so 0 ms gives a remaining time of 0 and 1500 ms
          // gives 1.5 seconds.
          Causatum stunCausatum = new Causatum()
          {
            priority = Causatum.Priority.Stun,
            remainingTime = ((int) properties[ParameterKey.Duration] / 1000f),
            type = Causatum.Type.Stun,
          };

          p.CausatumScheduler.AddCausatum(stunCausatum);

          // inform the player that this event happened
          this.GameController.UIManager.HUD.Errors.AddMessage(PriroRex.String("UI_STUNNED"));
        }
        else
        {
          createText = true;
          combatTextStyle = item.Friendly ? CombatText.Style.Viable : CombatText.Style.Negative;
          text = PriroRex.String("UI_STUNNED");
          combatTextSeverity = CombatText.Severity.High;
        }

        break;
      case OperationResponseCode.StunRemoved:
        // The end of a stun only resets the animation, and no Causatum is touched here.
        this.SendCharAnimEvent(imr, CharacterAnimation.Event.Idle);
        // instead of animating to idle, we could also add a "released" state to animations that plays a get-up animation
        break;
      case OperationResponseCode.Immobilized:
        if (isCharacterPlayer)
        {
          Player p = (Player) imr;
          Vector3 targetPos = Util.ToVector3((float[]) properties[ParameterKey.Target]);
          // The Reposition Causatum carries the server's target position with a remaining time of
          // Mathf.Epsilon. No type field is assigned, and non-local items get nothing in this
          // case.
          Causatum reposition = new Causatum
          {
            priority = Causatum.Priority.Reposition,
            remainingTime = Mathf.Epsilon,
            sourcePosition = targetPos,
          };
          p.CausatumScheduler.AddCausatum(reposition);
        }

        break;
      case OperationResponseCode.Knockback:
        this.SendCharAnimEvent(imr, CharacterAnimation.Event.Knockback);
        if (isCharacterPlayer)
        {
          Player p = (Player) imr;
          float distance = (float) properties[ParameterKey.Distance];
          // Knockback timing comes from the server's duration in milliseconds, while Pull below
          // works it out from distance and speed.
          int knockbackDurationMillis = (int) properties[ParameterKey.Duration];
          Vector3 sourcePos = Util.ToVector3((float[]) properties[ParameterKey.Target]);

          // duration is of the distance... interpolate
          Causatum knock = new Causatum
          {
            priority = Causatum.Priority.Knockback,
            type = Causatum.Type.Knockback,
            remainingTime = (knockbackDurationMillis / 1000f),
            distance = distance,
            sourcePosition = sourcePos,
          };
          p.CausatumScheduler.AddCausatum(knock);
        }

        break;
      case OperationResponseCode.KnockbackDone:
        SendCharAnimEvent(imr, CharacterAnimation.Event.Idle);
        break; // animate back to idle
      case OperationResponseCode.Pull:
        // Pull reuses the Knockback animation event; only the Causatum type and its timing differ.
        this.SendCharAnimEvent(imr, CharacterAnimation.Event.Knockback);
        if (isCharacterPlayer)
        {
          Player p = (Player) imr;
          float distance = (float) properties[ParameterKey.Distance];
          // remainingTime is distance / speed in float arithmetic: 6 over 12 gives 0.5 seconds. A
          // speed of 0 gives infinity, or NaN when the distance is also 0.
          float speed = (float) properties[ParameterKey.Speed];
          Vector3 sourcePos = Util.ToVector3((float[]) properties[ParameterKey.Target]);

          // duration is of the distance... interpolate
          Causatum knock = new Causatum
          {
            priority = Causatum.Priority.Knockback,
            type = Causatum.Type.Pull,
            remainingTime = (distance / speed),
            distance = distance,
            speed = speed,
            sourcePosition = sourcePos,
          };
          p.CausatumScheduler.AddCausatum(knock);
        }

        break;
      case OperationResponseCode.PullDone:
        SendCharAnimEvent(imr, CharacterAnimation.Event.Idle);
        break; // animate back to idle
      case OperationResponseCode.Immune:

        // The spell key is localized separately and shown in parentheses. The shared block can
        // append another spell name afterwards, because showSourceSpellName is still true.
        string spellKey = (string) properties[ParameterKey.SpellLocalizationKey];

        createText = true;
        text = PriroRex.String("UI_IMMUNE") + " (" + PriroRex.String(spellKey) + ")";
        // "immunity absorbed damage from X!"
        combatTextStyle = CombatText.Style.Neutral;
        combatTextSeverity = CombatText.Severity.Normal;

        break;
      case OperationResponseCode.ChangeAbsorb:
        // Shield text appears only over non-friendly items, and only when the server sends an
        // Amount.
        if (!item.Friendly && (properties.ContainsKey(ParameterKey.Amount)))
        {
          int absorbedAmount = (int) properties[ParameterKey.Amount];

          createText = true;
          text = PriroRex.String("UI_Shielded", new string[]
          {
            PriroRex.Number(absorbedAmount)
          });
          combatTextStyle = CombatText.Style.Positive;
          combatTextSeverity = CombatText.Severity.High;
        }

        break;
      // These codes get no client reaction. Listing them keeps them out of the default case, which
      // throws.
      case OperationResponseCode.CastSpell:
      case OperationResponseCode.StopConcentration:
      case OperationResponseCode.StartConcentration:
      case OperationResponseCode.ChangeManaDecrease:
      case OperationResponseCode.ChangeManaIncrease:
      case OperationResponseCode.SpellModifierIncreasesNextInterval:
        break;
      case OperationResponseCode.AggroChanged:
        imr.OnAggro();
        break;
      case OperationResponseCode.NoChange:
        break;
      default:
        // Any code not listed throws NotImplementedException, so a new server status code reaches
        // the caller instead of being ignored.
        throw new NotImplementedException("OnItemStatusChanged(): Unhandled status change " + responseCode);
    }

    if (createText)
    {
      if (properties != null)
      {
        // The regular spell name is used when SpellId is present and names are allowed. Otherwise,
        // including damage the local player dealt, a PassiveSpellId can still add its name. A
        // definition id not found locally leaves the text unchanged.
        if (showSourceSpellName && properties.ContainsKey(ParameterKey.SpellId))
        {
          int spellId = (int) properties[ParameterKey.SpellId];
          SpellDefinition sd = SpellDefinitionController.Instance.FindById(spellId);
          if (sd != null)
          {
            text = text + " (" + Util.GetLocalizedName(sd) + ")";
          }
        }
        else if (properties.ContainsKey(ParameterKey.PassiveSpellId))
        {
          int passiveSpellId = (int) properties[ParameterKey.PassiveSpellId];
          PassiveSpellDefinition psd = PassiveSpellDefinitionController.Instance.FindById(passiveSpellId);
          if (psd != null)
          {
            text = text + " (" + Util.GetLocalizedName(psd) + ")";
          }
        }
      }

      // The local player's text goes through PlayerComponent instead of its responder; every other
      // item shows text through its own responder.
      if (isCharacterPlayer)
      {
        this.GameController.PlayerComponent.AddCombatText(text, combatTextStyle, combatTextSeverity);
      }
      else
      {
        imr.AddCombatText(text, combatTextStyle, combatTextSeverity);
      }
    }
  }

  private void SendCharAnimEvent(ItemModelResponder responder, CharacterAnimation.Event e)
  {
    // GetComponentInChildren also searches the responder's own object. The implicit bool test on
    // the Unity object skips the event when none is found.
    var charAnim = responder.gameObject.GetComponentInChildren<CharacterAnimation>();
    if (charAnim)
    {
      charAnim.TriggerEvent(e);
    }
  }

  public void OnItemAttacked(Item item, int attackTimeStamp, int currentTimeStamp)
  {
    ItemModelResponder entity = this.GameController.GetItemModelResponderForItem(item);
    if (entity != null)
    {
      entity.DoAttack(attackTimeStamp, currentTimeStamp);
    }
  }

  public void OnProjectile(Item source, Item target, int modelId, float speed)
  {
    // Model id 0 means there is nothing to spawn.
    if (modelId == 0)
    {
      return; // no model to spawn
    }

    // Both getters look up the source again on each call and fall back to the origin and identity
    // when it is gone, so the spawner can call them at any time and still get a usable value.
    Func<Vector3> getPosFunc = () =>
    {
      ItemModelResponder entity = this.GameController.GetItemModelResponderForItem(source);
      if (entity != null)
      {
        return entity.transform.position;
      }

      return Vector3.zero;
    };

    Func<Quaternion> getRotFunc = () =>
    {
      ItemModelResponder entity = this.GameController.GetItemModelResponderForItem(source);
      if (entity != null)
      {
        return entity.transform.rotation;
      }

      return Quaternion.identity;
    };

    // The completion callback can run after the source or target has gone, so it looks them up
    // again. The projectile is destroyed if the source is missing, or, when it has an
    // EffectComplex, if the target is missing.
    PrefabSpawner.SpawnById(modelId, (projectile =>
    {
      if (projectile == null)
      {
        Debug.LogWarning("Failed to spawn projectile prefab");
        return;
      }

      ItemModelResponder entity = this.GameController.GetItemModelResponderForItem(source);
      if (entity == null)
      {
        Debug.LogError("null source entity for projectile (probably from async spawn delay?), destroying it");
        UnityEngine.Object.Destroy(projectile);
        return;
      }

      // A zero local position and rotation under the source's transform place the projectile
      // exactly at the source.
      projectile.transform.parent = entity.transform;
      projectile.transform.localPosition = Vector3.zero;
      projectile.transform.localRotation = Quaternion.identity;

      // push transforms into projectile to mimic what a game effect looks like so we can use the same config component & prefabs
      var ec = projectile.GetComponent<EffectComplex>();
      if (ec != null)
      {
        ec.AttachTo(entity.gameObject, false);

        ItemModelResponder targetEntity = this.GameController.GetItemModelResponderForItem(target);
        if (targetEntity == null)
        {
          Debug.LogWarning("Null target actor for projectile (probably from async spawn delay?), destroying it");
          UnityEngine.Object.Destroy(projectile);
          return;
        }

        // The server's speed is passed unchanged to the effect's targeting.
        ec.SetTarget(targetEntity.gameObject, speed);
      }
      else
      {
        Debug.LogWarning("No EffectComplex component found on projectile " + projectile.name, projectile);
      }
    }), getPosFunc, getRotFunc);
  }

  public void OnItemThrown(Item item, float[] targetPos, float duration, int serverTimeStamp)
  {
    ItemModelResponder itemResponder = this.GameController.GetItemModelResponderForItem(item);
    if (itemResponder == null)
    {
      Debug.LogWarning("Responder == null for item " + item.Id + " in OnItemThrown");
      return;
    }

    // The server's float[] target is converted with Util.ToVector3, and duration and timestamp are
    // passed through unchanged.
    itemResponder.DoThrowableItemThrow(Util.ToVector3(targetPos), duration, serverTimeStamp);
  }

  public void OnCarriableItemDropped(Item item)
  {
    ItemModelResponder itemResponder = this.GameController.GetItemModelResponderForItem(item);
    if (itemResponder == null)
    {
      Debug.LogWarning("Responder == null for item " + item.Id + " in OnCarriableItemDropped");
      return;
    }

    itemResponder.OnCarriableItemDropped();
  }

  /// <summary>
  /// This private handler is subscribed in AttachEvents. The HUD message is added before the model
  /// checks, so loot with no model still announces itself.
  /// </summary>
  void OnLootDropped(LootDroppedEventArgs eventArgs)
  {
    int itemDefId = eventArgs.itemDefId;
    if (itemDefId == 0)
    {
      // no item
      return;
    }

    // spawn the visual loot object that will bounce across the ground
    InventoryItemDefinition item = InventoryItemDefinitionController.Instance.FindById(itemDefId);
    if (item == null)
    {
      Debug.LogWarning("loot dropped for item def id " + itemDefId +
                       " but no item was found in the local item database");
      return;
    }

    string itemReceivedMessageKey = PriroRex.String("UI_ItemReceived", Util.GetLocalizedName(item));

    // Skill-point and experience-point currencies use a message that includes the quantity. For
    // every other item the quantity is not shown.
    if (item.Type == InventoryItemType.CurrencySkillPoints || item.Type == InventoryItemType.CurrencyExperiencePoints)
    {
      itemReceivedMessageKey = PriroRex.String("UI_ITEMRECEIVEDCURRENCY",
                                                      PriroRex.Number(eventArgs.quantity),
                                                      Util.GetLocalizedName(item));
    }

    // Reads the controller through GameController.Instance, not through the instance given to the
    // constructor.
    global::GameController.Instance.UIManager.HUD.Messages.AddMessage(itemReceivedMessageKey, false,
                                                                                   CombatText.Style.Positive);

    // Model id 0 stops here, after the message, so nothing appears on the ground.
    if (item.ModelGuid == 0)
    {
      Debug.LogWarning("received item " + item.Name + " but it had a null model id?");
      return;
    }

    // The summoning crystal flourish runs before the spawn request, so it plays even if the prefab
    // later fails to spawn.
    if (item.Type == InventoryItemType.SummoningCrystal)
    {
      // fanfare!
      global::GameController.Instance.UIManager.HUD.DoSummoningCrystalAcquiredFlourish(item);
    }

    Vector3 startPos = Util.ToVector3(eventArgs.startPosition);
    PrefabSpawner.SpawnById(item.ModelGuid, visualLootObject =>
      {
        if (visualLootObject == null)
        {
          Debug.LogWarning("GameListener::OnVisualLootItemSpawned failed to create prefab!");
          return;
        }

        // positioning in a random spot in a circle, like a clock, perpendicular to the surface normal of the ground
        float innerRange = 0f; // 0m
        float outerRange = 3f; // 3m
        // Distance and angle are each drawn uniformly, so drops cluster towards the centre rather
        // than spreading evenly over the disc. Example: dist 2 and theta pi/2 give a displacement
        // of (0, 0, 2).
        float dist = UnityEngine.Random.Range(innerRange, outerRange); // pick a random distance from the center point
        float theta = UnityEngine.Random.Range(0f, 2f * Mathf.PI); // pick a random theta value based on the normal
        // The Y component is 0, so the landing point stays at the drop's height in world space.
        Vector3 displacementVector = new Vector3(dist * Mathf.Cos(theta), 0f, dist * Mathf.Sin(theta));
        Vector3 targetPos = startPos + displacementVector; // directly above

        // place the visual object into the world
        visualLootObject.transform.position = startPos;
        DooberBounce doobs = visualLootObject.AddComponent<DooberBounce>();
        // The bounce returns its total time. The collector gets that time plus a random 0 to 0.25
        // seconds, so drops that land together still get different times.
        float idealTotalTime = doobs.AnimateWithProperties(visualLootObject, startPos, targetPos);

        LootCollector collector = visualLootObject.AddComponent<LootCollector>();
        float idealIndividualTime = UnityEngine.Random.Range(0f, 0.25f);
        collector.Init(idealTotalTime + idealIndividualTime);
      }
    );
  }

  /// <summary>
  /// Builds a new slot map and replaces Item.Equippables as a whole, so slots missing from the
  /// server table are dropped rather than kept from before.
  /// </summary>
  public void OnEquipmentChanged(Item item, Dictionary<object, object> equipmentHashtable)
  {
    var equips = new Dictionary<EquipmentSlot, Equippable>();

    foreach (var equippableHashtable in equipmentHashtable)
    {
      // Keys must be boxed ints: the double cast unboxes to int and then converts to
      // EquipmentSlot. A value that is not a Dictionary<object, object> becomes null through the
      // as cast and is passed to FromDictionary as null.
      EquipmentSlot slot = (EquipmentSlot) (int) equippableHashtable.Key;
      var definitionIdHashtable = equippableHashtable.Value as Dictionary<object, object>;
      var equippable = Equippable.FromDictionary(definitionIdHashtable);

      if (equippable != null)
      {
        equips[slot] = equippable;
      }
      else
      {
        Debug.LogWarning("Failed to cast to an equippable in OnEquipmentChanged for item " + item.Text);
      }
    }

    item.Equippables.Value = equips;
  }

  /// <summary>
  /// Raises PlayerRevived only when it has subscribers; with none this does nothing.
  /// </summary>
  public void OnPlayerRevived()
  {
    if (this.PlayerRevived != null)
    {
      this.PlayerRevived();
    }
  }

  public void OnItemRevived(Item item)
  {
    ItemModelResponder actorItem = this.GameController.GetItemModelResponderForItem(item);
    if (actorItem != null)
    {
      actorItem.OnRevive();
    }
    else
    {
      Debug.LogWarning("null actor for item " + item.Text);
    }
  }

  /// <summary>
  /// Model id 0 only logs a warning. Otherwise the prefab spawns at the landing position with no
  /// rotation, and the empty callback leaves the spawned object as it is.
  /// </summary>
  public void OnThrowableLanded(float[] position, int modelId)
  {
    if (modelId == 0)
    {
      Debug.LogWarning("No throwable landing particles defined, fix this!");
      return;
    }

    Func<Vector3> getPosFunc = () => Util.ToVector3(position);
    Func<Quaternion> getRotFunc = () => Quaternion.identity;

    PrefabSpawner.SpawnById(modelId, (spawnedObject => { }), getPosFunc, getRotFunc);
  }

  /// <summary>
  /// Tears down the current world before loading the next: party members, the game cache, player
  /// input, the scene bundle, every AssetLoader asset and loaded audio assets are all released
  /// before CoLoadWorld starts. User notifications are switched off before the coroutine starts,
  /// and nothing in this listener switches them back on.
  /// </summary>
  public void LoadWorld(string sceneName, string worldName, List<int> modelIdsToCache, List<int> armorSetIdsToCache,
                        List<int> audioSetIdsToCache)
  {
    // remote player management
    this.GameController.PartyController.ClearPartyMembers();

    // model caching, armor set caching
    this.GameController.Game.ClearCache();

    // cursor management
    this.GameController.Game.SetConnectedState();

    // clear player input
    this.GameController.UnbindPlayerInput();

    if (this.GameController.sceneBundle != null)
    {
      this.GameController.sceneBundle.Unload(true);
    }

    AssetLoader.Instance.UnloadAll();

    AudioSetDefinitionController.Instance.ClearLoadedAssets();

    // disable registering "user notifications" while loading the world.
    // they pop up a loading screen UI entity which trashes the scene
    // pretty badly.
    this.GameController.CanRegisterUserNotification = false;

    // load the world
    this.GameController.StartCoroutine(this.GameController.CoLoadWorld(sceneName, worldName, modelIdsToCache,
                                                                       armorSetIdsToCache, audioSetIdsToCache));
  }

  /// <summary>
  /// Localizes the key and adds it to the HUD list in Information style; repeats are not
  /// suppressed.
  /// </summary>
  public void OnUserMessage(string textLocalizationKey)
  {
    this.UserMessage(PriroRex.String(textLocalizationKey), false, CombatText.Style.Information);
  }

  private void UserMessage(string message, bool ignoreRepeats, CombatText.Style style)
  {
    UserMessageList msgList = GameController.Instance.UIManager.HUD.Messages;
    msgList.AddMessage(message, ignoreRepeats, style);
  }

  /// <summary>
  /// Raises the controller's OnAvatarSet with its current avatar, but only when a handler is
  /// assigned.
  /// </summary>
  public void OnNewAvatarSet()
  {
    if (this.GameController.OnAvatarSet != null)
    {
      this.GameController.OnAvatarSet(this.GameController.CurrentAvatar);
    }
  }

  /// <summary>
  /// The chat line needs the source's Text, and a missing Text skips only that line. The animation
  /// needs a non-None emote, a local responder and a HumanoidCharacterAnimation under it, and each
  /// of those checks ends the method when it fails.
  /// </summary>
  public void OnEmote(Item source, int emoteId)
  {
    EmoteDefinition ed = EmoteDefinitionController.Instance.FindById(emoteId);
    if (ed == null)
    {
      Debug.LogWarning("Can't find emote def for emote id " + emoteId);
      return;
    }

    if (source.Text.HasBeenSet)
    {
      this.GameController.UIManager.HUD.Messages.AddMessage(
          PriroRex.String(ed.ChatLocalizationKey,
                                 new string[] {source.Text.Value}), false, CombatText.Style.Positive);
    }
    else
    {
      Debug.LogWarning("OnEmote for source item before its text has been set -- can't do HUD message for it");
    }

    if (ed.Animation == EmoteAnimation.None)
    {
      return;
    }

    ItemModelResponder imr = this.GameController.GetItemModelResponderForItem(source);
    if (imr == null)
    {
      return;
    }

    HumanoidCharacterAnimation hca = imr.GetComponentInChildren<HumanoidCharacterAnimation>();
    if (hca == null)
    {
      Debug.LogWarning("item " + imr.name + " didn't have a humanoid character animation component", imr);
      return;
    }

    // The emote goes to both the animation component and the responder.
    hca.Emote(ed.Animation);
    imr.Emote(ed);
  }

  public void OnInteractionList(Item source, InteractionListContext interactionListContext)
  {
    if (InteractionStateController.IsInteracting)
    {
      // this is the result of a failed interaction attempt. this event is packaged with a forced player resync tick
      return;
    }

    // StartInteraction runs before the count check, so a list with zero or several ids still
    // enters the interaction state without sending a request.
    InteractionStateController.StartInteraction(source);

    // this jam only supports one interaction per list, but won't break if the server allows multiple interactions
    if (interactionListContext.InteractionIds.Count == 1)
    {
      // The first interaction type is paired with the first id, and the server's type value is
      // cast straight to InteractionType.
      Operations.RequestInteraction(source, (InteractionType) interactionListContext.InteractionTypes[0],
                                    interactionListContext.InteractionIds[0]);
    }
    else
    {
      Debug.LogError("unhandled interaction case -- more than one interaction id count");
    }
  }

  /// <summary>
  /// Only dialogue is handled. Any other type is logged as an error and ignored.
  /// </summary>
  public void OnRequestInteraction(Item source, InteractionType interactionType, Dictionary<object, object> properties)
  {
    switch (interactionType)
    {
      case InteractionType.dialogue:
        OnRequestInteractionDialogue(source, properties);
        break;
      default:
        Debug.LogError("unknown/unhandled interactiontype " + interactionType);
        break;
    }
  }

  private void OnRequestInteractionDialogue(Item source, Dictionary<object, object> properties)
  {
    // The panel is pushed before the properties are read, so a missing key throws after the menu
    // is already open. The dialogue text and the reset time in milliseconds come from byte keys 1
    // and 32 of the server dictionary.
    DialogueInteractionPanel siu = this.GameController.UIManager.PushMenu<DialogueInteractionPanel>(true);

    // The NPC name is itself a localization key, and it is empty when Text has not been set.
    string npcName = source.Text.HasBeenSet ? PriroRex.String(source.Text.Value) : string.Empty;

    string dialogText = PriroRex.String((string) properties[(byte) 1]);
    int resetMs = (int) properties[(byte) 32];

    siu.Set(npcName, dialogText, resetMs);
  }

  public void OnSpawnEffect(Item source, int modelId, int durationMilliseconds, int spellPowerTier)
  {
    // Model id 0 skips the spawn, as in OnProjectile.
    if (modelId == 0)
    {
      return; // no model to spawn
    }

    ItemModelResponder entity = this.GameController.GetItemModelResponderForItem(source);
    if (entity == null)
    {
      Debug.LogWarning("OnSpawnEffect: No local entity for target " + source.Id + " when trying to spawn effect id " +
                       modelId);
      return;
    }

    // entity is captured once. Its null checks use Unity's overloaded equality, so if the
    // responder is destroyed the getters fall back to the origin and identity and log a warning.
    Func<Vector3> getPosFunc = () =>
    {
      if (entity != null)
      {
        return entity.transform.position;
      }
      else
      {
        Debug.LogWarning("tried to get position of a null entity in OnSpawnEffect getPosFunc");
        return Vector3.zero;
      }
    };

    Func<Quaternion> getRotFunc = () =>
    {
      if (entity != null)
      {
        return entity.transform.rotation;
      }
      else
      {
        Debug.LogWarning("tried to get position of a null entity in OnSpawnEffect getRotFunc");
        return Quaternion.identity;
      }
    };

    // The callback receives copies of the ids and timing, so it can configure and report on the
    // effect whenever the spawn finishes.
    PrefabSpawner.SpawnById(modelId,
                            GetSpawnEffectClientCallback(entity, source.Id, modelId, durationMilliseconds,
                                                         spellPowerTier), getPosFunc, getRotFunc);
  }

  /// <summary>
  /// Static, so the callback depends only on its captured arguments and not on this listener.
  /// </summary>
  static Action<GameObject> GetSpawnEffectClientCallback(ItemModelResponder entity, int sourceId, int modelId,
                                                         int durationMilliseconds, int spellPowerTier)
  {
    return effect =>
    {
      if (effect == null)
      {
        Debug.LogWarning("Failed to spawn effect prefab with modelId " + modelId);
        return;
      }

      // Unity's null check also catches a responder destroyed while the spawn was pending, and the
      // effect is then destroyed instead of being left unparented.
      if (entity == null)
      {
        Debug.LogWarning("SpawnEffectClientCallback: No local entity for target " + sourceId + " when trying to spawn effect " + effect.name + " (id: " + modelId + ")");
        UnityEngine.Object.Destroy(effect);
        return;
      }

      // push transforms into the effect so we can use the same config component & prefabs as raw in-scene effects
      effect.transform.parent = entity.transform;
      effect.transform.localPosition = Vector3.zero;
      effect.transform.localRotation = Quaternion.identity;

      EffectComplex effectComponent = effect.GetComponent<EffectComplex>();
      if (effectComponent == null)
      {
        // add it to the effect anyways, because this might happen if you're spawning a chest or
        // some other prefab as an effect (the mechanism that dynamically spawns things for things like
        // reward chests or troll stumps).. ugly.
        effectComponent = effect.AddComponent<EffectComplex>();
        effectComponent.PreProcess(); // this is required if you add it later
      }

      effectComponent.SpellPowerTier = spellPowerTier; // originally set in ItemModelResponder for other effects, but this is sent directly from the server instead
      // A targeted effect only logs a warning here; it is still attached and timed like any other
      // effect.
      if (effectComponent.ExpectsTarget())
      {
        Debug.LogWarning("effect " + effect.name + " (id: " + modelId +
                         ") has a targeted motion component on it somewhere but it is being called from something that isn't a projectile, fix this!",
                         effect);
      }

      effectComponent.AttachTo(entity.gameObject, true);

      // set the duration of this effect
      float killTime = durationMilliseconds > 0 ? (durationMilliseconds / 1000f) : 5f;
      // A positive duration converts to seconds, so 1500 ms gives 1.5 s. A duration of 0 or less
      // falls back to 5 seconds.
      effectComponent.SetKillTime(killTime);
    };
  }

  public void OnFireableFired(Item target)
  {
    ItemModelResponder responder = GameController.GetItemModelResponderForItem(target);

    if (responder != null)
    {
      // GetComponentsInChildren without includeInactive skips components on inactive objects, and
      // each remaining Fireable fires. Nothing happens when the responder is missing.
      Fireable[] fireables = responder.GetComponentsInChildren<Fireable>();

      foreach (var fireable in fireables)
      {
        fireable.Fire();
      }
    }
  }

  public void OnItemInteracted(Item target)
  {
    ItemModelResponder responder = GameController.GetItemModelResponderForItem(target);

    if (responder != null)
    {
      // Uses the same search as OnFireableFired and calls OnInteraction on each active
      // Interactable.
      Interactable[] interactables = responder.GetComponentsInChildren<Interactable>();

      foreach (var interactable in interactables)
      {
        interactable.OnInteraction();
      }
    }
  }

  /// <summary>
  /// Only checks that the trigger has a local responder and logs a warning; the two counts are not
  /// used.
  /// </summary>
  public void OnPartyTriggerUpdated(Item trigger, int numInTrigger, int numInParty)
  {
    ItemModelResponder imr = this.GameController.GetItemModelResponderForItem(trigger);
    if (imr == null)
    {
      Debug.LogWarning("No local entity for trigger " + trigger.Id);
      return;
    }

    Debug.LogWarning("Party Trigger Icon Panel needs to be updated to NGUI, disabled for now", imr);
  }

  public void OnTempObstaclesChanged(Dictionary<object, object>[] tempObstacles, bool[] currentlyActive)
  {
    // Null or empty input returns at once. currentlyActive is indexed in step with tempObstacles,
    // so it must be at least as long.
    if (tempObstacles == null || tempObstacles.Length == 0)
    {
      return;
    }

    for (int i = 0; i < tempObstacles.Length; i++)
    {
      var properties = tempObstacles[i];

      TempObstacleData changedObstacle = new TempObstacleData();
      changedObstacle.FromHashtable(properties);
      // Each entry becomes a new TempObstacleData filled from its dictionary and is passed to the
      // navigation controller with its matching flag.
      this.GameController.NavigationController.OnTempObstacleChanged(changedObstacle, currentlyActive[i]);
    }
  }

  public void OnAutoTarget(Item newTarget)
  {
    // A null item, or an item with no Actor entry, leaves target null, so SetTarget receives null.
    Actor target = null;
    if (newTarget != null)
    {
      this.GameController.Actors.TryGetValue(newTarget, out target);
    }

    this.GameController.PlayerComponent.PlayerTarget.SetTarget(target, false);
  }

  public void OnTrapTriggered(Item trap, int auxModelId)
  {
    // Starts from the trap's server position with no rotation, then uses the responder's transform
    // when one exists.
    Vector3 pos = Util.ToVector3(trap.Position);
    Quaternion rot = Quaternion.identity;

    ItemModelResponder imr = this.GameController.GetItemModelResponderForItem(trap);
    if (imr != null)
    {
      pos = imr.transform.position;
      rot = imr.transform.rotation;
      DestructibleItemAnimateOnDeath ddd = imr.gameObject.GetComponentInChildren<DestructibleItemAnimateOnDeath>();
      if (ddd != null)
      {
        // The destructible item's death animation is started with a null argument.
        ddd.Die(null);
      }
    }

    // The getters capture pos and rot as set now, so the spawn uses the trap's placement at
    // trigger time even if the trap moves or disappears before the prefab spawns.
    Func<Vector3> getPosFunc = () => pos;
    Func<Quaternion> getRotFunc = () => rot;

    PrefabSpawner.SpawnById(auxModelId, (spawnedModel =>
    {
      if (spawnedModel == null)
      {
        Debug.LogWarning("Failed to spawn trap model prefab with modelId " + auxModelId);
        return;
      }

      // imr was captured at trigger time. When the trap had no responder, the model stays
      // unparented at the captured position.
      if (imr != null)
      {
        spawnedModel.transform.parent = imr.transform;
      }
    }), getPosFunc, getRotFunc);
  }

  #region inbox

  public void OnInboxMessageReceived()
  {
    // Forwards to InboxIconStatus without reading anything from the server event.
    InboxIconStatus.ReportInboxMessageReceived();
  }

  #endregion
}
