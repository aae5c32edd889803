/*
 * A serializable, non-generic form of IUnifiedContainer for IObservable.
 */
using System;

namespace core
{       
    [Serializable]
    public class IObservableContainer : IUnifiedContainer<IObservable> 
    {
    }
}
