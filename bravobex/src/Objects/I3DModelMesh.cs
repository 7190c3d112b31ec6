using telrara.Objects;
using bravobex.Adapters;
using telrara.Data;

namespace bravobex.Objects
{
  /// <summary>
  /// Mesh часть 3D модели
  /// </summary>
  public interface I3DModelMesh: IObject
  {
    /// <summary>
    /// This links an object whose data drives this mesh's appearance.
    /// </summary>
    void addDataSource(IObject obj);

    /// <summary>
    /// Call this after the linked data changes. The colour is not described as updating on its own.
    /// </summary>
    void updateMeshColor();

    /// <summary>
    /// Связанная с объектом модель 3d
    /// </summary>
    System.Windows.Media.Media3D.Model3D LinkedModel { get; set; }
  }
}
