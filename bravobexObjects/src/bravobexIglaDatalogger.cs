/*
 * Declares a creatable controller object with name indexing enabled and a default name from the
 * localized "Igla" key. All other behavior comes from its base controller class.
 */
using telrara.Objects;
using telrara.Buses;

namespace bravobex.Objects
{
    public class bravobexIglaDatalogger : bravobex.Adapters.CObjectController
    {
        public override void initialize()
        {
            base.initialize();
            base.IsNameIndexEnabled = true;
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Igla");
        }
    }
}
