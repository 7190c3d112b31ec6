/*
 * Loads instrument plugins from the registered folders, hands each one the shared model and its UI
 * components, and then relays bus messages to them. The static addModuleFolder calls must come
 * before initialize, because loading reads the folder list only once. Each loaded instrument gets
 * Model before its own initialize runs, and then every component name it reports is resolved
 * through a GET_COMPONENT_BY_NAME query and passed to linkWithControl. After that, CURSOR_CHANGED
 * is sent on to every instrument, and EXECUTE_INSTRUMENT_FUNCTION selects one instrument by its
 * class name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using telrara.Objects;
using telrara.Buses;
using telrara.Info;
using telrara.Model;
using telrara.Modules;
using telrara.Common;
using telrara.Executors;

namespace telrara.Instruments
{
    /// контроллер инструментов
    public class CInstrumentController
    {
        public void initialize()
        {
            // The model is read once here, and every instrument receives this same reference in
            // activateInstruments.
            _model = ParameterBus.getParameter<IModel>("Model");

            // The list is created anew, so any instruments loaded earlier are dropped.
            _instruments = new List<IInstrument>();

            // подгрузка модулей
            loadingInstruments();

            // инициализируем модули 
            activateInstruments();

            /// подписываемся на сообщения, связанные с курсором 
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.CURSOR_CHANGED, onCursorChanged);

            // запуск функции на исполнение
            MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, onExecuteInstrumentFunction);
        }

        private void loadingInstruments()
        {
            CModuleEnumerator<IInstrument> enumerator = new CModuleEnumerator<IInstrument>();

            // сканируем указанные папки
            foreach (string strModuleFolder in _moduleFolders)
            {
                // The enumerator adds straight into _instruments; a blank or missing folder only
                // logs a warning and adds nothing.
                enumerator.scanFolder(strModuleFolder, _instruments);
            }
        }

        /// <summary>
        /// Static, so the folder list is shared by every controller instance.
        /// </summary>
        public static void addModuleFolder(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return;
            }

            string exeFileName = string.Empty;
            if (Assembly.GetEntryAssembly() != null)
            {
                exeFileName = Assembly.GetEntryAssembly().Location;
            }
            
            string exePathName = System.IO.Path.GetDirectoryName(exeFileName);
            // Every occurrence of the literal "exepath" is replaced, case-sensitively, with the
            // entry assembly's directory, e.g. "exepath\plugins" becomes "<exe dir>\plugins".
            folderName = folderName.Replace("exepath", exePathName);

            // The duplicate check runs after substitution, so "exepath\plugins" and its expanded
            // form count as the same folder.
            if (_moduleFolders.Contains(folderName))
            {
                return;
            }

            _moduleFolders.Add(folderName);
        }

        private void activateInstruments()
        {
            for (int i = 0; i < _instruments.Count; i++)
            {
                IInstrument curInstrument = _instruments[i];
                if (curInstrument == null) { continue; }

                // доустанавливаем модель
                curInstrument.Model = _model;

                // у модуля инициализируем внутренние переменные
                curInstrument.initialize();

                // модуль связывает себя с компонентом указанным в качестве ComponentID
                string[] compNames = curInstrument.getComponentNames();
                // getComponentNames must follow initialize, because CInstrument creates and fills
                // the name list there.
                for (int j = 0; j < compNames.Length; j++)
                {
                    string curComponentName = compNames[j];

                    // запрашиваем у программы интерфейса компонент по техническому имени
                    CQuery query = new CQuery((int)QueryCode.GET_COMPONENT_BY_NAME, "ComponentName", curComponentName);
                    MessageBus.sendQuery(query);

                    // When no component is found, null is passed to linkWithControl, and the
                    // instrument has to cope with it.
                    object bindedObject = query.getParameter<object>("Component", null);

                    // его необходимо забиндить
                    curInstrument.linkWithControl(bindedObject);
                }
            }
        }

        // обработка сообщения об изменении курсора 
        private void onCursorChanged(object args)
        {
            // рассылаем мессадж по всем инструментам
            for (int i = 0; i < _instruments.Count; i++)
            {
                IInstrument curInstrument = _instruments[i];

                if (curInstrument != null) 
                {
                    // Each instrument decides for itself; the CInstrument base only reacts after
                    // setCheckCursor(true).
                    curInstrument.onCursorChanged();
                }
            }
        }

        /// сообщение на исполнение инструмент, если его имя совпадает с приходящим
        /// параметры:
        ///     string args - имя инструмента (класса)
        private void onExecuteInstrumentFunction(object args)
        {
            // распаковка структуры
            string strName = args as string;
            // Arguments that are not strings, or are blank, are ignored.
            if (string.IsNullOrWhiteSpace(strName)) { return; }

            // поиск инструмента
            for (int i = 0; i < _instruments.Count; ++i)
            {
                IInstrument curInstrument = _instruments[i];

                if (curInstrument == null) { continue; }

                // The match uses the short type name without the namespace and ignores case; the
                // break means only the first match in load order runs.
                if (curInstrument.GetType().Name.Equals(strName, StringComparison.InvariantCultureIgnoreCase))
                {
                    curInstrument.select();
                    break;
                }
            }
        }

        #region Fields
        private List<IInstrument> _instruments;

        private IModel _model;

        protected static List<string> _moduleFolders = new List<string>();
        #endregion
    }
}
