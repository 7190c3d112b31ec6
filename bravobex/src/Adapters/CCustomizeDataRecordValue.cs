using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс конфигурируемой записи со всеми параметрами.
    /// </summary>
    public class CCustomizeDataRecordValue: CDataRecordValue, ICustomTypeDescriptor, ICloneable
    {
        /// <summary>
        /// Параметры.
        /// </summary>
        private CPropertyList _parameters;

        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public CCustomizeDataRecordValue()
        {
            _parameters = new CPropertyList();
        }

        /// <summary>
        /// Обновить список параметров.
        /// </summary>
        /// <param name="parameter_list_name">Имя списка параметров.</param>
        public void updateParametersList(string parameter_list_name)
        {
            // The descriptor list is filled as a side effect of the synchronous QUERY message
            // before the list is read back from it.
            IParameterDescriptorList descr_list = new CParameterDescriptorList();
            descr_list.DescriptorListName = parameter_list_name;
            IQuery query = new CQuery((int)MELRILIOQueryCode.FILL_PARAMETER_DESCRIPTOR_LIST);
            query.setParameter("type_name", parameter_list_name);
            query.setParameter("descriptor_list", descr_list);
            telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, query);
            updateParametersList(descr_list.getParameterDescriptors());
        }

        /// <summary>
        /// Обновить список параметров.
        /// </summary>
        /// <param name="description_owner">Владелелец списка параметров.</param>
        public void updateParametersList(IDataSourceDescriptionOwner description_owner)
        {
            if (description_owner == null)
            {
                return;
            }

            updateParametersList(description_owner.getParameterDescriptors());
        }

        /// <summary>
        /// Обновить список параметров.
        /// </summary>
        /// <param name="descriptors">Дескрипторы параметров.</param>
        public void updateParametersList(List<IParameterDescriptor> descriptors)
        {
            if (descriptors == null)
            {
                return;
            }

            // Existing parameters and their current values are dropped, and new values come only
            // from descriptor defaults.
            _parameters.Clear();
            foreach (var descr in descriptors)
            {
                addParameterCopyProperties(descr);
            }
        }

        /// <summary>
        /// Синхронизация списка параметров.
        /// </summary>
        /// <param name="descriptors">Дескрипторы.</param>
        public void synchronizeParametersList(List<IParameterDescriptor> descriptors)
        {
            if (descriptors == null)
            {
                return;
            }

            // Equality here compares names and count only, so a changed script, unit or symbol
            // under the same name is not refreshed.
            if (isParameterListEquals(descriptors))
            {
                return;
            }

            // проходим по циклу чтобы удалить ненужные
            for (int i = 0; i < _parameters.Count; i++)
            {
                PropertyDescriptor descriptor = _parameters[i];
                if (descriptor == null || 
                    !descriptors.Any(descr => descr.Name == descriptor.Name))
                {
                    // The index is decremented after removal so the element shifted into slot i is
                    // still examined.
                    _parameters.RemoveAt(i--);
                }
            }

            // проходим по циклу чтобы добавить
            for (int i = 0; i < descriptors.Count; i++)
            {
                IParameterDescriptor descriptor = descriptors[i];
                // Find with ignoreCase true treats names differing only in case as the same
                // parameter, while the removal pass above compares case-sensitively.
                if (descriptor != null && _parameters.Find(descriptor.Name, true) == null)
                {
                    addParameterCopyProperties(descriptor);
                }
            }
        }

        /// <summary>
        /// Проверка, является ли список параметров текущего объекта равными переданному.
        /// </summary>
        /// <param name="descriptors">Сравниваемый список дескрипторов.</param>
        /// <returns>Результат проверки.</returns>
        private bool isParameterListEquals(List<IParameterDescriptor> descriptors)
        {
            if (descriptors.Count != _parameters.Count)
            {
                return false;
            }
            bool is_equals = true;
            for (int i = 0; i < _parameters.Count; i++)
            {
                PropertyDescriptor descriptor = _parameters[i];
                if (descriptor == null)
                {
                    return false;
                }
                if (!descriptors.Any(descr => descr.Name == descriptor.Name))
                {
                    is_equals = false;
                    break;
                }
            }

            return is_equals;
        }

        /// <summary>
        /// Добавить в список параметров новый параметр.
        /// </summary>
        /// <param name="new_parameter">Новый параметр.</param>
        public void addParameter(CDataRecordValueParameter new_parameter)
        {
            if (new_parameter == null)
            {
                return;
            }
            _parameters.Add(new_parameter);
        }

        /// <summary>
        /// Добавить в список параметров новый параметр.
        /// </summary>
        /// <param name="descriptor">Дескриптор нового параметра.</param>
        public void addParameter(IParameterDescriptor descriptor)
        {
            if (descriptor == null)
            {
                return;
            }
            // проверяем, что в текущем списке нету параметра с таким именем
            if (_parameters.Find(descriptor.Name, true) != null)
            {
                return;
            }

            CDataRecordValueParameter prop = new CDataRecordValueParameter(descriptor.Name);
            prop.Owner = this;
            prop.setDisplayName(descriptor.Name);
            prop.Symbol = descriptor.Symbol;
            if (descriptor.DefaultValue != null)
            {
                // The default is applied before AfterInitialize is ever called, unlike
                // addParameterCopyProperties, and the script, units and type are not copied.
                prop.SetValue(prop, descriptor.DefaultValue);
            }
            _parameters.Add(prop);
        }

        /// <summary>
        /// Добавить копию свойства с переданным дескриптором.
        /// </summary>
        /// <param name="descriptor">Дескриптор.</param>
        private void addParameterCopyProperties(IParameterDescriptor descriptor)
        {
            CDataRecordValueParameter prop = new CDataRecordValueParameter(descriptor.Name);
            prop.Owner = this;
            prop.setDisplayName(descriptor.Name);
            if (descriptor.DefaultValue != null)
            {
                prop.SetValue(prop, descriptor.DefaultValue);
            }
            prop.Symbol = descriptor.Symbol;
            prop.CalculationScript = descriptor.CalculationScript;
            prop.MeasureUnit = descriptor.MeasureUnit;
            prop.MeasureUnitMultiplier = descriptor.MeasureUnitMultiplier;
            prop.DigitsNumber = descriptor.DigitsNumber;
            // The type must be set before AfterInitialize, which runs last once all fields are
            // copied.
            prop.setPropertyType(descriptor.ParameterType);
            prop.AfterInitialize();
            _parameters.Add(prop);
        }
        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Возвращает строковое представление значения свойства, представляющего тип.
        /// </summary>
        /// <returns>Строка, представляющая значение данного экземпляра.</returns>
        public override string ToString()
        {
            return ToString("; ", "");
        }

        /// <summary>
        /// Возвращает строковое представление значения свойства, представляющего тип.
        /// </summary>
        /// <param name="separator">Разделитель.</param>
        /// <param name="format">Формат. [Ln] - локализованые имена свойств с разделителем n;
        /// [Sn] - имена дескрипторов с разделителем n; [Un] - с единицами измерения с разделителем n; [Dn] -
        /// с учетом цифр после запятой.</param>
        /// <returns>Строка, представляющая значение данного экземпляра.</returns>
        public string ToString(string separator, string format)
        {
            StringBuilder sb = new StringBuilder();
            bool is_l_format = false;
            bool is_s_format = false;
            if (format != null)
            {
                is_l_format = format.StartsWith("L");
                is_s_format = format.StartsWith("S");
            }

            string dist = ": ";
            // format is dereferenced here, so a null format throws even though the checks above
            // allow it.
            int ipos = format.IndexOf('U');
            int dpos = format.IndexOf('D');
            // The separator after L or S runs from position 1 up to the first U or D. For example
            // "L=U" gives "="; "L: D" gives ": ".
            int dest_pos = (format.Length - 1);
            if (ipos > 0)
            {
                dest_pos = ipos - 1;
            }
            if (dpos > 0)
            {
                // When both U and D are present, the separator stops before whichever comes first.
                if (dpos < ipos || ipos < 0)
                {
                    dest_pos = dpos - 1;
                }
            }

            // если задан формат с разделителем внутри, то заменяем разделитель
            if ((is_l_format || is_s_format) && format.Length > 1)
            {
                // Substring takes dest_pos characters from index 1. With no U or D this is
                // Length-1 characters, so the rest of the string; when U or D directly follows L,
                // the separator is empty.
                dist = format.Substring(1, dest_pos);
            }

            bool add_measure_unit = ipos >= 0;
            bool add_digits = dpos >= 0;
            // разделитель задан в виде Х{LSDU}разделитель
            foreach (PropertyDescriptor desc in TypeDescriptor.GetProperties(this))
            {
                if (sb.Length > 0)
                {
                    sb.Append(separator);
                }

                if (is_l_format)
                {
                    sb.Append(LocalizerBus.getL(desc.Name));
                    sb.Append(dist);
                }

                if (is_s_format)
                {
                    CDataRecordValueParameter prop = desc as CDataRecordValueParameter;
                    if (prop != null)
                    {
                        sb.Append(prop.Symbol);
                        sb.Append(dist);
                    }
                }

                Object o = desc.GetValue(this);
                string spec = "G9";
                if (add_digits)
                {
                    // The F specifier uses each parameter's digit count; G9 is otherwise used,
                    // which keeps up to nine significant digits.
                    spec = "F" + GetDigitsNumber(desc.Name);
                }
                // The value is formatted with the current culture.
                string val = string.Format("{0:" + spec + "}", desc.GetValue(this));
                sb.Append(val);

                if (add_measure_unit)
                {
                    CDataRecordValueParameter prop = desc as CDataRecordValueParameter;
                    if (prop != null)
                    {
                        sb.Append(" " + prop.MeasureUnit);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Получить список параметров.
        /// </summary>
        /// <returns>Список параметров.</returns>
        public CPropertyList getParameters()
        {
            return _parameters;
        }

        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Возвращает коллекцию атрибутов данного экземпляра.
        /// </summary>
        /// <returns>Коллекция типа AttributeCollection, содержащая атрибуты данного компонента.</returns>
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // An empty attribute collection means no property grid attributes are inherited from
            // the class.
            return new AttributeCollection(null);
        }

        /// <summary>
        /// Возвращает имя класса данного экземпляра.
        /// </summary>
        /// <returns>Строка, содержащая имя класса компонента.</returns>
        string ICustomTypeDescriptor.GetClassName()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Возвращает имя данного экземпляра.
        /// </summary>
        /// <returns>Строка, содержащая имя компонента.</returns>
        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }

        /// <summary>
        /// Возвращает конвертер типов для данного экземпляра.
        /// </summary>
        /// <returns>Объект типа конвертера, который используется для данного экземпляра или null, если конвертер не существует.</returns>
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }

        /// <summary>
        /// Возвращает событие, заданное свойством по умолчанию для данного экземпляра.
        /// </summary>
        /// <returns>Объект EventDescriptor, который представляет событие по умолчанию для данного экземпляра или значение null, если у данного экземпляра нет событий.</returns>
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }

        /// <summary>
        /// Возвращает свойство по умолчанию для данного экземпляра.
        /// </summary>
        /// <returns>Объект PropertyDescriptor, представляющий свойство по умолчанию данного экземпляра, или значение null, если свойство по умолчанию для данного экземпляра отсутствует.</returns>
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return null;
        }

        /// <summary>
        /// Возвращает редактор данного типа, указанный по базовому типу редактора.
        /// </summary>
        /// <param name="editorBaseType">Базовый тип редактора, по которому разыскивается редактор.</param>
        /// <returns>Объект редактора типа, указанного в параметре <paramref name="editorBaseType"/>, который используется для редактирования данного экземпляра, или значение null, если редактор не существует.</returns>
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }

        /// <summary>
        /// Возвращает события для данного экземпляра.
        /// </summary>
        /// <returns>Объект EventDescriptorCollection, представляющий события данного компонента.</returns>
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return new EventDescriptorCollection(null);
        }

        /// <summary>
        /// Возвращает события для данного экземпляра, при котором используется указанный массив атрибутов в качестве фильтра.
        /// </summary>
        /// <param name="attributes">Массив атрибутов <see cref="T:System.Attribute" />, выступающий в качестве фильтра.</param>
        /// <returns>Объект EventDescriptorCollection, представляющий отфильтрованные события для данного компонента.</returns>
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return new EventDescriptorCollection(null);
        }

        /// <summary>
        /// Возвращает свойства для данного экземпляра.
        /// </summary>
        /// <returns>Объект PropertyDescriptorCollection, который представляет свойства данного экземпляра.</returns>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Only the configured parameters are exposed, never the class's own CLR properties;
            // the attribute filter is ignored.
            return _parameters;
        }

        /// <summary>
        /// Возвращает свойства для данного экземпляра, при котором используется указанный массив атрибутов в качестве фильтра.
        /// </summary>
        /// <param name="attributes">Массив атрибутов <see cref="T:System.Attribute" />, выступающий в качестве фильтра.</param>
        /// <returns>Объект PropertyDescriptorCollection, представляющий отфильтрованные свойства данного компонента.</returns>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return _parameters;
        }

        /// <summary>
        /// Возвращает объект, содержащий свойство, указанный дескриптор свойства и объект, у которого это свойство имеется.
        /// </summary>
        /// <param name="pd">Дескриптор свойства, представляющий искомое свойство.</param>
        /// <returns>Объект, владеющий свойством.</returns>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region System.ICloneable Members

        /// <summary>
        /// Создает новый объект, являющийся копией текущего экземпляра.
        /// </summary>
        /// <returns>Новый объект, являющийся копией этого экземпляра.</returns>
        public object Clone()
        {
            CCustomizeDataRecordValue result = new CCustomizeDataRecordValue();
            // Every entry is expected to be a CDataRecordValueParameter; any other descriptor type
            // throws an invalid cast.
            foreach (CDataRecordValueParameter prop in _parameters)
            {
                CDataRecordValueParameter new_prop = new CDataRecordValueParameter(prop.Name);
                new_prop.Owner = result;
                new_prop.setDisplayName(prop.Name);
                // The value is read from the source and written through the new descriptor, so the
                // copy's values are independent of the original's list.
                new_prop.SetValue(this, prop.GetValue(this));
                new_prop.Symbol = prop.Symbol;
                new_prop.CalculationScript = prop.CalculationScript;
                new_prop.MeasureUnit = prop.MeasureUnit;
                new_prop.MeasureUnitMultiplier = prop.MeasureUnitMultiplier;
                new_prop.DigitsNumber = prop.DigitsNumber;
                new_prop.setPropertyType(prop.PropertyType);
                new_prop.AfterInitialize();
                result.addParameter(new_prop);
            }

            return result;
        }
        #endregion
    }
}
