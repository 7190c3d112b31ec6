using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using telrara.Objects;
using telrara.Buses;

namespace telrara.Model
{
    // модель
    public class CModel : IModel
    {
        /// очистить модель
        public void clear()
        {
            lock (_objects)
            {
                // The selection is cleared before the objects are removed, so the cursor never
                // points at an object that has been taken out.
                _cursor.Object = null;
                _objects.Clear();
            }
			
			clearObjectIdCache();
			
			setModelChanged(true);
			
			// The cache and table are cleared outside the lock.
			_maxNumericIDTable.Clear();
			
			// чтобы менеджер памяти сразу выделил память под новую модель
			// а то будет отказывать, т.к. прошлая модель вся еще лежит в памяти
            System.GC.Collect();
        }

        /// добавить объект в модель
        public void addObject(IObject obj, bool updateParameters)
        {
            if (obj == null) { return; }

            lock (_objects)
            {
                if (updateParameters)
                {
				    // Naming runs before the object is added, so the unique-name search does not
				    // find the object itself.
				    updateObjectParameters(obj);
                }

                _objects.Add(obj);
                obj.Model = this;
                
                // A negative NumericID means none has been assigned yet. The number given is one
                // more than the largest among objects of the same runtime type, counting the one
                // just added.
                if (obj.IsUseNumericID && obj.NumericID < 0)
                {
                    int nextNumericID = getFreeNumericID(obj);
                    obj.NumericID = nextNumericID;
                }
            }

            setModelChanged(true);
        }

        /// удалить объект из модели
        public void removeObject(IObject obj)
        {
            if (obj == null) { return; }

            // конвертируем в список объектов
            List<IObject> lst = new List<IObject>();
            lst.Add(obj);

            removeObjects(lst);
        }

        /// удалить массив объектов из модели
        /// удаляет сразу список объектов, если понадобится - делегирует объектам, чтобы они удалили свои кости должным образом
        public void removeObjects(List<IObject> objects)
        {
            if (objects == null) { return; }

            lock (_objects)
            {
                // собирать все в одну очередь
                List<IObject> removingList = new List<IObject>();

                for (int i = 0; i < objects.Count; i++)
                {
                    IObject obj = objects[i];

                    // Objects that are not in the model or that refuse deletion are skipped. Their
                    // children are added to the list only through accepted parents, and a child
                    // may then appear more than once.
                    if (obj == null || !_objects.Contains(obj) || !obj.isCanBeDeleted()) { continue; }

                    // удаляем объект из списка кэшированных идентификаторов объектов
                    removeObjectFromIdCache(obj.getId());

                    removingList.Add(obj);
                    obj.getAllChilds(removingList);
                }

                //разрываем ссылки всех объектов модели
                breakLinkPropertyLinks(removingList);

                // разрываем ссылки объектов из пересекающихся массивов
                for (int i = 0; i < removingList.Count; i++)
                {
                    IObject obj = removingList[i];

                    if (obj != null)
                    {
                        obj.beforeRemove(removingList);
                    }
                }

                breakHierarchicalLinks(removingList);

                for (int i = 0; i < removingList.Count; i++)
                {
                    IObject currentObject = removingList[i];

                    // Skips duplicates and objects that were never in the model. Objects already
                    // removed are checked again here.
                    if (!_objects.Contains(currentObject)) { continue; }

                    // удаляем объект из списка объектов модели
                    _objects.Remove(currentObject);
                }
                
            }

            setModelChanged(true);
        }

        /// разрываем ссылки свойств объектов модели для удаляемых объектов
        private void breakLinkPropertyLinks(List<IObject> removingObjects)
        {
            // обойдем все объекты системы
            for (int i = 0; i < _objects.Count; i++)
            {
                IObject obj = _objects[i];

                if (obj == null) { continue; }

                // обойдем все свойства объектов
                foreach (IProperty property in obj.getProperties())
                {
                    if (!(property is CLinkProperty)) { continue; }

                    CLinkProperty linkProperty = (property as CLinkProperty);
                    IObject linkedObject = linkProperty.getValue();

                    // если в этом свойстве были ссылки на один из удаляемых объектов
                    // то мы разрываем коннекшен
                    if (removingObjects.Contains(linkedObject))
                    {
						// Adding to the list while its callers loop over it by index lets the loop
						// reach these new objects as well. After owners are added, the link pass
						// starts over so that earlier links to them are also found.
						if (linkProperty.isRemoveOwnerWithLinkedObject)
						{
							if (!removingObjects.Contains(obj))
							{
								// если нужно удалять объект, владеющий свойством, то добавляем его в список объектов на удаление
								removingObjects.Add(obj);
								obj.getAllChilds(removingObjects);
								i = -1;
								break;
							}
						}
						else
						{
							// на время сброса ссылки нотификации объекта выключаются
							obj.IsChangeNotificationEnabled = false;
                        	linkProperty.setValue(null);
							obj.IsChangeNotificationEnabled = true;
						}
                    }
                }
            }
        }

