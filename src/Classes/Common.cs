namespace TeldaRia.Classes
{
    /// <summary>
    /// Wspólne stałe dodatku: nazwa logu, rodzaje plików wymienianych z Saldeo Pulpit, statusy odpowiedzi.
    /// </summary>
    public static class Common
    {
        public const string TraceName = "Saldeo";

        public enum RodzajPliku
        {
            document_sync, firma, firmy, firma_marge, kontrahenci, wyciagi, dokumenty, faktury, categories,
            search_number, registers, payment_metod, deklaracja, assurance, financial_balance, cechy, towary
        }

        public enum Status { OK, ERROR }
    }

    /// <summary>
    /// Dane dodatku przekazywane do sprawdzenia licencji enova365.
    /// </summary>
    public static class DravevanTools
    {
        public const string Producent = "Dravevan";
        public const string Nazwa = "SaldeoSMART";
        public const string enovaPublicKey = "";
        public const bool Produkcja = true;
        public const string TraceName = Common.TraceName;
    }
}
