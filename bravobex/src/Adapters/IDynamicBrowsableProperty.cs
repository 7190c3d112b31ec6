namespace bravobex.Adapters
{
    /// <summary>
    /// Lets a property decide at run time whether the property grid should show it.
    /// </summary>
    public interface IDynamicBrowsableProperty
    {
        /// <summary>
        /// Вычисление видимости свойства согласно переданным параметрам
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        bool CalculateVisibility(PropertyVisibilityParameters parameters);
    }
}
