/*
 * Lays out a single inbox message. Init chooses the buttons for the message type, fills either a
 * body label or a grid of payload rows, sizes the background to fit and picks the icon.
 * LocalizeText turns header and body text into display text by splitting it into bracketed keys,
 * numbers and other runs. Button clicks pass the id and type stored by Init to the parent
 * InboxPanel, so Init must run first. A message of an unhandled type destroys the panel's
 * GameObject.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

/// <summary>
/// Controls the display of individual inbox messages.
/// </summary>
public class InboxMessagePanel : MonoBehaviour {
    [SerializeField] private UISprite iconAtlas;
    [SerializeField] private UILabel headerLabel;
    [SerializeField] private UILabel bodyLabel;

    [SerializeField] private UIGrid bodyGrid;
    [SerializeField] private IconNameQuantity bodyPrefab;

	[SerializeField] public UIButton acceptButton;
    [SerializeField] private UIButton deleteButton;
    [SerializeField] private UILabel deleteButtonText;
    [SerializeField] private UIWidget background;
    
    private InboxPanel parentInbox;
    private InboxMessageTypeEnum messageType;
    private List<IPayload> messagePayload;

    private UIWidget gridWidget;

    /// <summary>
    /// Used when a message has no iconURI.
    /// </summary>
    private readonly string defaultIcon = "256x256_reward_default";

	/// <summary>
	/// The ID of the message displayed in this InboxMessagePanel.
	/// </summary>
	/// <value>The message ID.</value>
    public string messageID {
        get;
        private set;
    }
    
    /// <summary>
    /// Holds the height that UpdateBounds sets during Init.
    /// </summary>
    public float BackgroundHeight {
        get { return background.height; }
    }

    public List<IPayload> Payload {
        get { return messagePayload; }
    }

	/// <summary>
	/// Init the specified Inbox Message Panel using the given inbox and inbox background.
	/// </summary>
	/// <param name="parent">This panel's parent.</param>
	/// <param name="inboxBackground">Inbox background.</param>
	/// <param name="data">Message to display.</param>
    public void Init(InboxPanel parent, UIWidget inboxBackground, SerializableInboxMessage data) {
        gridWidget = bodyGrid.GetComponent<UIWidget>();

        bool showAcceptButton = false;
        bool showDeleteButton = false;
        // Reset on every Init so the label never keeps the reject text from an earlier
        // accept-or-reject message.
        deleteButtonText.text = PriroRex.String("UI_DELETE");
        
        switch (data.type) {
            case InboxMessageTypeEnum.SystemMessage:
            case InboxMessageTypeEnum.SystemMessageWithReward:
            case InboxMessageTypeEnum.FriendKingSpecial_MessageOK:
                showAcceptButton = true;
                break;
            case InboxMessageTypeEnum.NormalMessage:
                showDeleteButton = true;
                break;
            case InboxMessageTypeEnum.ReceivedGift:
                // A gift with no payload gets only a delete button; a gift with a payload gets
                // only an accept button.
                if (data.payload == null) {
                    showDeleteButton = true;
                } else {
                    showAcceptButton = true;
                }
                break;
            case InboxMessageTypeEnum.FriendKingSpecial_AcceptOrReject:
            case InboxMessageTypeEnum.SystemMessageWithOptionalReward:
                showAcceptButton = true;
                showDeleteButton = true;
                deleteButtonText.text = PriroRex.String("UI_REJECT");
                break;
            default:
                // Returns before any field is set, so parentInbox and messageID stay unassigned.
                Destroy(gameObject);
                return;
        }

        this.parentInbox = parent;
        messageID = data.id;
        messageType = data.type;
        messagePayload = data.payload;

        // Rows from an earlier Init are cleared before new ones are added.
        Util.DestroyAndDetachAllChildren(bodyGrid.gameObject);

        bool showBodyLabel = false;

		// With no payload the body is shown as a plain label, localized only when localizeBody is
		// set.
		if (data.payload == null || data.payload.Count == 0) {
            if (data.localizeBody) {
                bodyLabel.text = LocalizeText(data.body);
            } else {
                bodyLabel.text = data.body;
            }
            showBodyLabel = true;
        } else {
            // The flag is cleared on the caller's message object. The intro row is localized by
            // AddBodyIntroToMessageBody either way.
            data.localizeBody = false;

            // Rows are built only for gifts whose header equals the body and for system messages
            // with a reward. Any other payload message logs a warning and shows neither the body
            // label nor grid rows.
            if (data.type == InboxMessageTypeEnum.ReceivedGift && data.header.Equals(data.body)) {
                CreateMessageBodyFromPayload(data.body, messagePayload, bodyGrid, bodyPrefab);
            } else if (data.type == InboxMessageTypeEnum.SystemMessageWithReward) {
                CreateMessageBodyFromPayload(data.body, messagePayload, bodyGrid, bodyPrefab);
            } else {
                Debug.LogWarning("Need to implement message body creation function for data.type " + data.type);
            }
        }

        NGUITools.SetActive(bodyLabel.gameObject, showBodyLabel);

        // The header is always localized, whatever the value of localizeBody.
        headerLabel.text = LocalizeText(data.header);

        // Must run after the body label and grid rows are filled, because it measures them.
        UpdateBounds(inboxBackground);

		NGUITools.SetActive(acceptButton.gameObject, showAcceptButton);
        NGUITools.SetActive(deleteButton.gameObject, showDeleteButton);

        UpdateMessageIcon(data);
    }

	private static string LocalizeText(string text) {
        // The first alternative takes "[...]" and captures its inner text in group 1. The second
        // takes runs without digits, '^' or '['. The third captures digit runs in group 2. For
        // example, "You got [UI_GOLD] 50" gives "You got " (appended as is, with a warning),
        // "[UI_GOLD]" (looked up as a key), " " and "50" (formatted as a number).
        Regex pattern = new Regex(@"(?=\[).(.+?).(?<=\])|[^\d^\[]+|(\d+)|\w+");
		MatchCollection matches = pattern.Matches(text);

        StringBuilder sb = new StringBuilder();

        foreach (Match match in matches) {
            if (match.Groups[1].Length > 0) {
                string bracketedMatchString = match.Groups[1].Captures[0].Value;
                // Commas separate the key from its parameters. For example, "[UI_FOO,3,BAR]" gives
                // the key UI_FOO with the parameters "3" and "BAR".
                List<string> sublocalizationParams = bracketedMatchString.Split(',').ToList();

                string localizedMatchString = "";

                // With no comma, the whole bracket content is the key.
                if (sublocalizationParams.Count <= 1) {
                    localizedMatchString = PriroRex.String(match.Groups[1].Captures[0].Value);
                } else {
                    string locKey = sublocalizationParams[0];
                    
                    string[] locParams = sublocalizationParams.GetRange(1, sublocalizationParams.Count - 1).ToArray();
                    int locParamInt = 0;
                    float locParamFloat = 0.0f;

                    for (int i = 0; i < locParams.Length; i++) {
                        string locParamString = locParams[i];

                        // int is tried before float, so "3" is formatted as an integer and "2.5"
                        // as a float. Anything else is localized as a key itself.
                        if (int.TryParse(locParamString, out locParamInt)) {
                            locParams[i] = PriroRex.Number(locParamInt);
                        } else if (float.TryParse(locParamString, out locParamFloat)) {
                            locParams[i] = PriroRex.Number(locParamFloat);
                        } else {
                            locParams[i] = PriroRex.String(locParamString);
                        }
                    }

                    localizedMatchString = PriroRex.String(locKey, locParams);
                }

                sb.Append(localizedMatchString);

            } else if (match.Groups[2].Length > 0) {
                int postNumberInt = 0;
                float postNumberFloat = 0.0f;
                string postNumberString = match.Groups[2].Captures[0].Value;

                if (int.TryParse(postNumberString, out postNumberInt)) {
                    sb.Append(PriroRex.Number(postNumberInt));
                } else if (float.TryParse(postNumberString, out postNumberFloat)) {
                    sb.Append(PriroRex.Number(postNumberFloat));
                } else {
                    if (postNumberString.Trim().Length > 0) {
                        Debug.LogWarning("Inbox message localization: string '" + postNumberString + "' doesn't appear to be a localization key (within []s) or a number -- skipping localization");
                    }

                    sb.Append(postNumberString);
                }
            } else {
                // Whitespace-only runs are appended without a warning.
                if (match.Value.Trim().Length > 0) {
                    Debug.LogWarning("Inbox message localization: string '" + match.Value + "' didn't match anything within the regex search for []s (localized strings) and numbers -- skipping localization");
                }

                sb.Append(match.Value);
            }
        }

        return sb.ToString();
    }

    public void OnAcceptButtonClicked() {
        // Uses the id, type and payload stored by Init.
        parentInbox.AcceptMessage(messageID, messageType, Payload);
    }

    public void OnDeleteButtonClicked() {
        parentInbox.DeleteMessage(messageID, messageType);
    }

    private void UpdateAnchors() {
        headerLabel.UpdateAnchors();
        // ResizeHeight lets the labels grow downward with their text, which UpdateBounds relies on
        // when it measures their bottoms.
        headerLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

        bodyLabel.UpdateAnchors();
        bodyLabel.overflowMethod = UILabel.Overflow.ResizeHeight;

        if (gridWidget != null) {
            gridWidget.UpdateAnchors();
        } else {
            Debug.LogError("Null grid widget");
        }
    }

    private void UpdateBounds(UIWidget inboxBackground) {
        // The panel is 16 units narrower than the inbox background. Its height is then changed so
        // the lowest content sits 16 units above the bottom edge.
        background.width = inboxBackground.width - 16;

        UpdateAnchors();

        Bounds backgroundBounds = background.CalculateBounds(transform);
        Bounds bodyLabelBounds = bodyLabel.CalculateBounds(transform);
        Bounds iconAtlasBounds = iconAtlas.CalculateBounds(transform);

        if (bodyGrid.transform.childCount != 0) {
            if (gridWidget == null) {
                Debug.LogError("Null grid widget");
                // Returns without resizing the background or laying out the grid.
                return;
            }
            Bounds gridWidgetBounds = gridWidget.CalculateBounds(transform);
            // The grid's bottom is estimated from its top edge minus one cell per row. For
            // example, top 0, cellHeight 40 and 3 rows give -120.
            float gridBottom = gridWidgetBounds.max.y - (bodyGrid.cellHeight * bodyGrid.transform.childCount);

            // Whichever is lower, the icon or the grid bottom, decides the height. For example, a
            // background bottom of -100 and a lowest content point of -130 give 30 + 16 = 46, so
            // the height grows by 46. A positive gap shrinks it instead.
            if (iconAtlasBounds.min.y < gridBottom) {
                float topBottomDiff = (backgroundBounds.min.y - iconAtlasBounds.min.y) + (16.0f);
                background.height = Mathf.CeilToInt(background.height + topBottomDiff);
            } else {
                float topBottomDiff = (backgroundBounds.min.y - gridBottom) + (16.0f);
                background.height = Mathf.CeilToInt(background.height + topBottomDiff);
            }
        } else {
            // With no grid rows, the body label takes the place of the grid in the same
            // comparison.
            if (iconAtlasBounds.min.y < bodyLabelBounds.min.y) {
                float topBottomDiff = (backgroundBounds.min.y - iconAtlasBounds.min.y) + (16.0f);
                background.height = Mathf.CeilToInt(background.height + topBottomDiff);
            } else {
                float topBottomDiff = (backgroundBounds.min.y - bodyLabelBounds.min.y) + (16.0f);
                background.height = Mathf.CeilToInt(background.height + topBottomDiff);
            }
        }

        // Cells are as wide as the body label, so the rows line up with the body text.
        bodyGrid.cellWidth = bodyLabel.width;
        bodyGrid.Reposition();
    }

    private void UpdateMessageIcon(SerializableInboxMessage data) {
        // The icon stays hidden unless a matching sprite is found, and FriendKingSpecial_MessageOK
        // messages never show one.
        NGUITools.SetActive(iconAtlas.gameObject, false);

        if (data.type != InboxMessageTypeEnum.FriendKingSpecial_MessageOK) {
            string spriteName = data.iconURI;

            if (string.IsNullOrEmpty(spriteName)) {
                spriteName = defaultIcon;
            }

            if (!string.IsNullOrEmpty(spriteName)) {
                UISpriteData sprite = iconAtlas.atlas.GetSprite(spriteName);

                if (sprite != null) {
                    iconAtlas.spriteName = spriteName;
                    NGUITools.SetActive(iconAtlas.gameObject, true);
                } else {
                    // A sprite missing from the atlas leaves the icon hidden.
                    Debug.LogError("Custom Inbox Message is currently not supported");
                }
            }
        }
    }

    /// <summary>
    /// An intro row always comes first, then one row for each item or hero payload entry. Other
    /// payload kinds add nothing.
    /// </summary>
    private static void CreateMessageBodyFromPayload(string bodyText, List<IPayload> payload, UIGrid grid, IconNameQuantity prefab) {
        AddBodyIntroToMessageBody(bodyText, grid, prefab);

        foreach (IPayload payloadEntry in payload) {
            if (payloadEntry is ItemPayload) {
            	AddItemsToMessageBody(payloadEntry as ItemPayload, grid, prefab);
            } else if (payloadEntry is HeroPayload) {
                AddHeroesToMessageBody(payloadEntry as HeroPayload, grid, prefab);
            }
        }
    }

    private static void AddBodyIntroToMessageBody(string bodyText, UIGrid grid, IconNameQuantity prefab) {
        string locMsg = LocalizeText(bodyText);

        GameObject messageBodyEntry = NGUITools.AddChild(grid.gameObject, prefab.gameObject);
        IconNameQuantity messageBodyEntryIconNameQuantity = messageBodyEntry.GetComponent<IconNameQuantity>();
        string itemName = PriroRex.String(locMsg);
        // The empty icon name disables the sprite, so the intro row shows text only.
        messageBodyEntryIconNameQuantity.Populate(string.Empty, itemName);
    }

    private static void AddItemsToMessageBody(ItemPayload payload, UIGrid grid, IconNameQuantity prefab) {
        // Null payloads and counts of zero or less add no row.
        if (payload == null || payload.Count <= 0) { return; }

        InventoryItemDefinition itemDef =
            InventoryItemDefinitionController.Instance.FindById(payload.ItemId);
        if (itemDef == null) {
            Debug.LogWarning("Failed to find item definition with id " + payload.ItemId + " in AddItemsToMessageBody");
            return;
        }

        CreateItemMessage(itemDef, payload.Count, grid, prefab);
    }

    private static void AddHeroesToMessageBody(HeroPayload payload, UIGrid grid, IconNameQuantity prefab) {
        if (payload == null) { return; }

        // The hero definition id is read through DataPayload<int>, and an unknown id adds no row.
        HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(((DataPayload<int>)payload).Data);

        if (heroDef == null) { return; }

        string ratityString = PriroRex.String(ClientConstants.GetLocalizationStringForRarity(heroDef.Rarity));
        string heroClassString = PriroRex.String(ClientConstants.GetLocalizationStringForHeroClass(heroDef.WeaponAnimType));

        GameObject messageBodyEntry = NGUITools.AddChild(grid.gameObject, prefab.gameObject);
        IconNameQuantity messageBodyEntryIconNameQuantity = messageBodyEntry.GetComponent<IconNameQuantity>();
        // The format key receives the localized name, the rarity and the class, in that order.
        string heroName = PriroRex.String("UI_NAME_RARITY_TYPE",
            new string[] { PriroRex.String(heroDef.DisplayName), ratityString, heroClassString });
        messageBodyEntryIconNameQuantity.Populate(HeroHelper.GetHeroSilhouetteSpriteName(heroDef), heroName);
    }

    private static void CreateItemMessage(InventoryItemDefinition itemDef, int quantity, UIGrid grid, IconNameQuantity prefab) {
        GameObject messageBodyEntry = NGUITools.AddChild(grid.gameObject, prefab.gameObject);
        IconNameQuantity messageBodyEntryIconNameQuantity = messageBodyEntry.GetComponent<IconNameQuantity>();
        // Uses the name-then-quantity layout with the times symbol, so the base class renders the
        // count.
        messageBodyEntryIconNameQuantity.PopulateWithInventoryItem(itemDef, quantity, useTimesSymbol: true, numberFirst: false);
    }
}
