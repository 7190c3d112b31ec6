using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using telrara.Buses;
using telrara.Executors;
using bravobex.Objects;
using telrara.Data;

namespace bravobex.Adapters
{
    /// <summary>
    /// Класс описателя источника записей данных.
    /// </summary>
    public abstract class ACDataRecordSourceDescriptor : IDataRecordSourceDescriptor
    {
        /// <summary>
        /// Уникальный идентификатор описателя источника.
        /// </summary>
        private string _uid = "";

        /// <summary>
        /// Описание источника записей данных.
        /// </summary>
        protected string _description = "";

        /// <summary>
        /// Признак, что источник надежный?
        /// </summary>
        private bool _isReliable = true;

        #region IDataRecordSourceDescriptor Members

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ACDataRecordSourceDescriptor()
        {
            // Every instance gets a fresh GUID; deserialization overwrites it through the UID
            // setter with the stored value.
            _uid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Дополнить список свойств.
        /// </summary>
        /// <param name="properties">Список свойств.</param>
        public virtual void fillDisplayPropertiesList(List<INamedValue> properties)
        {
            if (properties == null)
            {
                return;
            }

            INamedValue prop;

            prop = new CNamedValue();
            // Only the description is shown, under the localized "Source" category; overrides may
            // add more entries to the same list.
            prop.CategoryName = LocalizerBus.getL("Source");
            prop.DisplayName = LocalizerBus.getL("Description");
            prop.Value = _description;
            properties.Add(prop);
        }

        /// <summary>
        /// Уникальный идентификатор описателя источника.
        /// </summary>
        [XmlAttribute]
        public string UID
        {
            get
            {
                return _uid;
            }
            set
            {
                _uid = value;
            }
        }

        /// <summary>
        /// Тип хранения.
        /// </summary>
        [XmlIgnore]
        public StorageType Storage { get; set; }

        /// <summary>
        /// Тип синхронизации.
        /// </summary>
        [XmlIgnore]
        public DataListSynchronizeType Synchronize { get; set; }

        /// <summary>
        /// Описание.
        /// </summary>
        [XmlIgnore]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Признак, что источник надежный?
        /// </summary>
        /// <value>
        /// В зависимости от состояния источника записей данных.
        /// </value>
        public bool IsReliable
        {
            get { return _isReliable; }
            set { _isReliable = value; }
        }

        #endregion
    }
}
