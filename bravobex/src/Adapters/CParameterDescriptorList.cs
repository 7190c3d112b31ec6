/*
 * Named, ordered list of parameter descriptors backed by a List, with lookup by Name and a clear
 * that can keep selected entries. A new list starts with IsDescriptorListSerializable true and a
 * null name, and ToString returns that name as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bravobex.Adapters
{
    public class CParameterDescriptorList : IParameterDescriptorList
    {
        private List<IParameterDescriptor> _descriptors;

        public CParameterDescriptorList()
        {
            _descriptors = new List<IParameterDescriptor>();
            IsDescriptorListSerializable = true;
        }
        public String DescriptorListName
        {
            get;
            set;
        }

        public bool IsDescriptorListSerializable
        {
            get;
            set;
        }
        #region IParameterDescriptorList Members

        public void addParameter(IParameterDescriptor descriptor, bool tryCreateParameterObject)
        {
            // Appends without a null or duplicate check, so two descriptors may share a Name;
            // lookups then see only the first.
            _descriptors.Add(descriptor);
        }

        public List<IParameterDescriptor> getParameterDescriptors()
        {
            // Returns the live internal list, not a copy, so caller changes show up here.
            return _descriptors;
        }

        public IParameterDescriptor getParameterDescriptor(String name)
        {
            if(String.IsNullOrEmpty(name))
            {
                return null;
            }
            // Linear search returning the first descriptor whose Name is exactly equal, or null
            // when none matches.
            return _descriptors.Find(descriptor => { return descriptor.Name == name; });
        }


        public void clear(List<IParameterDescriptor> skip_list)
        {
            // With no skip list, everything is removed; otherwise only descriptors whose Name
            // appears in skip_list survive.
            if (skip_list == null || skip_list.Count == 0)
            {
                _descriptors.Clear();
                return;
            }
            // Example: entries A, B and C with a skip_list holding B leave just B. Matching is by
            // Name only, so any descriptor object named B in skip_list keeps the existing one.
            _descriptors.RemoveAll(descriptor => { return skip_list.Any(d => { return d.Name == descriptor.Name; }) == false; });
        }
        #endregion
        public override string ToString()
        {
            return DescriptorListName;
        }
    }
}
