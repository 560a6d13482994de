// Stand-in for the voter portal web API: serves the app's calls from portal-data.json, re-read on every request.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

var dataPath = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("PORTAL_DATA") ?? Path.Combine(SourceDir(), "portal-data.json");
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");
var emails = new HashSet<(int, string)>();
var phones = new HashSet<(int, string)>();
var pushes = new Dictionary<int, Push>();
int accessLogId = 0, pushId = 0;
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

// While the data says IsLive false, only settings, the search, the error log and map images answer.
string[] alwaysOn = ["/GetSettings", "/SearchVoters", "/LogError", "/LocationImage"];
app.Use(async (context, next) =>
{
    if (!alwaysOn.Contains(context.Request.Path.Value, StringComparer.OrdinalIgnoreCase) && !bool.Parse(Load().Settings["IsLive"].ToString()))
    {
        context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
        await context.Response.WriteAsync("The voter portal is not live.");
        return;
    }
    await next();
});

app.MapGet("/GetSettings", (string appVersion) =>
{
    var settings = Load().Settings.ToDictionary(x => x.Key, x => x.Value.ToString());
    settings["ForceUpdate"] = Older(appVersion, settings["MinimumAppVersion"]).ToString();
    settings["UpdateAvailable"] = Older(appVersion, settings["LatestAppVersion"]).ToString();
    return settings.Select(x => new { Name = x.Key, x.Value });
});

app.MapGet("/SearchVoters", (string firstName, string lastName, string zipCode, int? birthMonth, int? birthYear) =>
{
    var d = Load();
    var found = d.Voters.Where(v => Same(v.FirstName, firstName) && Same(v.LastName, lastName)
        && (string.IsNullOrEmpty(zipCode) || v.ZipCode == zipCode)
        && (birthMonth == null || v.BirthDate.Month == birthMonth) && (birthYear == null || v.BirthDate.Year == birthYear)).ToArray();
    var exceeded = found.Length > d.MaxSearchResults;
    return new
    {
        MaxResultsExceeded = exceeded,
        AccessLogId = Interlocked.Increment(ref accessLogId),
        Voters = (exceeded ? [] : found).Select(v => new { v.VoterRegistrationId, FullName = v.FirstName + " " + v.LastName, v.Address, ParishName = d.Parish(v.ParishId).Name })
    };
});

app.MapGet("/GetVoter", (int voterRegistrationId) => WithVoter(voterRegistrationId, (d, v) =>
{
    var parish = d.Parish(v.ParishId);
    var next = d.NextElection(v.ParishId);
    var poll = v.PollingPlace == null ? null : d.PollingPlaces[v.PollingPlace];
    return new
    {
        v.VoterRegistrationId, v.FirstName, FullName = v.FirstName + " " + v.LastName, v.Status, v.IsActive, v.PartyName,
        Parish = new { parish.Id, parish.Name }, v.WardPrecinct, v.RegistrationNumber, v.RegistrationDate, v.MustVoteInPerson, v.LastEligibleElectionDate,
        NextElection = next == null ? null : new { next.ElectionDate, EarlyVotingPeriod = next.EarlyVotingPeriod() },
        ElectionDayVotingLocation = poll == null ? null : Location(poll, "Election Day Location", next?.ElectionDate.ToString("ddd, MMM d, yyyy"), next),
        EarlyVotinglocations = parish.EarlyVotingLocations.Select(l => Location(l, "Early Voting Location", next?.EarlyVotingPeriod(), next)),
        parish.Districts,
        Registrar = parish.Registrar()
    };
}));

app.MapGet("/GetBallot", (int voterRegistrationId) => WithVoter(voterRegistrationId, (d, v) =>
{
    var next = d.NextElection(v.ParishId);
    var races = next == null || !d.Parish(v.ParishId).BallotReady ? [] : next.Races.Where(r => r.Parishes == null || r.Parishes.Contains(v.ParishId));
    return new { ElectionId = next?.Id, ElectionDate = next?.ElectionDate, HasBallot = next != null, Races = races.Select(r => new { r.Name, r.NumberToBeElected, r.ReferendumText, r.Candidates }) };
}));

app.MapGet("/GetCalendar", () => Load().Elections.Where(e => e.ElectionDate >= DateTime.Today).OrderBy(e => e.ElectionDate).Select(e => new
{
    e.Name,
    e.ElectionDate,
    Events = e.EarlyVotingDays().Select(day => Event("EarlyVotingDate", day, e, "Early voting"))
        .Append(Event("MailBallotDeadline", e.MailBallotDeadline, e, "Mail ballot request deadline"))
        .Append(Event("RegistrationDeadline", e.RegistrationDeadline, e, "In-person and mail registration deadline"))
        .Append(Event("RegistrationDeadline", e.OnlineRegistrationDeadline, e, "Online registration deadline"))
}));

app.MapGet("/GetAllRegistrars", () => Load().Parishes.OrderBy(p => p.Name).Select(p => p.Registrar()));

app.MapGet("/GetOfficesAndOfficials", (int voterRegistrationId) => WithVoter(voterRegistrationId, (d, v) =>
    d.Offices.Where(o => o.ParishId == null || o.ParishId == v.ParishId).Select(o => new { o.Name, o.Officials })));

app.MapGet("/GetSubscriptionInfo", (int voterRegistrationId) => WithVoter(voterRegistrationId, (d, v) =>
{
    lock (emails)
        return new Status(true, null, emails.Any(x => x.Item1 == v.VoterRegistrationId), phones.Any(x => x.Item1 == v.VoterRegistrationId));
}));

