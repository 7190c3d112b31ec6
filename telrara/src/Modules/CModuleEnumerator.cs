using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

using telrara.Buses;
using telrara.Info;

namespace telrara.Modules
{
    /// перечисление модулей в библиотеках
    public class CModuleEnumerator<T>
    {
        #region public
        /// сканирует папку на предмет dll файлов
        /// каждый dll файл сканируется на классы, реализующие плагины
        public void scanFolder(string folderName, List<T> modules)
        {
            // Every failure here is only logged as a warning and leaves the list untouched.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. folderName is empty");
                return;
            }

            if (!Directory.Exists(folderName)) 
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Directory " + folderName + " not found");
                return;
            }

            if (modules == null)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. modules is empty");
                return;
            }

            // получаем список всех библиотек
            string[] libraries = Directory.GetFiles(Path.GetFullPath(folderName), "*.dll");

            // обрабатываем все библиотеки в указанной папке
            foreach (string fileName in libraries)
            {
                // Each DLL is handled on its own, so one file that fails to load does not stop the
                // rest.
                scanFile(fileName, modules);
            }
        }

        public void scanFile(string fileName, List<T> modules)
        {
            try
            {
                // загружаем библиотеку
                Assembly assembly = Assembly.LoadFile(fileName);

                if (assembly == null)
                {
                    return;
                }

                // A type that cannot be loaded makes GetTypes throw; the types that did load are
                // still taken from that file.
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }

                foreach (Type type in types)
                {
                    // если это абстрактный класс, то пропускаем 
                    if (type.IsAbstract)
                        continue;

                    // если это интерфейс, то пропускаем 
                    if (type.IsInterface)
                        continue;

                    // сели это дженерик, то пропускаем
                    if (type.IsGenericType)
                        continue;

                    // A type that cannot be loaded (e.g. a field of a type from a missing assembly) is
                    // skipped alone, and the other types of the file are still taken.
                    try
                    {
                        // проверяем, реализует ли данный класс данный интерфейс
                        if (typeof(T).IsAssignableFrom(type))
                        {
                            // создаем экземпляр класса
                            T module = (T)Activator.CreateInstance(type);
                            modules.Add(module);
                        }
                    }
                    catch(Exception e)
                    {
                        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Error loading type " + type.ToString() + " from file " + fileName + " Message: " + e.Message);
                    }
                }
            }
            catch(Exception e2)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Error loading types from file " + fileName + " Message: " + e2.Message);
                return;
            }
        }
        #endregion
    }
}
