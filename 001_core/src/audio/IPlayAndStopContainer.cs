using System;
using core;

/// <summary>
/// There exists a Container class for most "core" interfaces defined within.
/// This is always Serializable, holds a "Result" which is of the specifying interface type, and
/// can tolerate properties defined within this file as well as null. Containers exist so that Unity's
/// built-in serializer can see them directly, rather than having to interpret the value of an abstract
/// reference, or otherwise deal with what would otherwise be nonserializable fields.
/// </summary>
namespace audio
{
    /// <summary>
    /// Serializable wrapper so Unity can store an IPlayAndStop reference. The reference is read
    /// through Result.
    /// </summary>
    [Serializable]
    public class IPlayAndStopContainer : IUnifiedContainer<IPlayAndStop> {}
}
