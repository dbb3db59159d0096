// Stand-in for the ERP server: JSON values to column values and back, by the column's SQL type.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using NpgsqlTypes;

namespace ServeurErp;

/// <summary>Une colonne et la propriété JSON qui la porte (PascalCase, comme FichesJson l'écrit).</summary>
public sealed record Colonne(string Nom, string Type, string Propriete);

/// <summary>Les valeurs telles que FichesJson les écrit et les relit : énumérations en noms, dates
/// ISO sans décalage, octets en Base64, décimaux en nombres.</summary>
public static class Valeurs
{
    public static NpgsqlDbType TypeBase(string type) => type switch
    {
        "text" => NpgsqlDbType.Text,
        "integer" => NpgsqlDbType.Integer,
        "bigint" => NpgsqlDbType.Bigint,
        "numeric" => NpgsqlDbType.Numeric,
        "boolean" => NpgsqlDbType.Boolean,
        "date" => NpgsqlDbType.Date,
        "timestamp without time zone" => NpgsqlDbType.Timestamp,
        "timestamp with time zone" => NpgsqlDbType.TimestampTz,
        "time without time zone" => NpgsqlDbType.Time,
        "bytea" => NpgsqlDbType.Bytea,
        "jsonb" => NpgsqlDbType.Jsonb,
        _ => throw new NotSupportedException("Type de colonne : " + type),
    };

    /// <summary>La valeur JSON en valeur de colonne ; une valeur mal formée est une erreur d'argument.</summary>
    public static object VersBase(JsonNode? n, Colonne c)
    {
        if (n is null) return DBNull.Value;
        try
        {
            if (c.Type == "jsonb") return n.ToJsonString();
            return c.Type switch
            {
                "text" => n.GetValue<string>(),
                "integer" => n.GetValue<int>(),
                "bigint" => n.GetValue<long>(),
                "numeric" => n.GetValue<decimal>(),
                "boolean" => n.GetValue<bool>(),
                "date" => DateOnly.FromDateTime(Horloge(n.GetValue<string>())),
                "timestamp without time zone" => Horloge(n.GetValue<string>()),
                "timestamp with time zone" => DateTimeOffset.Parse(n.GetValue<string>(), CultureInfo.InvariantCulture).UtcDateTime,
                "time without time zone" => TimeSpan.Parse(n.GetValue<string>(), CultureInfo.InvariantCulture),
                "bytea" => Convert.FromBase64String(n.GetValue<string>()),
                _ => throw new NotSupportedException("Type de colonne : " + c.Type),
            };
        }
        catch (Exception ex) when (ex is InvalidOperationException or FormatException)
        {
            throw ErreurApi.Argument($"« {c.Propriete} » mal formé : {ex.Message}");
        }
    }

    /// <summary>L'heure telle qu'écrite, décalage ôté : une date choisie reste le jour choisi.</summary>
    static DateTime Horloge(string s)
        => DateTime.SpecifyKind(DateTimeOffset.Parse(s, CultureInfo.InvariantCulture).DateTime, DateTimeKind.Unspecified);

    /// <summary>La valeur de colonne en valeur JSON.</summary>
    public static JsonNode? VersJson(object v, string type) => v switch
    {
        DBNull => null,
        string s when type == "jsonb" => JsonNode.Parse(s),
        string s => JsonValue.Create(s),
        int i => JsonValue.Create(i),
        long l => JsonValue.Create(l),
        decimal d => JsonValue.Create(d),
        bool b => JsonValue.Create(b),
        DateTime d when type == "date" => JsonValue.Create(d.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture)),
        DateTime d when d.Kind == DateTimeKind.Utc => JsonValue.Create(d.ToString("O", CultureInfo.InvariantCulture)),
        DateTime d => JsonValue.Create(d.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)),
        DateOnly d => JsonValue.Create(d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "T00:00:00"),
        TimeOnly t => JsonValue.Create(t.ToTimeSpan().ToString("c", CultureInfo.InvariantCulture)),
        byte[] o => JsonValue.Create(Convert.ToBase64String(o)),
        _ => throw new NotSupportedException("Valeur de colonne : " + v.GetType()),
    };

    /// <summary>Le nom de colonne d'une propriété : NumeroFiscal → numero_fiscal, MontantHT → montant_ht.</summary>
    public static string Colonne(string propriete) => JsonNamingPolicy.SnakeCaseLower.ConvertName(propriete);

    /// <summary>La propriété d'une colonne qui n'a pas de modèle : message_id → MessageId.</summary>
    public static string Pascal(string colonne)
        => string.Concat(colonne.Split('_').Select(m => m.Length == 0 ? m : char.ToUpperInvariant(m[0]) + m[1..]));
}
