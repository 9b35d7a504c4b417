using System.Runtime.InteropServices;

namespace Ralvato.Net.Formulare
{
    public static partial class TaskbarProgress
    {
        /// <summary>
        /// COM třída TaskbarList shellu; vytvoření selže tam, kde není (Mono, starší Windows).
        /// </summary>
        [ComImport]
        [Guid("56fdf344-fd6d-11d0-958a-006097c9a090")]
        [ClassInterface(ClassInterfaceType.None)]
        private class TaskbarInstance
        {
        }
    }
}
