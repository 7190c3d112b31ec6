/*
 * Holds several parameter descriptor lists, returned all together or one by name, and can be
 * cleared.
 */
using System.Collections.Generic;

namespace bravobex.Adapters
{
    public interface IParameterDescriptorListContainer
    {
        void add(IParameterDescriptorList descriptor_list);
        List<IParameterDescriptorList> getLists();
        IParameterDescriptorList getList(string name);
        void clear();
    }
}
