// Replaces DebugConsole, the in-game debug console script: a console object with named command
// callbacks, an open flag, a GUI skin and a hook for extra GUI. There is no screen here, so a command
// line is run through RunCommand.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
    /// <summary>A console command; it gets the words that followed its name.</summary>
    public delegate void DebugCommand(params string[] args);

    private static DebugConsole instance;
    private readonly Dictionary<string, DebugCommand> commands = new Dictionary<string, DebugCommand>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The console; created on a new GameObject when there is none.</summary>
    public static DebugConsole Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("DebugConsole").AddComponent<DebugConsole>();
            }
            return instance;
        }
    }

    public bool IsOpen { get; set; }

    public GUISkin DebugGUISkin { get; set; }

    /// <summary>Extra GUI drawn by other scripts while the console is open.</summary>
    public event Action CustomFunctionality;

    public void RegisterCommandCallback(string commandName, DebugCommand callback)
    {
        commands[commandName] = callback;
    }

    public void UnRegisterCommandCallback(string commandName)
    {
        commands.Remove(commandName);
    }

    /// <summary>Runs "name arg1 arg2 ..."; false when no such command is registered.</summary>
    public bool RunCommand(string commandLine)
    {
        string[] words = (commandLine ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        DebugCommand command;
        if (words.Length == 0 || !commands.TryGetValue(words[0], out command))
        {
            return false;
        }
        var args = new string[words.Length - 1];
        Array.Copy(words, 1, args, 0, args.Length);
        command(args);
        return true;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    private void OnGUI()
    {
        if (IsOpen && CustomFunctionality != null)
        {
            CustomFunctionality();
        }
    }
}
