using System;
using core;

namespace shared.initialize
{
    /// <summary>
    /// Serializable wrapper so Unity can store an IInitializeWithPlayerProfile reference. The
    /// reference is read through Result.
    /// </summary>
    [Serializable]
    public class IInitializeWithPlayerProfileContainer : IUnifiedContainer<IInitializeWithPlayerProfile> {}
}
