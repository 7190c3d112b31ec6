using System;

namespace bravobex.Adapters
{
    /// <summary>
    /// Raises progress events through onNewProgress; WasCancelled reports cancellation.
    /// </summary>
    public interface IProgressProducer
    {
        event EventHandler<ProgressMonitorEventArgs> newProgress;
        void onNewProgress(ProgressMonitorEventArgs e);

        /// <summary>
        /// Получить код источника
        /// </summary>
        /// <returns></returns>
        ProducersProgressCodes getProducerCode();
        
        /// <summary>
        /// Отменён активный процесс
        /// </summary>
        bool WasCancelled
        {
            get;set;
        }
    }
}
