/*
 * Declares an empty public class that holds no state and has no behaviour.
 */
namespace Draviria.ServerAPI
{
    public class Blade
    {
    }
}
