namespace MelneNo
{
    /// <summary>
    /// Hands a message that PipeServer received on to its listener.
    /// </summary>
    public delegate void DelegateMessage(string Reply);
}
