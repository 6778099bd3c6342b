using System.Collections.Generic;
using UnityEngine;

public class UserMessage
{
    public float age;
    public UITextList.Paragraph listObj;
}

/// <summary>
/// Shows colored messages and removes each one after messageLifespan seconds.
/// </summary>
public class UserMessageList : NGPanel
{
    [SerializeField] UITextList messageList;
    [SerializeField] private float messageLifespan = 30f;

    private UserMessage lastMessage;
    private string lastMessageText;

    private List<UserMessage> messages = new List<UserMessage>();

    private void Update()
    {
        // Age the messages in our list.
        for (var i = 0; i < messages.Count; ++i)
        {
            // Remove them after it's old enough!
            var message = messages[i];
            message.age += Time.deltaTime;
            if (message.age >= messageLifespan)
            {
                messageList.Remove(message.listObj);
                messages.RemoveAt(i);

                // Forgetting the expired text lets the same text be added again instead of being
                // treated as a duplicate.
                if (message == lastMessage)
                {
                    lastMessage = null;
                    lastMessageText = null;
                }
                // The index steps back after RemoveAt so the element that shifted into slot i is
                // not skipped.
                --i;
            }
        }

    }

    public void AddChatMessage(string source, string message, Color messageColor)
    {
        // Chat messages are never deduplicated. They are stored as lastMessageText with the
        // "<source> " prefix.
        CreateUserMessage("<" + source + "> " + message, messageColor);
    }

    public void AddMessage(string text, bool skipDuplicates = true, CombatText.Style style = CombatText.Style.Negative)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        // See if this message matches the last message (if it's still there). If it does, refresh the last message instead of adding a duplicate.
        if (skipDuplicates && text.Equals(lastMessageText))
        {
            if (lastMessage != null)
            {
                lastMessage.age = 0f;
            }
            return;
        }

        var messageColor = CombatText.styleColorMap[style];
        CreateUserMessage(text, messageColor);
    }

    private void CreateUserMessage(string text, Color color)
    {
        // Add color markup and add to the component.
        var coloredText = color.ToGUIHexString() + text;
        var listObj = messageList.Add(coloredText);
        var message = new UserMessage { listObj = listObj };
        messages.Add(message);

        // Set the last message.
        lastMessage = message;
        lastMessageText = text;
    }
}
