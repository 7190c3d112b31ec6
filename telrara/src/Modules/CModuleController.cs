namespace telrara.Modules
{
    /// запускает модули при старте платформы
    public abstract class CModuleController
    {
        #region public 
        // сервис обращения к модели
        public telrara.Model.IModel Model { get { return _model; } set { _model = value; } }
        #endregion

        #region protected 
        // обрабатываемая модель
        protected telrara.Model.IModel _model = null;
        #endregion
    }
}
