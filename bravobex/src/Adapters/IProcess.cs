using telrara.Objects;
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Interface IProcess for objects, that independent by all parent objects and exedutes in single plane
    /// </summary>
    public interface IProcess 
    {
        /// <summary>
        /// A long operation with status text, a progress percent and an optional cancel handler.
        /// </summary>
        int Timeout
        {
            get;
            set;
        }
        string Text
        {
            get;
            set;
        }
        bool IsInProgress
        {
            get;
            set;
        }
        int ProgressPercent
        {
            get;
            set;
        }

        /// <summary>
        /// Обработчика на сигнал об отмене операции
        /// </summary>
        Action<object> CancelAction
        {
            get;
            set;
        }
        /// <summary>
        /// Passed to CancelAction when it is called.
        /// </summary>
        object CancelActionParameter
        {
            get;
            set;
        }
    }
}
