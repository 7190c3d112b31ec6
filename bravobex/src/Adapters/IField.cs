using System;


namespace bravobex.Adapters
{
    /// <summary>
    /// Interface for DataRecord fileds. This interface is implemented with derived from class 'CField'
    /// </summary>
    public interface IField : ICloneable, IEditable
    {
        /// <summary>
        /// A named, typed value inside a record; it can be nested as an element and tied to a field
        /// of another object.
        /// </summary>
        void setName( string name_ );
        string getName();
        System.Type getValueType();

        void            setValue( object value );
        object          getValue();
        /// <summary>
        /// Unlike getValue, returns a copy, so changes to the result do not reach the field.
        /// </summary>
        object          GetValueCopied();
        
        /// <summary>
        /// Вложенность поля
        /// </summary>
        /// <returns></returns>
        bool IsElement();
        /// <summary>
        /// Associates this field with the named member of obj_, so its value comes from that
        /// object.
        /// </summary>
        void setAssociatedField( object obj_, string field_name_ );
        void setSerializable(bool serializable);
        /// <summary>
        /// Нужна ли общая синхронизация поля?
        /// </summary>
        bool NeedSync
        {
            get;set;
        }
        /// <summary>
        /// Нужна ли синхронизация обновления поля?
        /// </summary>
        bool NeedSyncUpdate
        {
            get;set;
        }
        /// <summary>
        /// Возможна ли сериализация поля?
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        bool ShouldSerializeValue( object component );
        /// <summary>
        /// Флаг копирования поля вместе с объектом если это список контейнеров
        /// </summary>
        bool NeedCopyWithObject { get; set; }
        /// <summary>
        /// Получить признак, что это контейнер (независимо от того Container список или нет)
        /// </summary>
        bool IsContainerField();
        /// <summary>
        /// Sets the container flag that IsContainerField reports.
        /// </summary>
        void setIsContainer( bool is_container_ );
    }
}
