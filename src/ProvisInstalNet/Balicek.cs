namespace Mivezo.ProvisInstalNet
{
    /// <summary>
    /// Balíček k instalaci: aplikace z aplikačního čísla a adresář, kam se rozbalí
    /// </summary>
    public class Balicek
    {
        public string Id;
        public string Adresar;
        public long VelSkut;
        public bool SmazatBox;
    }
}
