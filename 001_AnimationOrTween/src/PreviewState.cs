/// <summary>
/// Preview display states for showing a Silhouette, a Loading indicator or a Model.
/// </summary>
public enum PreviewState
{
    Silhouette,
    Loading,
    Model
}
