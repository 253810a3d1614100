// Stand-in for NGUI's UISlider (NGUI UI toolkit): a progress bar the player could drag; only its value is used.
public class UISlider : UIProgressBar
{
}