        /// разрываем иерархические ссылки для объектов
        /// объекты уже погружены в иерархию объектов
        private void breakHierarchicalLinks(List<IObject> objects)
        {
            if (objects == null) { return; }
            
            for (int i = 0; i < objects.Count; i++)
            {
                IObject obj = objects[i];

                if (obj != null)
                {
                    obj.setParent(null);
                }
            }
        }

        /// получить объект по id
        public IObject getObjectById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            IObject result = null;
            lock (_objects)
            {
                // переберем все объекты   
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj != null)
                    {
                        if (obj.getId() == id)
                        {
                            result = obj; break;
                        }
                    }
                }
            }
            return result;
        }

        /// обновить параметры объекта
        /// задать объекту имя: уникальное индексное или имя по умолчанию
        private void updateObjectParameters(IObject obj)
        {
            if (obj == null) { return; }

            // выключаем нотификации, т.к. идет первичная регистрация свойства 
            obj.IsChangeNotificationEnabled = false;

            // задаем имя
            string name;
            if (obj.IsNameIndexEnabled)
            {
                // The format "_{0:00}" produces names like Default_01, Default_02. The search
                // starts at index 1, so a plain unindexed name is never handed out.
                name = getUniqueName(obj, string.Empty, "_{0:00}");
            }
            else
            {
                name = obj.getDefaultName();
            }

            obj.setName(name);

            // возвращаем нотификации
            obj.IsChangeNotificationEnabled = true;
        }

        /// добавления имени класса для автоматического отслеживания всех объектов, которые являются продуктами указанного класса
        public static void addDefaultObjectClassName(string className)
        {
            if (string.IsNullOrWhiteSpace(className))
            {
                return;
            }

            _defaultObjectClassNames.Add(className);
        }

        /// получения имен всех классов, которые автоматически управляются моделью
        public static string[] getDefaultObjectClassNames()
        {
            return _defaultObjectClassNames.ToArray();
        }

        /// получить все объекты по имени класса
        public List<IObject> getObjectsByClassNames(List<string> classNames)
        {
            List<IObject> result = new List<IObject>();

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj != null)
                    {
                        if (classNames.Contains(obj.GetType().Name))
                        {
                            result.Add(obj);
                        }
                    }
                }
            }

            return result;
        }

        /// возвращает объекты c кастом к типу Т
        public List<T> getObjectsCast<T>()
        {
            List<T> result = new List<T>();

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];

                    if(obj is T)
                    {
                        result.Add( (T) ((object)obj));
                    }
                }
            }

            return result;
        }

        /// вернет первый объект указанного типа
        /// если объекта нет, то вернет null
        public IObject getFirstObject<T>()
        {
            IObject result = null;

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];

                    if (obj is T)
                    {
                        result = obj;
                        break;
                    }
                }
            }

            return result;
        }

        /// получить все объекты приложения
        public List<IObject> getAllObjects()
        {
            List<IObject> result = new List<IObject>();

            lock (_objects)
            {
                result.AddRange(_objects);
            }
            
            return result;
        }

        /// восстановление ссылок
        public void restorePointers()
        {
            lock (_objects)
            {
                updateObjectIdCache();

                // переберем все объекты
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];

                    // A null entry ends the whole pass here, and the cache is then not cleared.
                    if (obj == null) { return; }

                    // Passes the cached lookup so that resolving every link does not mean a linear
                    // search for each id.
                    obj.restorePointers(getObjectByIdCached);
                }

                clearObjectIdCache();
            }
        }
        
        /// кэширование объектов
        /// получить объект по id через кэш
        public IObject getObjectByIdCached(string id)
        {
            // наплюем на id, если он пустой
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            IObject result = null;

            lock (_objects)
            lock (_objectIdCache)
            {
                // либо уже есть в кэше
                if (_objectIdCache.ContainsKey(id))
                {
                    return _objectIdCache[id];
                }
                else
                {
                    // получаем и добавляем в кэш
                    result = getObjectById(id);
                    if (result != null)
                    {
                        _objectIdCache.Add(id, result);
                    }
                }
            }

            return result;
        }
        
        /// очистить кэш
        public void clearObjectIdCache()
        {
            _objectIdCache.Clear();
        }
        
        /// обновить кэш   
        public void updateObjectIdCache()
        {
            _objectIdCache.Clear();

            // сформируем кэш
            for (int i = 0; i < _objects.Count; ++i)
            {
                IObject obj = _objects[i];

                // кешируем
                string id = obj.getId();

                // When ids repeat, the first object with that id wins.
                if (!_objectIdCache.ContainsKey(id))
                {
                    _objectIdCache.Add(id, obj);
                }
            }
        }
        
        private void removeObjectFromIdCache(string id)
        {
            lock (_objectIdCache)
            {
                if (_objectIdCache.ContainsKey(id))
                {
                    _objectIdCache.Remove(id);
                }
            }
        }

        /// построение индексного имени на основе паттерна
        ///root + поиск объекта с таким именем объекта
        ///root_01, root_02, etc. + поиск объекта с таким имением
        private string getUniqueName(IObject obj, string name, string nameIndexFormat)
        {
            int index = 1;
            string result;

            // если имя не указано
            string defaultName = obj.getDefaultName();
            if (string.IsNullOrWhiteSpace(name))
            {
                // если и там не указано имя..уууу плохой объект
                if (string.IsNullOrWhiteSpace(defaultName))
                {
                    return string.Empty;
                }
                else
                {
                    // присваиваем имени дефольтное значение
                    name = defaultName;
                    result = name + string.Format(nameIndexFormat, index);
                }
            }
            else
            {
                // если нейм указан, то принимаем его
                result = name;
            }

            // ищем объекты, если объект есть - добавляем индекс и продолжаем перебор
            IObject searchValue;
            do
            {
                searchValue = getObjectByName(result);

                if (searchValue != null)
                {
                    index++;
                    result = name + string.Format(nameIndexFormat, index);
                }
            } while (searchValue != null);
 
            return result;
        }
        
        /// получить объект по имени
        public IObject getObjectByName(string name)
        {
            IObject result = null;

            lock (_objects)
            {
                // переберем все объекты
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    // Every entry is assumed to be non-null.
                    if (obj.getName() == name)
                    {
                        result = obj; break;
                    }
                }
            }

            return result;
        }
		
        /// получить объект по имени и типу
        public T getObjectByNameCast<T>(string name)
        {
            T result = default (T);

            lock (_objects)
            {
                // переберем все объекты
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if ((obj is T) && obj.getName() == name)
                    {
                        result = (T)((object)obj); break;
                    }
                }
            }

            return result;
        }
        
        /// выполнить метод, завершающий загрузку объектов
        public void executeAfterLoad()
        {
            // выполняем для всех объектов
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject obj = _objects[i];
                    if (obj != null)
                    {
                        obj.afterLoad();
                    }
                }
            }
        }
		
        /// обновить состояние ParameterBus сообщением о том, что модель изменилась
        private void setModelChanged(bool isChanged)
        {
            ParameterBus.setParameter("IsModelChanged", isChanged);
        }
        
        /// получить объект с применением фильтра
        public IObject getObjectPredicate(Func<IObject, bool> predicate)
        {
            IObject res = null;

            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    if (predicate(_objects[i]))
                    {
                        res = _objects[i];
                        break;
                    }
                }
            }

            return res;
        }

        /// получить ID-шник, который можно присвоить объекту, чтобы не было коллизий конвертов с числовыми ID
        public int getFreeNumericID(IObject obj)
        {
            // Returns 0 for a null object, while real numbers start at 1.
            if (obj == null) { return 0; }

            // get max existing index with given type
            Type objectType = obj.GetType();

            int maxIndex = 0;
            lock (_objects)
            {
                for (int i = 0; i < _objects.Count; i++)
                {
                    IObject containedObject = _objects[i];

                    // Numbers are counted per exact runtime type. Subclasses each have their own
                    // numbering.
                    if (containedObject.GetType() != objectType) { continue; }

                    int nextIndex = containedObject.NumericID;
                    if (nextIndex > maxIndex)
                    {
                        maxIndex = nextIndex;
                    }
                }
            }

            // return number-after-max for that type
            maxIndex++;
            return maxIndex;
        }

        public ICursor Cursor { get { return _cursor; } set { _cursor = value; } }
        #region Fields
        // список объектов модели
        private List<IObject> _objects = new List<IObject>();
        
        // кэширование объектов для избежания разрешения ссылок
        private Dictionary<string, IObject> _objectIdCache = new Dictionary<string, IObject>();

        // курсор модели
        private ICursor _cursor = new CCursor();

        // таблица максимальных индексов значений
        private Dictionary<string, int> _maxNumericIDTable = new Dictionary<string, int>();
        
        // список строк - имен классов, которые будут подписаны на него как на событие создания объекта
        private static List<string> _defaultObjectClassNames = new List<string>();
        #endregion
    }
}
