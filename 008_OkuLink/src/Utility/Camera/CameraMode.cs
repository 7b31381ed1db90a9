/*
 * Four internal camera modes with explicit values; None is the last, at three, not zero.
 */
namespace OkuLink.Utility.Camera
{
    internal enum CameraMode
    {
        Photo = 0,
        Video = 1,
        Voice = 2,
        None = 3,
    }
}
