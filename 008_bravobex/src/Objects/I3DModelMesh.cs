using telrara.Objects;
using telrara.Objects.Primitives;
using telrara.Objects.Entities;
using telrara.Objects.Procedures;
using bravobex.Adapters;
using telrara.Data;
using telrara.UI.Objects.Tables;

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
