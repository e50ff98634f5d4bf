/*
 * The two directions, Left and Right, used by the widgets.
 */
namespace VALLALIN.Core.Widgets
{
    enum NavigatorDirection { Left, Right }
}
