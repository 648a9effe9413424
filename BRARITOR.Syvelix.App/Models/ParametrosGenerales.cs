/*
 * Internal non-Realm pair of name and value strings, with nothing persisted.
 */
namespace BRARITOR.Syvelix.App.Models
{
    class ParametrosGenerales
    {
        public string Nombre { get; set; }
        public string Valor { get; set; }
    }
}
