// Stand-in for the contest's REST server: the contest's data, held in memory for the run and
// loaded from data.json, and the rules the app's calls rest on (sign-in, ratings, rankings, the
// event's parameters and the prize draw).
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRARITOR.Syvelix.Api
{
    public class Juez
    {
        public int id { get; set; }
        public string nombre { get; set; }
        public string apellidos { get; set; }
        public bool calificaStand { get; set; }
        public int grupoJuezId { get; set; }
        public string appCenterId { get; set; }
        public string deviceSo { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }

    public class Producto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string ProductoImg { get; set; }
        public string MarcaImg { get; set; }
    }

    public class Grupo
    {
        public int Id { get; set; }
        public string Identificador { get; set; }
    }

    public class Posicion
    {
        public int Id { get; set; }
        public string Identificador { get; set; }
        public int GrupoPosicionId { get; set; }
    }

    public class Equipo
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Alias { get; set; }
        public string Responsable { get; set; }
        public int PosicionId { get; set; }
        // 1 amateur, 2 professional.
        public int Tipo { get; set; }
    }

    public class Agenda
    {
        public int Id { get; set; }
        public double? HoraInicio { get; set; }
        public double? HoraFin { get; set; }
        public bool? Activada { get; set; }
        public int GrupoJuezId { get; set; }
        public int GrupoPosicionId { get; set; }
        public int ProductoId { get; set; }
    }

    public class CalificacionEstatica
    {
        public int Id { get; set; }
        public float PunteoSabor { get; set; }
        public float PunteoTextura { get; set; }
        public float PunteoJugosidad { get; set; }
        public float PunteoAspecto { get; set; }
        public float PunteoOriginalidad { get; set; }
        public float PunteoPresentacion { get; set; }
        public bool Calificado { get; set; }
        public DateTimeOffset? FechaHoraCalificacion { get; set; }
        public int ProductoId { get; set; }
        public int EquipoId { get; set; }
        public int JuezId { get; set; }

        // The weights the app's rating view shows the total with.
        [JsonIgnore]
        public decimal Ponderado =>
            .3m * (decimal)PunteoSabor + .3m * (decimal)PunteoTextura + .2m * (decimal)PunteoJugosidad
            + .1m * (decimal)PunteoAspecto + .1m * (decimal)PunteoOriginalidad;
    }

    public class CalificacionStand
    {
        public int Id { get; set; }
        public float Punteo { get; set; }
        public DateTimeOffset? FechaHoraCalificacion { get; set; }
        public int? EquipoId { get; set; }
        public int? JuezId { get; set; }
    }

    public class ParametroGeneral
    {
        public string Nombre { get; set; }
        public string Valor { get; set; }
    }

    public class Calificaciones
    {
        public int EquipoId { get; set; }
        public string NombreEquipo { get; set; }
        public decimal PunteoSabor { get; set; }
        public decimal PunteoTextura { get; set; }
        public decimal PunteoJugosidad { get; set; }
        public decimal PunteoAspecto { get; set; }
        public decimal PunteoOriginalidad { get; set; }
        public decimal PunteoPresentacion { get; set; }
        public int CantidadCalificaciones { get; set; }
        public decimal PunteoGeneral { get; set; }
        public int Posicion { get; set; }
    }

    public class Contest
    {
        public List<Juez> Jueces { get; set; } = new();
        public List<Producto> Productos { get; set; } = new();
        public List<Grupo> GruposJuez { get; set; } = new();
        public List<Grupo> GruposPosicion { get; set; } = new();
        public List<Posicion> Posiciones { get; set; } = new();
        public List<Equipo> Equipos { get; set; } = new();
        public List<Agenda> Agendas { get; set; } = new();
        public List<CalificacionEstatica> Calificaciones { get; set; } = new();
        public List<CalificacionStand> CalificacionesStand { get; set; } = new();
        public List<ParametroGeneral> Parametros { get; set; } = new();

        public static Contest Load(string path) => JsonSerializer.Deserialize<Contest>(File.ReadAllText(path));

        public object EquipoView(Equipo e, bool calificado) => new
        {
            e.Id,
            e.Nombre,
            e.Alias,
            e.Responsable,
            PosicionNav = Posiciones.FirstOrDefault(p => p.Id == e.PosicionId),
            Calificado = calificado,
        };

        public object AgendaView(Agenda a) => new
        {
            a.Id,
            a.HoraInicio,
            a.HoraFin,
            a.Activada,
            GrupoJuez = GruposJuez.FirstOrDefault(g => g.Id == a.GrupoJuezId),
            GrupoPosicion = GruposPosicion.FirstOrDefault(g => g.Id == a.GrupoPosicionId),
            Producto = Productos.FirstOrDefault(p => p.Id == a.ProductoId),
        };

        // Type 1 amateur, 2 professional; any other type (the ron page sends 0) takes every team.
        IEnumerable<Equipo> OfType(int type) => type == 1 || type == 2 ? Equipos.Where(e => e.Tipo == type) : Equipos;

        // The ranking of one product among the teams of a type: rated teams best first from
        // position 1, then the teams with no rating of it at position -1; topN rows at most.
        public List<Calificaciones> Ranking(int productoId, int type, int topN)
        {
            var rows = OfType(type).Select(e =>
            {
                var ratings = Calificaciones.Where(c => c.EquipoId == e.Id && c.ProductoId == productoId).ToList();
                var row = new Calificaciones { EquipoId = e.Id, NombreEquipo = e.Nombre, CantidadCalificaciones = ratings.Count };
                if (ratings.Count > 0)
                {
                    row.PunteoSabor = ratings.Average(c => (decimal)c.PunteoSabor);
                    row.PunteoTextura = ratings.Average(c => (decimal)c.PunteoTextura);
                    row.PunteoJugosidad = ratings.Average(c => (decimal)c.PunteoJugosidad);
                    row.PunteoAspecto = ratings.Average(c => (decimal)c.PunteoAspecto);
                    row.PunteoOriginalidad = ratings.Average(c => (decimal)c.PunteoOriginalidad);
                    row.PunteoPresentacion = ratings.Average(c => (decimal)c.PunteoPresentacion);
                    row.PunteoGeneral = ratings.Average(c => c.Ponderado);
                }
                return row;
            });
            return Ordered(rows, topN);
        }

        // The overall ranking of a type: each team's score is the mean of its products' scores.
        public List<Calificaciones> General(int type, int topN)
        {
            var rows = OfType(type).Select(e =>
            {
                var perProduct = Calificaciones.Where(c => c.EquipoId == e.Id).GroupBy(c => c.ProductoId)
                    .Select(g => g.Average(c => c.Ponderado)).ToList();
                return new Calificaciones
                {
                    EquipoId = e.Id,
                    NombreEquipo = e.Nombre,
                    CantidadCalificaciones = Calificaciones.Count(c => c.EquipoId == e.Id),
                    PunteoGeneral = perProduct.Count > 0 ? perProduct.Average() : 0,
                };
            });
            return Ordered(rows, topN);
        }

        static List<Calificaciones> Ordered(IEnumerable<Calificaciones> rows, int topN)
        {
            var ordered = rows.OrderByDescending(r => r.CantidadCalificaciones > 0).ThenByDescending(r => r.PunteoGeneral).Take(topN).ToList();
            for (int i = 0; i < ordered.Count; i++)
                ordered[i].Posicion = ordered[i].CantidadCalificaciones > 0 ? i + 1 : -1;
            return ordered;
        }

        public ParametroGeneral Parametro(string nombre) => Parametros.FirstOrDefault(p => p.Nombre == nombre);

        public void SetParametro(string nombre, string valor)
        {
            var parametro = Parametro(nombre);
            if (parametro == null)
                Parametros.Add(parametro = new ParametroGeneral { Nombre = nombre });
            parametro.Valor = valor;
        }
    }
}
