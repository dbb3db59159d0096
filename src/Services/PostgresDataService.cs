using System;
using System.Data.Common;
using Npgsql;
using NpgsqlTypes;
using DalsaLix.Models;
using Dapper;
namespace DalsaLix.Services;

/// <summary>
/// Raised on an edit conflict; Fiche carries the newer server copy so the caller can show or merge
/// it instead of overwriting.
/// </summary>
public class ConflitException : Exception
{
    public ConflitException(object fiche) : base(T.Err_Conflit) => Fiche = fiche;

    /// <summary>Version la plus récente détectée sur le serveur.</summary>
    public object? Fiche { get; }
}

/// <summary>Levée quand on tente de supprimer/modifier un bulletin (toujours lecture seule : verrou fiduciaire).</summary>
public class BulletinException : InvalidOperationException
{
    /// <summary>
    /// Message comes from T.Err_EstBulletin, shared by every refused payslip edit or delete.
    /// </summary>
    public BulletinException() : base(T.Err_EstBulletin) { }
}

/// <summary>Levée quand le serveur rejette l'opération pour une raison métier (pas une panne réseau) :
/// porte le code renvoyé (ex 403 fonction non autorisée, 500 opération refusée).</summary>
public class ServeurErreurException : NpgsqlException
{
    public ServeurErreurException(int code) : base($"Erreur du serveur ERP ({code})") => Code = code;

    /// <summary>
    /// Business code returned by the server, such as 403 or 500, as opposed to a network failure.
    /// </summary>
    public int Code { get; }
}

/// <summary>Levée quand on tente de désactiver un chantier auquel des salariés sont encore rattachés.</summary>
public class ChantierSansSalarieException : InvalidOperationException
{
    public ChantierSansSalarieException() : base(T.Err_ChantierSansSalarie) { }
}
