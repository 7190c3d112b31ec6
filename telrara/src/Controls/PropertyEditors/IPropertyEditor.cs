/*
 * Binds a property editor control to the object property it edits.
 */
using telrara.Objects;

namespace telrara.Controls.PropertyEditors
{
    public interface IPropertyEditor
    {
        IProperty LinkedProperty { get; set; }
    }
}
