/*
 * Declares a cloneable object that carries a repeat period as a TimeSpan.
 */
using telrara.Objects;
using System;

namespace bravobex.Adapters
{
    public interface IMonitoringObject : IObject, ICloneable
    {
        TimeSpan Period
        {
            get;
            set;
        }
    }
}
