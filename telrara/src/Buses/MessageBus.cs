using System;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Executors;
using telrara.Info;

namespace telrara.Buses
{
    /// <summary>
    /// Шина сообщений
    /// </summary>
    public static class MessageBus
    {
		/// <summary>
        /// Обработчик сообщений
        /// </summary>
        public delegate void MessageHandleDelegate(object args);

        /// <summary>
        /// One multicast delegate for each message code; subscribers are chained with +=. The
        /// dictionary has no locking, so it should only be used from one thread.
        /// </summary>
        private static Dictionary<int, MessageHandleDelegate> _messageHandlers = new Dictionary<int, MessageHandleDelegate>(); ///<Таблица обработчиков, для каждого кода сообщения

        /// <summary>
        /// Запускает обработчики сообщения
        /// </summary>
        /// <param name="messageCode">Код сообщения</param>
        /// <param name="message">Данные сообщения</param>
        public static void sendMessage(int messageCode, object message)
        {
            if (!_messageHandlers.ContainsKey(messageCode))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
                return;
            }

            MessageHandleDelegate handler = _messageHandlers[messageCode];

            if (handler == null)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: handler for messageCode " + messageCode.ToString() + " is null");
                return;
            }

            // Runs on the caller's thread; an exception in one subscriber stops the subscribers
            // after it.
            handler(message);
        }
		
		/// <summary>
        /// Запускает обработчики сообщения, в отдельном потоке
        /// </summary>
        /// <param name="messageCode">Код сообщения</param>
        /// <param name="message">Данные сообщения</param>
		public static void sendMessageAsync(int messageCode, object message)
		{
			if (!_messageHandlers.ContainsKey(messageCode))
			{
				ErrorBus.addError(telrara.Info.MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
				return;
			}

			MessageHandleDelegate handler = _messageHandlers[messageCode];

			if (handler == null)
			{
				ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: handler for messageCode " + messageCode.ToString() + " is null");
				return;
			}

			// Runs the delegate, with all its subscribers, on a thread-pool thread. Exceptions stay
			// in the task, which is never observed.
			System.Threading.Tasks.Task.Factory.StartNew(() => handler(message));
		}

		/// <summary>
		/// Отправляет сообщение об операции
		/// </summary>
		/// <param name="query">Операция</param>
		public static void sendQuery(IQuery query)
		{
			// Runs on the calling thread; use sendQueryInMainThread when the handlers touch WPF
			// controls.
			sendMessage((int)MessageCode.QUERY, query);
		}

        /// <summary>
        /// Отправка операции в главный поток
        /// </summary>
        /// <param name="query"></param>
        public static void sendQueryInMainThread(IQuery query)
        {
            // The one-argument getParameter throws if "MainWindow" was never set, so the null
            // check only catches a stored null.
            System.Windows.Window mainWindow = ParameterBus.getParameter<System.Windows.Window>("MainWindow");
            if (mainWindow == null)
                return;

            if (!mainWindow.Dispatcher.CheckAccess())
            {
                // Posts itself back onto the UI thread, where the else branch then sends the query
                // synchronously.
                mainWindow.Dispatcher.BeginInvoke(new System.Action<IQuery>(sendQueryInMainThread), query);
            }
            else
                sendMessage((int)MessageCode.QUERY, query);
        }

		/// <summary>
		/// Отправляет сообщение об операции с заранее заданным кодом
		/// </summary>
		/// <param name="queryCode">Код операции</param>
		public static void sendQuery(int queryCode)
		{
			telrara.Executors.CQuery query = new telrara.Executors.CQuery(queryCode);
			sendMessage((int)MessageCode.QUERY, query);
		}

		/// <summary>
		/// Отправляет сообщение об операции с заранее заданным кодом, и одним параметром
		/// </summary>
		/// <param name="queryCode">Код операции</param>
		public static void sendQuery(int queryCode, string parameterName, object parameterValue)
		{
			telrara.Executors.CQuery query = new telrara.Executors.CQuery(queryCode, parameterName, parameterValue);
			sendMessage((int)MessageCode.QUERY, query);
		}

		/// <summary>
		/// Подписка на сообщение
		/// </summary>
		/// <param name="messageCode">Код сообщения</param>
		/// <param name="onMessage">Функция обработки сообщения</param>
		/// <returns>Ссылку на подписку</returns>
		public static object subscribeToMessage(int messageCode, Action<object> onMessage)
		{
			if (onMessage == null)
			{
				ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: onMessage is null");
				return null;
			}

			MessageHandleDelegate messageHandleDelegate = new MessageHandleDelegate(onMessage);

			if (_messageHandlers.ContainsKey(messageCode))
			{
				if (_messageHandlers[messageCode] == null)
				{
					_messageHandlers[messageCode] = messageHandleDelegate;
				}
				else
				{
					_messageHandlers[messageCode] += messageHandleDelegate;
				}
			}
			else
			{
				_messageHandlers.Add(messageCode, messageHandleDelegate);
			}

			// Keep this delegate to unsubscribe later; a new delegate wrapping the same method
			// would not be removed.
			return messageHandleDelegate;
		}

		/// <summary>
		/// Снимает подписку
		/// </summary>
		/// <param name="messageCode">Код сообщения</param>
		/// <param name="messageHandle">Ссылку на функцию обработки сообщения</param>
		public static void unsubscribeFromMessage(int messageCode, object messageHandle)
		{
			MessageHandleDelegate comedHandle = messageHandle as MessageHandleDelegate;

			if (messageHandle == null)
			{
				ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: messageHandle is null");
				return;
			}

			if (!_messageHandlers.ContainsKey(messageCode))
			{
				ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "MessageBus: unknown messageCode");
				return;
			}

			if (_messageHandlers[messageCode] != null)
			{
				_messageHandlers[messageCode] -= comedHandle;
			}

			// The code is removed once its last subscriber goes, so later sends log "unknown
			// messageCode".
			if (_messageHandlers[messageCode] == null)
				_messageHandlers.Remove(messageCode);
		}

	}
}
