namespace UpdaterX.My
{
    // Tient lieu de l'espace My que le compilateur Visual Basic génère : Module1 y appelle My.MyProject.Computer.
    internal static class MyProject
    {
        public static readonly Microsoft.VisualBasic.Devices.Computer Computer = new Microsoft.VisualBasic.Devices.Computer();
    }
}
