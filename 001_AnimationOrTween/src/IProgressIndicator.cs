/// <summary>
/// Contract for a sectioned progress display with caption text and float progress.
/// </summary>
public interface IProgressIndicator
{
    void SetTotalSections(int totalSections);
    void SetText(string text);
    void SetCurrentSection(int currentSection);
    void SetProgress(float progress);
}
