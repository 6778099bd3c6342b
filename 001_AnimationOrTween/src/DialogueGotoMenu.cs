/// <summary>
/// The menu a dialogue's goto button opens; the server sends it as an int (PropertyKey.DialogueGotoMenu).
/// Values not defined here hide the button.
/// </summary>
public enum DialogueGotoMenu
{
    Map,
    Heroes,
    Mail,
    Leaderboard,
    HeroTraining,
    HeroSummoning,
    HeroEvolution,
}
