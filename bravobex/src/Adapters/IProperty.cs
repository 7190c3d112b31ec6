using bravobex.Adapters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace bravobex.Adapters
{
    /// <summary>
    /// Interface IProperty for object that must managed in property of other object. This interface is implemented with derived from class 'CAbstractProperty' 
    /// </summary>
    public interface IProperty : IFieldContainer, ICloneable, IEditable, IDynamicBrowsableProperty
    {
        /// <summary>
        /// A property shown in the property grid: value access, visibility, read-only state, change
        /// handlers, synchronization and device write-back.
        /// </summary>
        void setName( string name );
        /// <summary>
        /// Reads and writes the value on the given component, as a PropertyDescriptor does.
        /// </summary>
        void SetValue( object component, object value );
        object GetValue( object component );
        void OnChange( object s );
        /// <summary>
        /// Sets the parent ID of the property.
        /// </summary>
        void setParentID( int parentID_ );
        void setSerializable(bool serializable);
        
        void setVisible( bool visible );
        /// <summary>
        /// Признак отобразимости
        /// </summary>
        bool IsVisible{ get; }
        
        void SetReadOnly( bool readOnly );
        bool IsReadOnly
        {
            get;
        }
        void        setDisplayName( string name_ );
        string      getDisplayName();
        void        setCategory( string category );
        string      getCategory();
        /// <summary>
        /// Returns the last value of the property.
        /// </summary>
        object      getLastValue();
        /// <summary>
        /// Adds a child property descriptor.
        /// </summary>
        void        Add( PropertyDescriptor prop );
        void        setCreatable( bool creatable );


        /// <summary>
        /// Установить делегат обработчик изменения свойства
        /// </summary>
        /// <param name="on_change"></param>
        /// <param name="single_event">Однократный генератор события</param>
        void setOnChange(Action<object> on_change, bool single_event);
        /// <summary>
        /// Removes one handler; removeOnChangeEvents removes them all.
        /// </summary>
        void removeOnChange(Action<object> on_change);
        void removeOnChangeEvents();
        string getName();
        bool IsGroupProperty
        {
            get;set;
        }
        /// <summary>
        /// Признак возможности создания объекта для свойства (если тип есть класс, то true, если это PrimitiveType - false)
        /// </summary>
        bool IsCreatable
        {
            get;
        }
        /// <summary>
        /// Confirmation state; changes raise OnConfirmChanged.
        /// </summary>
        bool IsConfirmed
        {
            get;set;
        }
        /// <summary>
        /// Нужна ли общая синхронизация свойства?
        /// </summary>
        bool NeedSync
        {
            get;
            set;
        }
        /// <summary>
        /// Нужна ли синхронизация обновления свойства?
        /// </summary>
        bool NeedSyncUpdate
        {
            get;
            set;
        }
        /// <summary>
        /// Последнее считанное значение свойства для целей синхронизации
        /// </summary>
        string LastSyncValue
        {
            // Kept as a string so it can be compared during synchronization.
            get;set;
        }
        /// <summary>
        /// Расширенное представление
        /// </summary>
        System.Collections.Generic.ICollection<PropertyValueUIItem> UIItems
        {
            get;
        }
        event EventHandler<EventArgs> OnConfirmChanged;

        /// <summary>
        /// Установка обработчика вызываемого при записи свойства в устройство
        /// </summary>
        /// <param name="writer"></param>
        void setWriter(IChangeProcessor writer);

        /// <summary>
        /// Синхронизировать текущее выбранное значение
        /// </summary>
        void SynchronizeChangeValue();

        /// <summary>
        /// Сбросить связь с полем
        /// </summary>
        void resetFieldAssociation();

        /// <summary>
        /// Установить связь с полем
        /// </summary>
        /// <param name="obj_"></param>
        /// <param name="field_name_"></param>
        void setAssociatedField(object obj_, string field_name_);
        /// <summary>
        /// Setter for short propery description (that was note saving) - only need for apply property render
        /// </summary>
        /// <param name="description"></param>
        void SetDescription(string description);
        /// <summary>
        /// Объект-владелец свойства (собственник)
        /// </summary>
        object PropertyOwner
        {
            get;
            set;
        }
        /// <summary>
        /// Флаг копирования свойства вместе с объектом если это список контейнеров
        /// </summary>
        bool NeedCopyWithObject { get; set; }
        /// <summary>
        /// Просмотреть, является ли свойство расширенным свойством (тогда нужно считывать информацию из поля и возвращать)
        /// </summary>
        bool IsExtendedProperty
        {
            get;set;
        }
    }
}
