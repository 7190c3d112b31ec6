/*
 * Ordered collection of descriptor lists with lookup by DescriptorListName; it adds, returns and
 * clears lists without checks.
 */
using System;
using System.Collections.Generic;


namespace bravobex.Adapters
{
    public class CParameterDescriptorListContainer : IParameterDescriptorListContainer
    {
        private List<IParameterDescriptorList> _descriptor_lists;

        public CParameterDescriptorListContainer()
        {
            _descriptor_lists = new List<IParameterDescriptorList>();
        }

        #region IParameterDescriptorListContainer Members

        public void add(IParameterDescriptorList descriptor_list)
        {
            // Null entries must not be added, because getList reads DescriptorListName from each
            // list it passes.
            _descriptor_lists.Add(descriptor_list);
        }

        /// <summary>
        /// Returns the live internal list, so callers can alter the container through it.
        /// </summary>
        public List<IParameterDescriptorList> getLists()
        {
            return _descriptor_lists;
        }

        public void clear()
        {
            _descriptor_lists.Clear();
        }

        /// <summary>
        /// A null or empty name gives null; otherwise the result is the first list whose name
        /// matches exactly, or null.
        /// </summary>
        public IParameterDescriptorList getList(string name)
        {
            if(String.IsNullOrEmpty(name))
            {
                return null;
            }
            return _descriptor_lists.Find(descriptor => { return descriptor.DescriptorListName == name; });
        }

        #endregion
    }
}
