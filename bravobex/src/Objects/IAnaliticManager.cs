using telrara.Objects;

namespace bravobex.Objects
{
  /// <summary>
  /// Менеджер аналитики: родитель конверторов (формул)
  /// Analytics manager: the parent of the convertors (formulas)
  /// </summary>
  public interface IAnaliticManager: IObject
  {
  }
}
