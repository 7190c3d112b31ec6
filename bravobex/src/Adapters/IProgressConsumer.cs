namespace bravobex.Adapters
{
    public interface IProgressConsumer
    {
        /// <summary>
        /// Subscribes to a producer's progress events, and unsubscribes again.
        /// </summary>
        void subscrideToProgressMonitoring(IProgressProducer producer);
        void unSubscrideFromProgressMonitoring();
        /// <summary>
        /// Event handler that receives progress from the producer.
        /// </summary>
        void newProgress(object sender, ProgressMonitorEventArgs e);
        
        /// <summary>
        /// Получить код консумера для кода источника
        /// </summary>
        /// <returns></returns>
        ConsumersProgressCodes getConsumerCode();

        /// <summary>
        /// Отменить активный процесс
        /// </summary>
        bool WasCanceled
        {
            // Set when the consumer has cancelled the active process.
            get;set;
        }
    }
}
