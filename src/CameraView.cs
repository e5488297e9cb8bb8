/// <summary>
/// Pitch presets for CameraControl.SetCameraView.
/// </summary>
public enum CameraView
{
	Normal,
	FourtyFive,
	High,
	TopDown,
	SeventyFive,
	TwentyFive
}
