/*
 * State of a long-running operation: a timeout, text, an in-progress flag, a percent, and a cancel
 * callback with the argument kept for it. CProgramProcess derives from it to carry IProgramProcess
 * and has no members of its own.
 */
using System;

namespace bravobex.Adapters
{
    public class CProcess : IProcess
    {
        public int Timeout
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public bool IsInProgress
        {
            get;
            set;
        }

        public int ProgressPercent
        {
            get;
            set;
        }

        public Action<Object> CancelAction
        {
            get;
            set;
        }

        public Object CancelActionParameter
        {
            get;
            set;
        }
    }

    public class CProgramProcess : CProcess, IProgramProcess
    {
    }
}
