namespace Borders.Internal
{
    /// <summary>Starts the designer standalone: VELTELIX.Web.Design.exe [ControlName].</summary>
    static class Program
    {
        [System.STAThread]
        static void Main(string[] args) => Launcher.StartDemo(args);
    }
}
