/*
 * An ENV string beside three database connection strings: a default one plus UAT and DEV variants.
 */
namespace Fenlerel.Legacy.Classes
{
    public class ConnectionStringsOptions
    {
        public string ENV { get; set; }
        public string FenlerelDbConnection { get; set; }
        public string FenlerelDbConnectionUAT { get; set; }
        public string FenlerelDbConnectionDEV { get; set; }
    }
}
