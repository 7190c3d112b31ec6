/*
 * Base contract for modules: an initialization step plus a check on whether the module can be
 * created.
 */
namespace telrara.Modules
{
    public interface ITelraraModule
    {
        void initialize();
        bool isCreatable();
    }
}
