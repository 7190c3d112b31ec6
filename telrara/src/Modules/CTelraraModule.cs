namespace telrara.Modules
{
    /// базовое модуль платформы
    public abstract class CTelraraModule : ITelraraModule
    {
        // можно проверить, нужно ли этот модуль создавать в конкретном приложении или нет
        public abstract bool isCreatable();

        // вызывается сразу после загрузки бинаря с модулем из памяти
        public abstract void initialize();
    }
}
