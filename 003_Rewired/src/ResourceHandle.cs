/// <summary>
/// Keeps a name that is fixed at construction and a released flag that starts false and changes
/// only through SetReleased.
/// </summary>
internal class ResourceHandle {
    #region Private Fields

    string _name;

    bool _isReleased;

    #endregion Private Fields

    #region Constructors

    public ResourceHandle(string name) {
        this._name = name;
        this._isReleased = false;
    }

    /// <summary>
    /// Runs on the garbage collector's finalizer thread at an unspecified time. It never reads or
    /// changes _isReleased.
    /// </summary>
    ~ResourceHandle() // destructor
    {
        this.ReleaseResources();
    }

    #endregion Constructors

    #region Private Members

    private void ReleaseResources()
    {
    }

    #endregion Private Members
    #region Public Properties
    public string Name {
        get {
            return _name;
        }
    }
    public bool IsReleased {
        get {
            return _isReleased;
        }
    }
    #endregion Public Properties

    #region Public Members
    /// <summary>
    /// Overwrites the flag unconditionally, so passing false makes IsReleased false again after it
    /// was set.
    /// </summary>
    public void SetReleased(bool released) {
        _isReleased = released;
    }
    #endregion Public Members
}
