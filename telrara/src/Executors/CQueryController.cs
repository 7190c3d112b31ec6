using System.Collections.Generic;
using System.IO;
using System.Reflection;
using telrara.Buses;
using telrara.Info;
using telrara.Model;
using telrara.Modules;

namespace telrara.Executors
{
    /// <summary>
    /// Класс базового контроллера запросов.
    /// </summary>
    public class CQueryController : CModuleController
    {
        //! Список загруженных исполнителей, по одному для каждой операции.
        private Dictionary<int, IExecutor> _executors = new Dictionary<int, IExecutor>();

        //! Перенаправяющая таблица типа (исходный тип запроса, тип запроса, на который нужно перенаправить).
        private Dictionary<int, int> _redirectionQueryTable = new Dictionary<int, int>();

        /// <summary>
        /// Список папок, из которых загружаются модули.
        /// </summary>
        protected static List<string> _moduleFolders = new List<string>();

        /// <summary>
        /// Метод, инициализирует контроллер.
        /// </summary>
        public void initialize()
        {
            _model = ParameterBus.getParameter<IModel>("Model");
            loadExecutors();

            // Queries arriving as message 1 are routed to execute; other payload types are dropped
            // in onQuery.
            MessageBus.subscribeToMessage(1, onQuery);
        }

        /// <summary>
        /// Метод, исполняет запрос.
        /// Класс исполнитель определяется по коду операции. 
        /// По умолчанию, исполнитс первым загруженным класс-исполнитель, поддерживающий указанный код операции.
        /// </summary>
        /// <param name="query">Запрос.</param>
        public void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }

            int operationCode = query.OperationCode;

            // Redirection is applied once, not followed in chains, and the query's code is
            // overwritten so the executor sees the target code.
            if (_redirectionQueryTable.ContainsKey(operationCode))
            {
                operationCode = _redirectionQueryTable[operationCode];
                query.OperationCode = operationCode;
            }

            // The code reached after redirection must have an executor; codes at or below zero
            // are always rejected.
            if (operationCode <= 0 || !_executors.ContainsKey(operationCode))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQueryController. Executor not found for operation code " + operationCode.ToString());
                return;
            }

            IExecutor executor = _executors[operationCode];

            if (executor == null)
            {
                return;
            }

            query.Model = _model;
            executor.execute(query);
        }

        private void onQuery(object args)
        {
            IQuery query = args as IQuery;
            if (query == null)
            {
                return;
            }

            execute(query);
        }

        private void loadExecutors()
        {
            List<IExecutor> queryExecutors = new List<IExecutor>();
            CModuleEnumerator<IExecutor> executorEnumerator = new CModuleEnumerator<IExecutor>();

            foreach (string folder in _moduleFolders)
            {
                // Executors are collected in folder order, which decides who wins a shared code.
                executorEnumerator.scanFolder(folder, queryExecutors);
            }

            for (int i = 0; i < queryExecutors.Count; i++)
            {
                IExecutor executor = queryExecutors[i];
                if (executor == null)
                {
                    continue;
                }

                // initialize must precede getOperationCodes, since CExecutor builds its code list
                // there.
                executor.initialize();
                executor.Model = _model;

                int[] operationCodes = executor.getOperationCodes();

                if (operationCodes == null || operationCodes.Length == 0)
                {
                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQueryController. Executor " + executor.GetType().FullName + @" Invalid operation code");
                    continue;
                }


                foreach (int operationCode in operationCodes)
                {
                    // The first executor loaded keeps a code; later ones claiming it only log a
                    // warning.
                    if (_executors.ContainsKey(operationCode))
                    {
                        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, @"CQueryController. Executor using operation code " + operationCode.ToString() + @" already exists");
                        continue;
                    }

                    _executors.Add(operationCode, executor);
                }

                // Each executor may add redirections, including for codes it lost to an earlier
                // executor.
                executor.updateRedirectionQueryTable(_redirectionQueryTable);
            }
        }

        /// <summary>
        /// Метод добавления папки, из которой нужно загружать модули.
        /// </summary>
        /// <param name="folderName">Имя папки.</param>
        public static void addModuleFolder(string folderName)
        {
            // Stores a module folder, replacing the token "exepath" with the entry assembly's
            // directory; duplicates after replacement are skipped.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                return;
            }

            string assemblyPath = string.Empty;
            // Without an entry assembly the path stays empty, the directory is null, and
            // Replace with null removes the token instead of substituting a path.
            if (Assembly.GetEntryAssembly() != null)
            {
                assemblyPath = Assembly.GetEntryAssembly().Location;
            }

            string directory = string.IsNullOrEmpty(assemblyPath) ? null : Path.GetDirectoryName(assemblyPath);
            folderName = folderName.Replace(@"exepath", directory);

            if (_moduleFolders.Contains(folderName))
            {
                return;
            }

            _moduleFolders.Add(folderName);
        }
    }
}
