/*
 * Declares a named list of parameter descriptors. Descriptors can be added, looked up by name, and
 * cleared except for those in a skip list, and the whole list can be marked serializable.
 */
using System.Collections.Generic;

namespace bravobex.Adapters
{
    public interface IParameterDescriptorList
    {
        /// <summary>
        /// The flag asks to also try creating a parameter object for the descriptor.
        /// </summary>
        void addParameter(IParameterDescriptor descriptor, bool tryCreateParameterObject);
        List<IParameterDescriptor> getParameterDescriptors();
        IParameterDescriptor getParameterDescriptor(string name);

        /// <summary>
        /// Удалить все параметры из списка кроме указанных
        /// </summary>
        /// <param name="skip_list"></param>
        void clear(List<IParameterDescriptor> skip_list);
        string DescriptorListName
        {
            get;
            set;
        }
        bool IsDescriptorListSerializable
        {
            get;
            set;
        }
    }
}
