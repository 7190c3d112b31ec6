namespace bravobex.Adapters
{
    /// <summary>
    /// Описание интерфейса доступа, используемого драйвером (адаптером)
    /// </summary>
    public interface IInterfaceAdapterDescriptor
    {
        /// <summary>
        /// Название
        /// </summary>
        string Name
        {
            // Name and identifier of the access interface the adapter uses.
            get;
            set;
        }
        /// <summary>
        /// идентификатор
        /// </summary>
        string ID
        {
            get;
            set;
        }
    }
}
