// Replaces NGUI: UISlider, a progress bar the player can drag; headless it is set by code like a progress bar.
public class UISlider : UIProgressBar
{
}
