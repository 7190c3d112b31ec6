/*
 * Component bound to the model and a UI control; it can be initialized, selected, enabled or
 * disabled, and notified of cursor changes.
 */
using telrara.Model;

namespace telrara.Instruments
{
    public interface IInstrument
    {
        IModel Model { get; set; }

        void initialize();
        bool isCreatable();
        void linkWithControl(object control);
        string[] getComponentNames();
        void select();
        void onCursorChanged();
        void setEnabled(bool isEnabled);
    }
}
