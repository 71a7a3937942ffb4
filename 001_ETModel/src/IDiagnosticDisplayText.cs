namespace ETModel
{
    /// <summary>
    /// An object that gives its own text for logs (PrettyPrinter uses it as it is).
    /// </summary>
    public interface IDiagnosticDisplayText
    {
        string GetDiagnosticDisplayText();
    }
}
