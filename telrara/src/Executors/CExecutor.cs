/*
 * Base class for request executors: initialize creates the list of operation codes, a derived
 * class registers its codes with addOperationCode, and getOperationCodes hands them out as an
 * array. The controller maps each code to the executor.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Data;
using telrara.Info;
using telrara.Model;
using telrara.Modules;

namespace telrara.Executors
{
    /// <summary>
    /// Класс исполнителя запросов.
    /// </summary>
    public abstract class CExecutor : CTelraraModule, IExecutor
    {
        //! Модель данных.
        protected IModel _model = null;

        //! Коды поддерживаемых операций.
        private List<int> _operationCodes = null;

        public abstract void execute(IQuery query);

        /// <summary>
        /// Overrides must call this before addOperationCode, because the list is null until then.
        /// </summary>
        public override void initialize()
        {
            _operationCodes = new List<int>();
        }

        public int[] getOperationCodes()
        {
            return _operationCodes.ToArray();
        }

        protected void addOperationCode(int operationCode)
        {
            // A code already registered is ignored, so each code appears once.
            if (_operationCodes.Contains(operationCode))
            {
                return;
            }

            _operationCodes.Add(operationCode);
        }

        /// <summary>
        /// By default the table is left unchanged; a derived class may add pairs of a source code
        /// and a redirected code.
        /// </summary>
        public virtual void updateRedirectionQueryTable(Dictionary<int, int> redirectionQueryTable)
        {
        }

        public IModel Model
        {
            get
            {
                return _model;
            }

            set
            {
                _model = value;
            }
        }
    }
}
