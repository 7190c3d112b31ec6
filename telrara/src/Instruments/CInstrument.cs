using System;
using System.Collections.Generic;
using System.Linq;

using telrara.Model;
using telrara.Buses;
using telrara.Executors;
using telrara.Info;

using telrara.Objects;

namespace telrara.Instruments
{
    /// создание инструмента с кнопкой
    public abstract class CInstrument: IInstrument
    {
        #region public 
        public IModel Model { get { return _model; } set { _model = value; } }

        public bool IsDisabledIfFileLocked { get { return _isDisabledIfFileLocked; } set { _isDisabledIfFileLocked = value; } }

        public bool IsUnvisibleIfFileLocked { get { return _isUnvisibleIfFileLocked; } set { _isUnvisibleIfFileLocked = value; } }

        public abstract bool isCreatable();

        public virtual void initialize()
        {
            // Component names are available only after initialize. Before that, getComponentNames
            // throws.
            _componentNames = new List<string>();
        }

        public virtual void linkWithControl(object control)
        {
        }

        public string[] getComponentNames()
        {
            return _componentNames.ToArray();
        }

        public virtual void select()
        {
        }
        #endregion

        #region protected 
        protected void addComponentName(string name)
        {
            if (_componentNames.Contains(name))
            {
                return;
            }

            _componentNames.Add(name);
        }

        #region работа с курсором
        /// установить текущим объектом
        protected void setCurrentObject(IObject currentObject)
        {
            // меняем объект в курсоре
            if (_model != null)
            {
                _model.Cursor.Object = currentObject;
            }
        }

        /// получить текущий объект для анализа
        protected IObject getCurrentObject()
        {
            if (_model == null)
            {
                return null;
            }

            return _model.Cursor.Object;
        }

        /// при изменениии позиции курсора на объекте 
        public virtual void onCursorChanged()
        {
            // если признак не установлен, то выходим 
            if (!_isCheckCursor)
            {
                return;
            }

            // получить текущий объект
            IObject curObject = getCurrentObject();

            // сделать проверку, возможно ли быть текущим объектом для инструмента
            if (castToParent(curObject) == null)
            {
                setEnabled(false);
            }
            else
            {
                setEnabled(true);
            }
        }

        /// установить активную или неактивную кнопку, панель и пр.
        public virtual void setEnabled(bool isEnabled)
        {
            // переопределить для обработки этого сообщения
        }

        /// установить признак что курсор необходимо проверять
        protected void setCheckCursor(bool isCheck)
        {
            _isCheckCursor = isCheck;
        }

        /// проверить, можно ли для этого объекта, сделать таким, чтобы в иерархии объектов он был бы родителем для данного инструмента
        /// если можно, то сделать объект родителем и вернуть объект, который являеться таковым
        /// если нельзя то вернуть null
        protected virtual IObject castToParent(IObject obj)
        {
            return null;
        }

        /// установка строки для Tool Tip
        protected void setToolTip(string str)
        {
            _toolTipText = str;
        }
		
        protected void setHotKeyToolTip(string str)
        {
            _hotKeyToolTip = str;
        }
        #endregion
        #endregion
        #region Fields
        private List<string> _componentNames;

        protected IModel _model = null;

        /// название инструмента
        protected string _toolTipText = string.Empty;

        protected string _hotKeyToolTip = string.Empty;

        /// признак того, что требуется анализировать курсор
        protected bool _isCheckCursor = false;

        /// признак, по которому кнопка блокируется, когда устанавливается признак заблокированного файла
        protected bool _isDisabledIfFileLocked = false;
        /// признак, по которому вместо блокировки кнопки, кнопка становится невидимой
        protected bool _isUnvisibleIfFileLocked = false;

        #endregion
    }
}
