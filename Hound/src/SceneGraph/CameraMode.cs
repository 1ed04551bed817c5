/*
 * Selects orthographic or perspective projection for a scene graph camera.
 */
namespace Hound.SceneGraph
{
public enum CameraMode
{
    Ortho,
    Perspective,
}
}
