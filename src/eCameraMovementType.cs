/// <summary>
/// Camera movement kinds, Pinch or Scroll, with Pinch as the default.
/// </summary>
public enum eCameraMovementType
{
    Pinch,
    Scroll
}
