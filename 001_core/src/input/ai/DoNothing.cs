namespace input.ai
{
    /// <summary>
    /// Gives no input and never finishes: what a state machine runs while it has nothing else to do.
    /// </summary>
    public class DoNothing : State
    {
    }
}
