// Stand-in for the contest's REST server, written from the app's calls: the routes under /api/
// that the app uses, with their query forms as the app sends them, over the contest's data held
// in memory for the run (loaded from data.json).
using System.Text.Json;
using BRARITOR.Syvelix.Api;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var contest = Contest.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));

// The app puts some arguments into the path as "a=1&b=2".
static Dictionary<string, int> Args(string segment) =>
    segment.Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => int.Parse(p[1]));

IResult Locked(Func<IResult> handle)
{
    lock (contest)
        return handle();
}

var api = app.MapGroup("/api");

// The credentials come as a form in the request's body.
api.MapPost("/Auth", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    return Locked(() =>
    {
        var juez = contest.Jueces.FirstOrDefault(j => j.username == form["username"] && j.password == form["password"]);
        return juez == null ? Results.Unauthorized()
            : Results.Ok(new { juez.id, juez.nombre, juez.apellidos, juez.calificaStand, juez.grupoJuezId });
    });
});

api.MapPatch("/Juez", (Juez sent) => Locked(() =>
{
    var juez = contest.Jueces.FirstOrDefault(j => j.id == sent.id);
    if (juez == null)
        return Results.NotFound();
    juez.appCenterId = sent.appCenterId;
    juez.deviceSo = sent.deviceSo;
    return Results.Ok(true);
}));

api.MapGet("/Agenda/GrupoJuez/{grupoJuezId:int}", (int grupoJuezId) => Locked(() =>
    Results.Ok(contest.Agendas.Where(a => a.GrupoJuezId == grupoJuezId).Select(contest.AgendaView).ToList())));

api.MapGet("/Equipo", () => Locked(() => Results.Ok(contest.Equipos.Select(e => contest.EquipoView(e, false)).ToList())));

api.MapGet("/Producto", () => Locked(() => Results.Ok(contest.Productos)));

api.MapGet("/Equipo/GrupoPosicion/{args}", (string args) => Locked(() =>
{
    var a = Args(args);
    var posiciones = contest.Posiciones.Where(p => p.GrupoPosicionId == a["grupoPosicionId"]).Select(p => p.Id).ToList();
    return Results.Ok(contest.Equipos.Where(e => posiciones.Contains(e.PosicionId)).Select(e => contest.EquipoView(e,
        contest.Calificaciones.Any(c => c.JuezId == a["juezId"] && c.ProductoId == a["productoId"] && c.EquipoId == e.Id))).ToList());
}));

api.MapGet("/Equipo/Stand/{args}", (string args) => Locked(() =>
{
    var juezId = Args(args)["juezId"];
    return Results.Ok(contest.Equipos.Select(e => contest.EquipoView(e,
        contest.CalificacionesStand.Any(c => c.JuezId == juezId && c.EquipoId == e.Id))).ToList());
}));

api.MapGet("/CalificacionEstatica/{args}", (string args) => Locked(() =>
{
    var a = Args(args);
    var rating = contest.Calificaciones.FirstOrDefault(c => c.JuezId == a["juezId"] && c.ProductoId == a["productoId"] && c.EquipoId == a["equipoId"]);
    return rating == null ? Results.NotFound() : Results.Ok(rating);
}));

api.MapPatch("/CalificacionEstatica", (CalificacionEstatica sent) => Locked(() =>
{
    var stored = contest.Calificaciones.FirstOrDefault(c => c.JuezId == sent.JuezId && c.ProductoId == sent.ProductoId && c.EquipoId == sent.EquipoId);
    sent.Id = stored?.Id ?? contest.Calificaciones.Select(c => c.Id).DefaultIfEmpty().Max() + 1;
    sent.Calificado = true;
    contest.Calificaciones.Remove(stored);
    contest.Calificaciones.Add(sent);
    return Results.Ok(sent);
}));

api.MapGet("/CalificacionStand/{args}", (string args) => Locked(() =>
{
    var a = Args(args);
    var rating = contest.CalificacionesStand.FirstOrDefault(c => c.JuezId == a["juezId"] && c.EquipoId == a["equipoId"]);
    return rating == null ? Results.NotFound() : Results.Ok(rating);
}));

api.MapPatch("/CalificacionStand", (CalificacionStand sent) => Locked(() =>
{
    var stored = contest.CalificacionesStand.FirstOrDefault(c => c.JuezId == sent.JuezId && c.EquipoId == sent.EquipoId);
    sent.Id = stored?.Id ?? contest.CalificacionesStand.Select(c => c.Id).DefaultIfEmpty().Max() + 1;
    contest.CalificacionesStand.Remove(stored);
    contest.CalificacionesStand.Add(sent);
    return Results.Ok(sent);
}));

api.MapGet("/CalificacionEstatica/Product/{args}", (string args) => Locked(() =>
{
    var a = Args(args);
    return Results.Ok(contest.Ranking(a["productoId"], a["type"], a["topN"]));
}));

api.MapGet("/CalificacionEstatica/General/{args}", (string args) => Locked(() =>
{
    var a = Args(args);
    return Results.Ok(contest.General(a["type"], a["topN"]));
}));

api.MapPost("/ParametrosGenerales/FinishEvent", () => Locked(() =>
{
    contest.SetParametro("EVENTO_FINALIZO", "1");
    return Results.Ok(true);
}));

// Draws one of the users who have signed in on a device.
api.MapPost("/ParametrosGenerales/PCAWinner", () => Locked(() =>
{
    var signedIn = contest.Jueces.Where(j => !string.IsNullOrEmpty(j.appCenterId)).ToList();
    if (signedIn.Count == 0)
        return Results.NotFound();
    var juez = signedIn[Random.Shared.Next(signedIn.Count)];
    var winner = new { UserId = juez.id.ToString(), Name = (juez.nombre + " " + juez.apellidos).Trim() };
    contest.SetParametro("GANADOR_PCA", JsonSerializer.Serialize(winner));
    return Results.Ok(winner);
}));

// The app asks for "ParametrosGenerales//NAME".
api.MapGet("/ParametrosGenerales/{**nombre}", (string nombre) => Locked(() =>
{
    var parametro = contest.Parametro(nombre.Trim('/'));
    return parametro == null ? Results.NotFound() : Results.Ok(parametro);
}));

app.Run();
