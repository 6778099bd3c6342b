/// <summary>
/// Subclass of NGPanel that adds no fields or methods of its own.
/// </summary>
public class TutorialInputBlocker : NGPanel { 
}
