/*
 * Declares a creatable analytics object that cannot be deleted, is selected by default, is named
 * from the localized "Analitics" key, and adds no state or behavior of its own.
 */
using telrara.Data;
using telrara.Objects;
using telrara.Buses;

namespace bravobex.Objects
{
    public class bravobexAnaliticManager : CObject ,IAnaliticManager
    {
        public override void initialize()
        {
            base.initialize();

            base.setCanBeDeleted(false);
        }
        public override bool isCreatable()
        {
            return true;
        }

        public override bool isDefaultSelectedObject()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Analitics");
        }
    }
}
