/*
 * Property collection built on PropertyDescriptorCollection that holds IProperty objects which are
 * also PropertyDescriptors. It adds lookups by name, display name and type, value setting that
 * raises the property's change notification, deep cloning, value syncing from another list, and an
 * intersection of several lists that keeps the properties they all share. Most members work
 * through the IProperty side of each entry. Entries that are plain PropertyDescriptors are skipped
 * by some lookups and make cloning throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace bravobex.Adapters
{
    [Serializable]
    public class CPropertyList : PropertyDescriptorCollection, ICloneable
    {
        /// <summary>
        /// Passing null gives an empty, writable collection, which Add needs.
        /// </summary>
        public CPropertyList()
            : base(null)
        {
        }

        public void Add(IProperty property)
        {
            // Only objects that are both IProperty and PropertyDescriptor are kept; anything else,
            // including null, is dropped silently.
            PropertyDescriptor pd = property as PropertyDescriptor;
            if (pd == null)
            {
                return;
            }
            base.Add(pd);
        }

        /// <summary>
        /// Получить свойство по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IProperty getProperty(String name)
        {
            // Find matches the name case-sensitively and stops at the first match, so a same-named
            // entry that is not IProperty yields null here.
            PropertyDescriptor p = Find(name, false);
            if (p == null)
            {
                return null;
            }
            return p as IProperty;
        }

        public IProperty getPropertyTyped<T>()
        {
            IProperty result = null;
            // There is no break, so when several entries are of type T the last one wins.
            foreach (PropertyDescriptor pd in this)
            {
                if(pd is T)
                {
                    result = pd as IProperty;
                }
            }
            return result;
        }

        public void setPropertyValue(string name, Object value)
        {
            IProperty p = Find(name, false) as IProperty;
            if (p == null)
            {
                return;
            }
            // The list itself is passed as the component. OnChange then fires even if the value
            // did not change.
            p.SetValue(this, value);
            // сгенерировать событие об изменении свойства
            p.OnChange(p);
        }

        static public CPropertyList Intersection(params CPropertyList[] lists)
        {
            // Shorthand that drops properties not flagged as group properties.
            return Intersection(true, lists);
        }

        static public CPropertyList Intersection(bool remove_non_group_properties , params CPropertyList[] lists)
        {
            if (lists == null)
            {
                return null;
            }
            // Null lists are ignored. With none left the result is null; with one left the result
            // is a clone of it, with no browsable or group filtering.
            List<CPropertyList> ls = lists.Where(c => c!=null).ToList();
            if (ls == null || ls.Count == 0)
            {
                return null;
            }
            if (ls.Count == 1)
            {
                return ls[0].Clone() as CPropertyList;
            }

            CPropertyList first_list = ls[0];
            CPropertyList res = new CPropertyList();
            // The result holds clones of first-list entries that are browsable and that have, in
            // every other list, a browsable match with equal DisplayName and PropertyType.
            foreach (PropertyDescriptor p in first_list)
            {
                if (p.IsBrowsable == false)
                {
                    continue;
                }
                bool have_property = false;
                for (int i = 1; i < ls.Count; i++)
                {
                    have_property = false;
                    foreach (PropertyDescriptor d in ls[i])
                    {
                        if (d.IsBrowsable == false)
                        {
                            continue;
                        }
                        if (p.DisplayName == d.DisplayName && p.PropertyType == d.PropertyType)
                        {
                            // With remove_non_group_properties set, a match counts only when both
                            // sides are group properties. Example: lists A and B each hold X
                            // (group) and Y (not group); true gives just X, and false gives X and
                            // Y.
                            if (((p as IProperty).IsGroupProperty == false || (d as IProperty).IsGroupProperty == false) && remove_non_group_properties)
                            {
                                continue;
                            }
                            have_property = true;
                        }
                    }

                    // A single list without a match is enough to drop p, so the remaining lists
                    // are skipped.
                    if (have_property == false)
                    {
                        break;
                    }
                }
                if (have_property)
                {
                    // Matched entries must implement both ICloneable and IProperty for this clone
                    // to be added.
                    IProperty ip = (p as ICloneable).Clone() as IProperty;
                    res.Add(ip);
                }
            }
            return res;
        }

        public IProperty LastChangedProperty
        {
            get;
            set;
        }

        public IProperty FindByDisplayName(String displayName)
        {
            foreach (PropertyDescriptor p in this)
            {
                // Linear scan returning the first IProperty whose DisplayName matches exactly, or
                // null when none does.
                if (p.DisplayName == displayName && p is IProperty)
                {
                    return p as IProperty;
                }
            }
            return null;
        }

        public IProperty FindByName(String name)
        {
            foreach (PropertyDescriptor p in this)
            {
                // Unlike getProperty, a same-named entry that is not IProperty is skipped and the
                // search continues.
                if (p.Name == name && p is IProperty)
                {
                    return p as IProperty;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies value, visibility and read-only from the other list by name, but only into
        /// properties flagged NeedCopyWithObject. The loop walks every entry of the other list.
        /// </summary>
        public void SyncronizeProperties(CPropertyList list)
        {
            if (list == null)
            {
                return;
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    continue;
                }
                // Source entries that are not IProperty are skipped, as are names this list lacks.
                IProperty p = list[i] as IProperty;
                if (p != null)
                {
                    IProperty self_p = getProperty(p.getName());
                    if (self_p != null && self_p.NeedCopyWithObject)
                    {
                        // The component argument is null, so the property's SetValue must not
                        // depend on it.
                        self_p.SetValue(null, p.GetValue(null));
                        self_p.setVisible(p.IsVisible);
                        self_p.SetReadOnly(p.IsReadOnly);
                    }
                }
            }
        }

        #region ICloneable Members

            public Object Clone()
            {
                // Each entry is cloned through IProperty; LastChangedProperty is not carried over.
                CPropertyList newList = new CPropertyList();
                foreach (IProperty p in this)
                {
                    newList.Add(p.Clone() as IProperty);
                }
                return newList;
            }
        #endregion
    }
}
