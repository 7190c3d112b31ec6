using System;
using System.Collections.Generic;

using telrara.Model;
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;


namespace telrara.Instruments
{
    /// инструмент, от которого наследуются все инструменты, создающие объекты
    public abstract class CCreateObjectInstrument: CPushButtonInstrument
    {
        public override void initialize()
        {
            base.initialize();

            // The list exists only after initialize, so addClassName must not be called from a
            // constructor.
            _classNames = new List<string>();
        }
        
        protected void addClassName(string className)
        {
            _classNames.Add(className);
        }

        protected virtual IObject findParent()
        {
            return null;
        }

        public override void select()
        {
            base.select();

            // объект, возвращаемый на экран
            IObject resObj = null;

            // Each object created becomes the parent candidate for the next one, so the classes
            // are chained in the order they were listed.
            IObject currentParent = getCurrentObject();

            // перебираем все классы и выбираем группу объектов
            foreach(string curClassName in _classNames)
            {
                CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT, "ClassName", curClassName);
                MessageBus.sendQuery(query);

                // Queries that do not return an object are skipped, and the chain carries on from
                // the last object that was created.
                IObject curObject = query.getParameter<IObject>("Object");
                if (curObject == null) { continue; }

                // выбираем родителя:
                // 1. определяем под какой тип объектов мы можем подвязать данный объект
                IObject newObjParent = curObject.castToParent(currentParent);

                // 2. если существующий объект не может улечь, то находим под какой объект можно сложить данный объект
                if (newObjParent == null)
                {
                    newObjParent = findParent();
                }

                // 3. подкладываем родителя
                curObject.setParent(newObjParent);

                // protect the first created object as the result
                currentParent = curObject;
                if (resObj == null)
                {
                    resObj = curObject;
                }

                // действие после создания объекта
                afterObjectCreate(curObject);
            }

            // The hierarchy is redrawn and the selection moved only when at least one object was
            // created. The cursor goes to the first one.
            if (resObj != null)
            {
                // блок со списком объектов должен перепрорисоваться
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);

                // ставим текущим объектом созданный объект, выводим в органайзер
                setCurrentObject(resObj);
            }
        }

        /// метод полиморфно вызывается на каждом созданном объекте
        protected virtual void afterObjectCreate(IObject obj)
        { }

        #region Fields
        /// список имен классов, у которых создается группа объектов
        private List<string> _classNames;
        #endregion
    }
}
