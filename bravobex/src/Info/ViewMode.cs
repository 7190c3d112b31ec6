/*
 * Lists the two display modes: a 3D view or a chart.
 */
namespace bravobex.Info
{ 
  public enum ViewMode
  {
    VIEW_MODE_3D,

    VIEW_MODE_CHART,
  }
}
