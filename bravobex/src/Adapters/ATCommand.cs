/*
 * Declares the states an AT command can be in, and a command object holding its text, answer,
 * timing, callbacks and retry counters.
 */
using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Values are numbered from 0 in declaration order, so NOT_SENDED is 0 and FAILTURE is 5;
    /// reordering changes the stored integers.
    /// </summary>
    public enum ATCommandState : int
    {
        NOT_SENDED,
        ANSWER_WAIT,
        ADDITIONAL_INFO_WAIT,
        ADDITIONAL_INFO_WAIT_FINISHED,
        SUCCESS,
        FAILTURE
    }

    public interface IATCommand
    {
        string CommandText { get; set; }
        string AdditionalText { get; set; }
        string AnswerText { get; set; }
        DateTime SendTime { get; set; }
        DateTime AnswerTime { get; set; }
        TimeSpan TimeOut { get; set; }
        Action<object> OnAnswer { get; set; }
        Action<object> OnTimeOut { get; set; }
        int RepeatCount { get; set; }
        int RepeatCounterState { get; set; }
        bool IsCritical { get; set; }
        ATCommandState CommandState { get; set; }
        string FindSymbolText { get; set; }
    }
}