app.MapPost("/SubscribeEmail", (Subscriber c) => Change(emails, c.VoterRegistrationId, c.Contact.Trim().ToLowerInvariant(), true));
app.MapPost("/UnsubscribeEmail", (Subscriber c) => Change(emails, c.VoterRegistrationId, c.Contact.Trim().ToLowerInvariant(), false));
app.MapPost("/SubscribePhone", (Subscriber c) => Change(phones, c.VoterRegistrationId, Digits(c.Contact), true));
app.MapPost("/UnsubscribePhone", (Subscriber c) => Change(phones, c.VoterRegistrationId, Digits(c.Contact), false));

app.MapPost("/SubscribePush", (Push p) =>
{
    if (Load().Voter(p.VoterRegistrationId) == null)
        return Results.NotFound();
    lock (pushes)
    {
        pushes[++pushId] = p;
        return Results.Ok(pushId);
    }
});

app.MapPost("/UnsubscribePush", (Push p) =>
{
    lock (pushes)
        return new { Removed = pushes.Remove(p.SubscriptionId) };
});

app.MapPost("/LogError", (JsonObject error) =>
{
    var ex = error["Exception"];
    var data = ex?["ExceptionData"]?.AsArray().Select(x => $" {x["Name"]}={x["Value"]}");
    Console.WriteLine($"LogError: {ex?["ExceptionType"]}: {ex?["Message"]}{string.Concat(data ?? [])}");
});

app.MapGet("/LocationImage", (string mapParameters) => Results.File(png, "image/png"));

const string url = "http://127.0.0.1:56637";
Console.WriteLine($"Voter portal stand-in on {url} with {dataPath}");
app.Run(url);

static string SourceDir([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
PortalData Load() => JsonSerializer.Deserialize<PortalData>(File.ReadAllText(dataPath), JsonSerializerOptions.Web);
static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
static bool Older(string app, string version) => Version.TryParse(app, out var a) && Version.TryParse(version, out var v) && a < v;

static string Digits(string phone)
{
    var digits = new string(phone.Where(char.IsDigit).ToArray());
    return digits.Length == 11 && digits[0] == '1' ? digits[1..] : digits;
}

IResult WithVoter(int id, Func<PortalData, Voter, object> answer)
{
    var d = Load();
    var voter = d.Voter(id);
    return voter == null ? Results.NotFound() : Results.Ok(answer(d, voter));
}

Status Change(HashSet<(int, string)> set, int voterId, string contact, bool add)
{
    var d = Load();
    if (d.Voter(voterId) == null)
        return new Status(false, "VoterNotFound");
    if (add && set == phones && d.OptedOutPhones.Contains(contact))
        return new Status(false, "SubscriptionOptedOut");
    lock (emails)
        return (add ? set.Add((voterId, contact)) : set.Remove((voterId, contact))) ? new Status(true) : new Status(false, add ? "SubscriptionAlreadyExists" : "SubscriptionNotFound");
}

static JsonObject Location(JsonObject source, string title, string datesOpen, Election election)
{
    var location = (JsonObject)source.DeepClone();
    location["Title"] = title;
    location["DatesOpen"] = datesOpen;
    location["ElectionType"] = election?.Name;
    return location;
}

static object Event(string type, DateTime date, Election e, string description) =>
    new { EventType = type, EventDate = date, e.ElectionDate, MobileDescription = description };

record Status(bool Success, string Reason = null, bool HasEmailSubscription = false, bool HasSmsSubscription = false);
record Subscriber(int VoterRegistrationId, string Contact);
record Push(int VoterRegistrationId, string Token, string Platform, int SubscriptionId);
record Office(string Name, int? ParishId, JsonArray Officials);
record Race(string Name, int NumberToBeElected, string ReferendumText, int[] Parishes, JsonArray Candidates);

record Voter(int VoterRegistrationId, string FirstName, string LastName, string ZipCode, DateTime BirthDate, string Address, int ParishId,
    string Status, bool IsActive, string PartyName, string WardPrecinct, int? RegistrationNumber, DateTime? RegistrationDate,
    bool MustVoteInPerson, DateTime? LastEligibleElectionDate, string PollingPlace);

record Parish(int Id, string Name, bool BallotReady, JsonArray Districts, JsonObject[] EarlyVotingLocations, JsonArray RegistrarOffices)
{
    public object Registrar() => new { ParishName = Name, Offices = RegistrarOffices };
}

record Election(int Id, string Name, DateTime ElectionDate, int[] Parishes, DateTime EarlyVotingStart, DateTime EarlyVotingEnd,
    DateTime MailBallotDeadline, DateTime RegistrationDeadline, DateTime OnlineRegistrationDeadline, Race[] Races)
{
    public IEnumerable<DateTime> EarlyVotingDays() =>
        Enumerable.Range(0, (EarlyVotingEnd - EarlyVotingStart).Days + 1).Select(i => EarlyVotingStart.AddDays(i)).Where(d => d.DayOfWeek != DayOfWeek.Sunday);

    public string EarlyVotingPeriod() => $"{EarlyVotingStart:ddd, MMM d} - {EarlyVotingEnd:ddd, MMM d, yyyy} (no voting on Sunday)";
}

record PortalData(Dictionary<string, JsonNode> Settings, int MaxSearchResults, string[] OptedOutPhones, Parish[] Parishes, Election[] Elections,
    Dictionary<string, JsonObject> PollingPlaces, Voter[] Voters, Office[] Offices)
{
    public Voter Voter(int id) => Voters.FirstOrDefault(v => v.VoterRegistrationId == id);
    public Parish Parish(int id) => Parishes.Single(p => p.Id == id);
    public Election NextElection(int parishId) =>
        Elections.Where(e => e.Parishes.Contains(parishId) && e.ElectionDate >= DateTime.Today).OrderBy(e => e.ElectionDate).FirstOrDefault();
}
