/*
 * Declares an object that manages a 3D model. It holds the model's file name, the loaded WPF
 * model, the camera settings and a string pattern for mesh names.
 */
using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;

namespace bravobex.Objects
{
  public interface I3dModelManager : IObject
  {
    string ModelFileName { get; set; }

    System.Windows.Media.Media3D.Model3D Current3DModel { get; set; }

    /// <summary>
    /// The four camera settings use WPF Media3D vector and point types; this interface declares
    /// only their getters and setters.
    /// </summary>
    System.Windows.Media.Media3D.Vector3D CameraLookDirection { get; set; }
    System.Windows.Media.Media3D.Point3D CameraPosition { get; set; }
    System.Windows.Media.Media3D.Point3D CameraTarget { get; set; }
    System.Windows.Media.Media3D.Vector3D CameraUpDirection { get; set; }

    string MeshNamePattern { get; set; }
  }
}
